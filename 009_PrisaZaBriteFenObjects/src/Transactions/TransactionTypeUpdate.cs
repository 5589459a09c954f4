/*
 * Pairs a transaction's origin with the transaction type it should take.
 */
namespace PrisaZa.BriteFen.Objects.Transactions

{
    public class TransactionTypeUpdate
    {
        public TransactionOrigin TransactionOrigin { get; set; }
        public TransactionType FutureTransactionType { get; set; }
    }
}
