/*
 * Identifies a transaction by business day key and transaction ID.
 */
namespace PrisaZa.EZ360DataInterface.Objects.Transaction
{
    public class TransactionKey
    {
        public int BusinessDayKey { get; set; }

        public long TransactionId { get; set; }
    }
}
