/*
 * Numbered like SqlNotificationSource, because QueryChangeNotifier casts one into the other.
 */
namespace PrisaZa.DataCaptureNotifications.Model
{
    public enum ChangeSource
    {
        Client = -2,
        Unknown = -1,
        Data = 0,
        Timeout = 1,
        Object = 2,
        Database = 3,
        System = 4,
        Statement = 5,
        Environment = 6,
        Execution = 7,
        Owner = 8,
    }
}
