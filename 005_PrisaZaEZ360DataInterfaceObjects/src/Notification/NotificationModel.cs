using System.Collections.Generic;

namespace PrisaZa.EZ360DataInterface.Objects.Notification
{
    /// <summary>
    /// Payload for creating or updating a notification; NotificationId decides which.
    /// </summary>
    public class NotificationModel
    {
        /// <summary>
        /// NotificationID associated with specific notification. This will be always unique. If 0 then a new record will be created
        /// else the record will be updated. If you are updating the notification, please make sure to supply the notification id
        /// </summary>
        public long NotificationId { get; set; }

        /// <summary>
        /// Current user id who is performing the operation.
        /// </summary>
        public long CurrentUserId { get; set; }

        /// <summary>
        /// The specific notification type. You can get a list of notification type from notification manager service
        /// </summary>
        public long NotificationTypeId { get; set; }

        /// <summary>
        /// Notification Content in HTML format.
        /// </summary>
        public string Content { get; set; }

        /// <summary>
        /// Subject of the notification
        /// </summary>
        public string Subject { get; set; }

        /// <summary>
        /// This is an optional url to be supplied. The user experience will be based on implementation specific front-end like mobile apps.
        /// </summary>
        public string Url { get; set; }

        /// <summary>
        /// BusinessDayKey from which this notification will be broadcasted.
        /// </summary>
        public long BusinessDayKey { get; set; }

        /// <summary>
        /// The framework requires notification to be generated based on template file. Please supply the template file with .cshtml
        /// extension that needs to be rendered with content that is supplied during notification creation
        /// </summary>
        public string TemplateFileName { get; set; }


        /// <summary>
        /// May be null when the notification has no registration.
        /// </summary>
        public long? NotificationRegistrationId { get; set; }

        /// <summary>
        /// Either list below may be null, since neither is initialized here.
        /// </summary>
        public List<EmbeddedImage> EmbeddedImages { get; set; }



        public List<NotificationRecipientModel> RecipientsList { get; set; }

    }
}
