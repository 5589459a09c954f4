/*
 * Turns a TimeClock XML child into a TimeClock object and publishes it through the parser event
 * module; unlike the other strategies it reads no Number attribute.
 */
using PrisaZa.BriteFen.Objects.TimeClocks;
using PrisaZa.BriteFen.Objects.Messages;
using System;
using System.Linq;
using System.Xml.Linq;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.SoftPOS.Strategies
{
    internal class TimeClockPreParser : ObjectPreParser
    {
        /// <summary>
        /// Creates instance TimeClock, sets raw data and public object properties
        /// </summary>
        public TimeClockPreParser(SoftPOSPreParser baseParser) 
            : base(baseParser)
        {
        }

        /// <summary>
        /// Parse message timeclock operation part
        /// </summary>
        public override void Parse(XElement body, SoftMessage message, double timeDifference)
        {
            // Both times are moved by timeDifference milliseconds; for example -2000 sets them 2
            // seconds earlier than the message's.
            var timeClock = new TimeClock()
            {
                Checksum = message.Checksum,
                Utc = message.Utc,
                UtcTime = message.UtcTime + TimeSpan.FromMilliseconds(timeDifference),
                LocalTime = message.LocalTime + TimeSpan.FromMilliseconds(timeDifference),
                Location = _baseParser.Location
            };

            var registerNumber = GetRegisterNumber(body);
            // A missing Register element or attribute gives register number 0, which is still
            // looked up.
            _propertySetter.SetRegister(timeClock, registerNumber);
            _propertySetter.SetRawData(timeClock, body, timeDifference);
            // The event receives the wrapped raw XML, parsed again from RawData, and the IDs of
            // the original messages.
            var xml = XElement.Parse(timeClock.RawData);
            _parserEventModule.OnSendTimeClock(_baseParser.ParserType, timeClock, xml, message.Submessages.Select(o => o.ID).ToArray());
        }

        #region message property getters
        private int GetRegisterNumber(XElement body)
        {
            int.TryParse(body?.Element("Register")?.Attribute("Number")?.Value?.ToString(), out int number);
            return number;
        }
        #endregion

    }
}
