using System;
using PrisaZa.BriteFen.Objects.Actions;

namespace PrisaZa.BriteFen.Objects.Parsers.Events
{
    /// <summary>
    /// Raised when a transaction group records an action.
    /// </summary>
    public class ParserTransactionActionEventArgs : EventArgs
    {
        public ParserTransactionActionEventArgs(TransactionAction action)
        {
            Action = action;
        }

        public TransactionAction Action { get; }
    }
}
