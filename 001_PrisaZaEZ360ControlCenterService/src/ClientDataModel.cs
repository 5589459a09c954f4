namespace PrisaZa.EZ360ControlCenterService.DataModel
{
    /// <summary>
    /// Connection groups enum
    /// </summary>
    public enum ConnectionGroup
    {
        /// <summary>
        /// Controller connections
        /// </summary>
        Controller = 1,

        /// <summary>
        /// Manager connections
        /// </summary>
        Manager = 2,

        /// <summary>
        /// Service connections
        /// </summary>
        Service = 3
    }

    /// <summary>
    /// Response service codes
    /// </summary>
    public enum ResponseCode
    {
        /// <summary>
        /// The numbers mirror HTTP status codes; 501 and 502 are given this class's own meanings,
        /// not the HTTP ones.
        /// </summary>
        OK = 200,
        ERROR = 500,
        NO_CONNECTION = 501,
        INVALID_DATA = 502
    }

    /// <summary>
    /// The value starts at 1, so a default of 0 matches no member.
    /// </summary>
    public enum URLTypes
    {
        Controller = 1
    }
}
