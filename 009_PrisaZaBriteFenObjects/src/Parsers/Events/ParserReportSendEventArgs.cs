using System;
using PrisaZa.EZ360DataInterface.Objects;

namespace PrisaZa.BriteFen.Objects.Parsers.Events
{
    /// <summary>
    /// A parsed report ready to be sent as an XMessage.
    /// </summary>
    public class ParserReportSendEventArgs : EventArgs, ISendEventArgs
    {
        public ParserReportSendEventArgs(XMessage message, string rawData)
        {
            Message = message;
            RawData = rawData;
        }

        public XMessage Message { get; }

        public string RawData { get; }
    }
}
