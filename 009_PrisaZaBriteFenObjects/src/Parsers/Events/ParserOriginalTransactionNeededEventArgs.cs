/*
 * Event arguments through which a parser asks for the original of a transaction. The
 * identification is fixed at construction, and OriginalTransaction stays null unless a handler
 * sets it.
 */
using System;
using PrisaZa.BriteFen.Objects.Transactions;

namespace PrisaZa.BriteFen.Objects.Parsers.Events
{
    public class ParserOriginalTransactionNeededEventArgs : EventArgs
    {
        public ParserOriginalTransactionNeededEventArgs(TransactionIdentification transactionIdentification)
        {
            TransactionIdentification = transactionIdentification;
        }

        public TransactionIdentification TransactionIdentification { get; private set; }

        public Transaction OriginalTransaction { get; set; }
    }
}
