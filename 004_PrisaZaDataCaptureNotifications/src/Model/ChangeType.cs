/*
 * Numbered like SqlNotificationType, which QueryChangeNotifier casts into it.
 */
namespace PrisaZa.DataCaptureNotifications.Model
{
    public enum ChangeType
    {
        Unknown = -1,
        Change,
        Subscribe
    }
}
