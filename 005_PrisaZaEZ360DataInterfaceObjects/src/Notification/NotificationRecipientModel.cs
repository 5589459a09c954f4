/*
 * Notification recipient: optional user id, email and phone number.
 */
namespace PrisaZa.EZ360DataInterface.Objects.Notification
{
    public class NotificationRecipientModel
    {
        public long? UserId { get; set; }
        public string Email { get; set; }
        public string PhoneNumber { get; set; }
    }
}
