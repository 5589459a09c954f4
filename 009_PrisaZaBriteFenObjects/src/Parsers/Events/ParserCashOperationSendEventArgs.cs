using System;
using PrisaZa.EZ360DataInterface.Objects;
using PrisaZa.BriteFen.Objects.CashOperations;

namespace PrisaZa.BriteFen.Objects.Parsers.Events
{
    /// <summary>
    /// A parsed cash operation ready to be sent, with the XMessage built from it.
    /// </summary>
    public class ParserCashOperationSendEventArgs : EventArgs, ISendEventArgs
    {
        public ParserCashOperationSendEventArgs(XMessage message, CashOperation cashOperation, string rawData)
        {
            Message = message;
            CashOperation = cashOperation;
            RawData = rawData;
        }

        public XMessage Message { get; }

        public CashOperation CashOperation { get; }

        public string RawData { get; }
    }
}
