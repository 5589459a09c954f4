namespace PrisaZa.EZ360DataInterface.Objects.Access
{
    /// <summary>
    /// Credentials to validate the user access.
    /// </summary>
    public class UserLogin
    {
        /// <summary>
        /// Gets or sets the login.
        /// </summary>
        /// <value>The login.</value>
        public string Login { get; set; }
        /// <summary>
        /// Gets or sets the password.
        /// </summary>
        /// <value>The password.</value>
        public string Password { get; set; }
    }
}
