/*
 * Groups the events that form one Revention output and renders them as the XML that accompanies
 * each generated object. The collector fills Source and the events, the interpreter sets
 * MessageType, and the preparser then calls GetXelement and GetMessageIDs when sending.
 */
using PrisaZa.BriteFen.Objects.Messages;
using PrisaZa.BriteFen.Objects.Parsers;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Revention.Models
{
    internal class ReventionObject
    {
        public ReventionObject()
        {
            // Created here so that initializers such as ReventionEvents = { e } add to an existing
            // list instead of hitting null.
            ReventionEvents = new List<ReventionEvent>();
        }

        public MessageType MessageType { get; set; }
        public string Source { get; set; }
        public IList<ReventionEvent> ReventionEvents { get; set; }

        /// <summary>
        /// IDs keep event order, so they line up with the Element children written under RawData.
        /// </summary>
        public long[] GetMessageIDs()
        {
            return ReventionEvents.Select(x => x.ID).ToArray();
        }

        public XElement GetXelement()
        {
            // "HH" is a 24-hour format, so morning and evening times give
            // different numbers. First() throws when the object has no events.
            var xml = new XElement("POSOutput",
                new XAttribute("vendor", nameof(ParserType.REVENTION)),
                new XAttribute("type", System.Enum.GetName(typeof(MessageType), MessageType)),
                new XAttribute("number", ReventionEvents.First().UtcTime.ToString("yyMMddHHmmss")));

            var rawData = new XElement("RawData");
            foreach (var reventionEvent in ReventionEvents)
            {
                // A null Register still writes pos and station attributes, as empty strings. The
                // body goes in CDATA, so markup inside it stays text.
                rawData.Add(new XElement("Element",
                        new XAttribute("pos", reventionEvent.Register?.Pos ?? string.Empty),
                        new XAttribute("station", reventionEvent.Register?.Station ?? string.Empty),
                        new XAttribute("messageID", reventionEvent.ID),
                        new XAttribute("localTime", reventionEvent.LocalTime),
                        new XAttribute("utcTime", reventionEvent.UtcTime),
                        new XAttribute("utc", reventionEvent.Utc),
                        new XCData(reventionEvent.Body)
                    ));
            }
            xml.Add(rawData);
            return xml;
        }
    }
}
