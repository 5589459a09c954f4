namespace PrisaZa.EZ360ControlCenterService.DataModel.Authentication
{
    /// <summary>
    /// Identifies a running service to the control center; Auth extends it with the login data.
    /// </summary>
    public class Alive
    {
        public long SystemID { get; set; }

        public long LocationID { get; set; }

        public long ControllerID { get; set; }

        public string ServiceName { get; set; }

        public string ServiceVersion { get; set; }

        public string ServiceSuffix { get; set; }
    }
}
