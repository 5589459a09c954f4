using PrisaZa.BriteFen.Objects.Transactions;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Subshop2000.Utils
{
    internal static class Utils
    {
        /// <summary>
        /// Cash drops, cash-ins and paid-outs arrive as transactions of their own type.
        /// </summary>
        public static bool IsTransactionCashOperation(Transaction transaction)
        {
            return transaction.Type == TransactionType.CASHDROP
                || transaction.Type == TransactionType.CASHIN
                || transaction.Type == TransactionType.PAIDOUT;
        }
    }
}
