using System;
using PrisaZa.BriteFen.Objects.Transactions;

namespace PrisaZa.BriteFen.Objects.Parsers.Events
{
    /// <summary>
    /// A transaction of a group that is ready to go out; Kind says what it is sent as
    /// ("Transaction" or "Action").
    /// </summary>
    public class PreParserTransactionGroupEventArgs : EventArgs
    {
        public PreParserTransactionGroupEventArgs(TransactionGroup transactionGroup, Transaction transaction, string kind)
        {
            TransactionGroup = transactionGroup;
            Transaction = transaction;
            Kind = kind;
        }

        public TransactionGroup TransactionGroup { get; }

        public Transaction Transaction { get; }

        public string Kind { get; }
    }
}
