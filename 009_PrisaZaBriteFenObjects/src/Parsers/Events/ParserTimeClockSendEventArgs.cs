using System;
using PrisaZa.EZ360DataInterface.Objects;
using PrisaZa.BriteFen.Objects.TimeClocks;

namespace PrisaZa.BriteFen.Objects.Parsers.Events
{
    /// <summary>
    /// A parsed time clock ready to be sent, with the XMessage built from it.
    /// </summary>
    public class ParserTimeClockSendEventArgs : EventArgs, ISendEventArgs
    {
        public ParserTimeClockSendEventArgs(XMessage message, TimeClock timeClock, string rawData)
        {
            Message = message;
            TimeClock = timeClock;
            RawData = rawData;
        }

        public XMessage Message { get; }

        public TimeClock TimeClock { get; }

        public string RawData { get; }
    }
}
