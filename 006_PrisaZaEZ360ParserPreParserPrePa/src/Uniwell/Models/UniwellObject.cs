/*
 * Bundle of Uniwell messages with a message type and a location. It can render itself as XML and
 * list its message IDs.
 */
using PrisaZa.BriteFen.Objects.Locations;
using PrisaZa.BriteFen.Objects.Messages;
using PrisaZa.BriteFen.Objects.Parsers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Uniwell.Models
{
    internal class UniwellObject
    {
        public MessageType MessageType { get; set; }

        public Location Location { get; set; }

        public IList<Message> Messages { get; set; }

        public XElement GetXElement()
        {
            // Produces <POSOutput vendor="UNIWELL"
            // type="DATA"><RawData><Element>body</Element>…</RawData></POSOutput>, with one
            // Element per message in list order. Bodies are added as text, so any markup
            // characters in them are escaped.
            var xmlMessage = new XElement("POSOutput",
                new XAttribute("vendor", Enum.GetName(typeof(ParserType), ParserType.UNIWELL)),
                new XAttribute("type", Enum.GetName(typeof(MessageType), MessageType)));

            var element = new XElement("RawData");
            foreach (var message in Messages)
            {
                element.Add(new XElement("Element", message.Body));
            }
            xmlMessage.Add(element);

            return xmlMessage;
        }

        internal long[] GetMessageIDs()
        {
            // IDs come out in the same order as Messages.
            return Messages.Select(x => x.ID).ToArray();
        }
    }
}
