using System;
using PrisaZa.EZ360DataInterface.Objects;
using PrisaZa.BriteFen.Objects.Transactions;

namespace PrisaZa.BriteFen.Objects.Parsers.Events
{
    /// <summary>
    /// The actions of a transaction ready to be sent, with the XMessage built from them.
    /// </summary>
    public class ParserActionSendEventArgs : EventArgs, ISendEventArgs
    {
        public ParserActionSendEventArgs(XMessage message, Transaction transaction, string rawData)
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
