namespace PrisaZa.EZ360DataInterface.Objects.Software
{
    /// <summary>
    /// Resulting code replied by installer after a Install SW command
    /// </summary>
    public enum InstallationResultCode
    {
        /// <summary>
        /// Unknown state
        /// </summary>
        Unkown = -1,
        /// <summary>
        /// Installation completed
        /// </summary>
        Success = 0,
        /// <summary>
        /// An error ocurred during installer execution or during files replacement
        /// </summary>
        Error = 1
    }
}
