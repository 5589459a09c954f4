/*
 * Extends TransactionKey with a suspicious flag, an optional decimal score, a class label and a
 * description.
 */
namespace PrisaZa.EZ360DataInterface.Objects.Transaction
{
    public class SuspiciousTransactionProperties : TransactionKey
    {
        public bool IsSuspicious { get; set; }
        public decimal? Score { get; set; }
        public string Class { get; set; }
        public string Description { get; set; }
    }
}
