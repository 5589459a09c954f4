using System;
using PrisaZa.EZ360DataInterface.Objects;

namespace PrisaZa.BriteFen.Objects.Parsers.Events
{
    /// <summary>
    /// Parsed data ready to be sent as an XMessage.
    /// </summary>
    public class ParserDataSendEventArgs : EventArgs, ISendEventArgs
    {
        public ParserDataSendEventArgs(XMessage message, string rawData)
        {
            Message = message;
            RawData = rawData;
        }

        public XMessage Message { get; }

        public string RawData { get; }
    }
}
