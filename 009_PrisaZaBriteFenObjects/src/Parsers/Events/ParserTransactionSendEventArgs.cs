using System;
using PrisaZa.EZ360DataInterface.Objects;
using PrisaZa.BriteFen.Objects.Transactions;

namespace PrisaZa.BriteFen.Objects.Parsers.Events
{
    /// <summary>
    /// A parsed transaction ready to be sent, with the XMessage built from it.
    /// </summary>
    public class ParserTransactionSendEventArgs : EventArgs, ISendEventArgs
    {
        public ParserTransactionSendEventArgs(XMessage message, Transaction transaction, string rawData)
        {
            Message = message;
            Transaction = transaction;
            RawData = rawData;
        }

        public XMessage Message { get; }

        public Transaction Transaction { get; }

        public string RawData { get; }
    }
}
