/*
 * Severity passed to Log; each value selects one ILog method.
 */
namespace PrisaZa.DataCaptureNotifications.Logging
{
    public enum LogLevel
    {
        Trace = 0,
        Debug,
        Info,
        Warn,
        Error
    }
}
