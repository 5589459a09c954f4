/*
 * Wraps one grouped message collection with its key, location and message type. It renders the
 * collection either as a POSOutput XML element holding every raw message in event-time order, or
 * as a list of distinct message IDs.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using PrisaZa.EZ360Parser.PreParser.PreParsers.Focus.Storages;
using PrisaZa.BriteFen.Objects.Locations;
using PrisaZa.BriteFen.Objects.Messages;
using PrisaZa.BriteFen.Objects.Parsers;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Focus.Models
{
    internal class FocusObject
    {
        public string Key { get; set; }

        public MessageCollection MessageCollection { get; set; }

        public Location Location { get; set; }

        public MessageType MessageType { get; set; }

        /// <summary>
        /// The earliest message by event time, or null when the collection is empty.
        /// </summary>
        public MessageModel MessageModel => MessageCollection.GetMessageModels().FirstOrDefault();

        public XElement GetXelement()
        {
            var posOutput = new XElement("POSOutput",
                new XAttribute("vendor", Enum.GetName(typeof(ParserType), ParserType.FOCUS)),
                new XAttribute("type", Enum.GetName(typeof(MessageType), MessageType)),
                new XAttribute("CheckNumber", Key));
            var rawMessages = new XElement("RawData");
            foreach (var message in MessageCollection.GetMessageModels())
            {
                // Message bodies have the STX and ETX control characters stripped, so the element
                // text carries only the payload.
                rawMessages.Add(new XElement("Element",
                    new XAttribute("eventID", message.EventID),
                    new XAttribute("localTime", message.Message.LocalTime),
                    new XAttribute("utcTime", message.Message.UtcTime),
                    message.Message.Body.Replace("\u0002", "").Replace("\u0003", "")
                    ));
            }
            posOutput.Add(rawMessages);
            return posOutput;
        }

        public long[] GetMessageIDs()
        {
            var messageIDs = MessageCollection.GetMessages().Select(x => x.ID);
            // Distinct keeps each ID once, even if a message was added to the collection more than
            // once.
            return messageIDs.Distinct().ToArray();
        }
    }
}
