/*
 * Row shape identifying a cash operation by business day and time, location, register and unique
 * key, with its type, number and IsNew flag.
 */
using PrisaZa.BriteFen.Objects.Transactions;

namespace PrisaZa.BriteFen.Database.Repository2.MergeModels
{
    public class CashOperationsMergeModel
    {
        public long TransactionID { get; set; }
        public int BusinessDayKey { get; set; }
        public short BusinessTimeKey { get; set; }
        public long LocationID { get; set; }
        public long RegisterID { get; set; }
        public long UniqueKey { get; set; }
        public TransactionType TransactionType { get; set; }
        /// <summary>
        /// Number is text here, while TransactionMergeModel holds it as a long.
        /// </summary>
        public string Number { get; set; }
        public bool IsNew { get; set; }
    }
}
