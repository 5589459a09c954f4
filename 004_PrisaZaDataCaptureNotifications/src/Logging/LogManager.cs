/*
 * Global factory slot; while it is null, every Log call does nothing.
 */
namespace PrisaZa.DataCaptureNotifications.Logging
{
    public static class LogManager
    {
        public static ILoggerFactory LoggerFactory;
    }
}
