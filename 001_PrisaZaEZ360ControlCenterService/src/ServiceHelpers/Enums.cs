namespace PrisaZa.EZ360ControlCenterService.DataModel.ServiceHelpers
{
    /// <summary>
    /// Holds service names. If change order update start off script as well
    /// </summary>
    public enum ServiceName
    {
        /// <summary>
        /// Table EZ360PreParser
        /// </summary>
        EZ360PreParser = 9,

        /// <summary>
        /// Table EZ360VideoRTC
        /// </summary>
        EZ360VideoRTC = 11,

        /// <summary>
        /// Table EZ360Database
        /// </summary>
        Database = 240,

        /// <summary>
        /// Table EZ360VideoServer
        /// </summary>
        EZVideoServer = 250
    }

    /// <summary>
    /// Service state
    /// </summary>
    public enum ServiceState
    {
        /// <summary>
        /// The running
        /// </summary>
        Running = 0,

        /// <summary>
        /// The stopping
        /// </summary>
        Stopping = 1,

        /// <summary>
        /// The stopped
        /// </summary>
        Stopped = 2
    }

    /// <summary>
    /// Service types
    /// </summary>
    public enum ServiceType
    {
        /// <summary>
        /// The undefined.
        /// </summary>
        UNDEFINED = 0,

        /// <summary>
        /// The CONNECTION.
        /// </summary>
        CONNECTION,

        /// <summary>
        /// The VIDEO.
        /// </summary>
        VIDEO,

        /// <summary>
        /// The POSDATA.
        /// </summary>
        POSDATA,

        /// <summary>
        /// The SENSORDATA.
        /// </summary>
        SENSORDATA,

        /// <summary>
        /// The INSTALLER.
        /// </summary>
        INSTALLER,

        /// <summary>
        /// The CONFIG.
        /// </summary>
        CONFIG,

        /// <summary>
        /// The MOTIONDATA.
        /// </summary>
        MOTIONDATA,

        /// <summary>
        /// The DATABASE.
        /// </summary>
        DATABASE,

        /// <summary>
        /// The APPLICATION.
        /// </summary>
        APPLICATION
    }
}
