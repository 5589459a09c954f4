namespace PrisaZa.EZ360DataInterface.Objects.Access
{
    /// <summary>
    /// The Password recovery request.
    /// </summary>
    public class PasswordRecoveryRequest
    {
        /// <summary>
        /// The login of the user to regenerate the password or email of the user.
        /// </summary>
        public string LoginOrEmail { get; set; }
        /// <summary>
        /// The application name of iTrakit the user want to access.
        /// </summary>
        public string ApplicationName { get; set; }
    }
}
