/*
 * Per-type logger. ObjectExtension reads the matching Is...Enabled flag before building a message,
 * so a disabled level costs no formatting.
 */
namespace PrisaZa.DataCaptureNotifications.Logging
{
    public interface ILog
    {
        bool IsTraceEnabled { get; set; }

        bool IsDebugEnabled { get; set; }

        bool IsInfoEnabled { get; set; }

        bool IsWarnEnabled { get; set; }

        bool IsErrorEnabled { get; set; }

        void LogTrace(string message);

        void LogDebug(string message);

        void LogInfo(string message);

        void LogWarn(string message);

        void LogError(string message);
    }
}
