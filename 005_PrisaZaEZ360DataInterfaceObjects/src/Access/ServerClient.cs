namespace PrisaZa.EZ360DataInterface.Objects.Access
{
    /// <summary>
    /// Values used for OAUTH for Applications
    /// </summary>
    public class ServerClient
    {
        /// <summary>
        /// The Client ID
        /// </summary>
        public string ClientID { get; set; }
        /// <summary>
        /// The secret to verify the caller is valid
        /// </summary>
        public string ClientSecret { get; set; }
    }
}
