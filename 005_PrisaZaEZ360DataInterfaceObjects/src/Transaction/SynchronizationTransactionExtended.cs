/*
 * Adds the transaction body text to a SynchronizationTransaction.
 */
namespace PrisaZa.EZ360DataInterface.Objects.Transaction
{
    public class SynchronizationTransactionExtended : SynchronizationTransaction
    {
        public string Body { get; set; }
    }
}
