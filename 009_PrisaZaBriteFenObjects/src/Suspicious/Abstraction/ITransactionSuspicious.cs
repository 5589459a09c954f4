/*
 * Contract for setting a Transaction's suspicious state from the given IParams.
 */
namespace PrisaZa.BriteFen.Objects.Suspicious.Abstraction
{
    public interface ITransactionSuspicious
    {
        void SetTransactionIsSuspicious(Transactions.Transaction t, IParams param);
    }
}
