/*
 * Identifies where a transaction came from. Business day and location are set by the constructor,
 * while the other keys are nullable and stay null until assigned.
 * UpperDateLimitForTransactionOrigin is not nullable and defaults to DateTime.MinValue.
 */
namespace PrisaZa.BriteFen.Objects.Transactions

{
    using System;

    public class TransactionOrigin
    {
        public TransactionOrigin(int businessDayKey, long locationId)
        {
            BusinessDayKey = businessDayKey;
            LocationID = locationId;
        }

        public int BusinessDayKey { get; set; }

        public long LocationID { get; set; }

        public long? Number { get; set; }

        public long? RegisterID { get; set; }

        public long? OriginalID { get; set; }

        public long? UniqueKey { get; set; }

        public DateTime? TransactionDate { get; set; }

        public TransactionType? TransactionType { get; set; }

        public DateTime UpperDateLimitForTransactionOrigin { get; set; }
    }
}
