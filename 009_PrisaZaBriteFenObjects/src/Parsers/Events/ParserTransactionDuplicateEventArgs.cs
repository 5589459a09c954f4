using System;
using PrisaZa.BriteFen.Objects.Transactions;

namespace PrisaZa.BriteFen.Objects.Parsers.Events
{
    /// <summary>
    /// Raised when a transaction group is given a transaction it already holds.
    /// </summary>
    public class ParserTransactionDuplicateEventArgs : EventArgs
    {
        public ParserTransactionDuplicateEventArgs(Transaction transaction)
        {
            Transaction = transaction;
        }

        public Transaction Transaction { get; }
    }
}
