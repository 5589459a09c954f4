/*
 * Row shape identifying a transaction by business day and time keys, location, register and unique
 * key, with its type, number and IsNew flag.
 */
using PrisaZa.BriteFen.Objects.Transactions;

namespace PrisaZa.BriteFen.Database.Repository2.MergeModels
{
    public class TransactionMergeModel
    {
        public long TransactionID { get; set; }
        public int BusinessDayKey { get; set; }
        /// <summary>
        /// BusinessTimeKey is an int here but a short in CashOperationsMergeModel. The extra short
        /// part is held in BusinessTimeExtKey.
        /// </summary>
        public int BusinessTimeKey { get; set; }
        public short BusinessTimeExtKey { get; set; }
        public long LocationID { get; set; }
        public long RegisterID { get; set; }
        public long UniqueKey { get; set; }
        public bool IsNew { get; set; }
        public TransactionType TransactionType { get; set; }
        public long Number { get; set; }
    }
}
