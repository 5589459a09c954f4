/*
 * Holds one transaction for text overlay synchronization. It is keyed by synchronization,
 * transaction and controller IDs and a business day, and it carries video and sync times, camera
 * details and receipt text.
 */
using System;

namespace PrisaZa.EZ360DataInterface.Objects.TextoverlaySynchronization
{
    public class TextOverlayTransaction
    {
        public long SynchronizationID { get; set; }
        public long TransactionID { get; set; }
        public long ControllerID { get; set; }
        public int BusinessDayKey { get; set; }
        /// <summary>
        /// DateTimeOffset keeps the UTC offset with each time, unlike the DateTime used by
        /// SynchronizationTransaction.
        /// </summary>
        public Nullable<DateTimeOffset> SynchronizedOn { get; set; }
        public Nullable<DateTimeOffset> VideoDateTime { get; set; }
        public Nullable<int> CameraNumber { get; set; }
        public bool CameraVideoHQ { get; set; }
        public bool CameraVideoLQ { get; set; }
        public Guid RegisterGUID { get; set; }
        public string ReceiptBody { get; set; }
    }
}
