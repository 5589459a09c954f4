/*
 * Strategy that ComtrexPreParser builds for each TimeClock element it meets.
 */
using System.Xml.Linq;
using PrisaZa.BriteFen.Objects.Messages;
using PrisaZa.BriteFen.Objects.TimeClocks;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Comtrex.Strategies
{
    internal class TimeClockPreParser : ObjectPreParser
    {
        public TimeClockPreParser(ComtrexPreParser baseParser)
            : base(baseParser)
        {
        }

        /// <summary>
        /// Sends the element as a TimeClock with the source message ID.
        /// </summary>
        public override void Parse(XElement body, Message message)
        {
            // Every time clock from one message gets that message's checksum.
            var timeClock = new TimeClock { Checksum = message.Checksum };
            SetProperties(timeClock, body, message);

            // new XElement copies the element, so the event's data has no link to the message's
            // parsed tree.
            _parserEventModule.OnSendTimeClock(_baseParser.ParserType, timeClock, new XElement(body), new[] { message.ID });
        }
    }
}
