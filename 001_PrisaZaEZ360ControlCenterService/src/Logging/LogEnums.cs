namespace PrisaZa.EZ360ControlCenterService.DataModel.Logging
{
    /// <summary>
    /// Defines log level
    /// </summary>
    public enum LogLevel
    {
        /// <summary>
        /// The trace
        /// </summary>
        Trace = 0,

        /// <summary>
        /// The debug
        /// </summary>
        Debug = 1,

        /// <summary>
        /// The information
        /// </summary>
        Info = 5,

        /// <summary>
        /// The warning
        /// </summary>
        Warning = 6,

        /// <summary>
        /// The error
        /// </summary>
        Error = 7,

        /// <summary>
        /// The critical
        /// </summary>
        Critical = 9
    }

    /// <summary>
    /// Service Event type
    /// </summary>
    public enum ServiceEventType
    {
        /// <summary>
        /// The members after UNDEFINED take the values 1 and 2 from their position, so any
        /// insertion shifts them.
        /// </summary>
        UNDEFINED = 0,
        SERVICE_CONNECTED,
        SERVICE_DISCONNECTED
    }
}
