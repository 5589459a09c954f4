/*
 * Holds a transaction for synchronization: its keys, the register GUID, the video time and
 * creation time, and a SynchronizedOn time that stays null until set.
 */
using System;

namespace PrisaZa.EZ360DataInterface.Objects.Transaction
{
    public class SynchronizationTransaction
    {
        public long SynchronizationID { get; set; }
        public long TransactionID { get; set; }
        public int BusinessDayKey { get; set; }
        public long ControllerID { get; set; }
        public Guid RegisterGUID { get; set; }
        public DateTime VideoDateTime { get; set; }
        public Nullable<DateTime> SynchronizedOn { get; set; }
        public DateTime CreatedOn { get; set; }
    }
}
