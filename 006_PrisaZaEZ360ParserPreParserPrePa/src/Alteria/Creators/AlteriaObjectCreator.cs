/*
 * Parses a message body as XML and keeps the root element together with its number attribute and
 * its type attribute, which is mapped onto a MessageType value.
 */
using System.Xml.Linq;
using PrisaZa.EZ360Parser.PreParser.PreParsers.Alteria.Creators.Interfaces;
using PrisaZa.EZ360Parser.PreParser.PreParsers.Alteria.Entities;
using PrisaZa.BriteFen.Objects.Messages;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Alteria.Creators
{
    internal class AlteriaObjectCreator : IAlteriaObjectCreator
    {
        public IAlteriaObject Create(Message message)
        {
            // XElement.Parse throws on malformed XML. The exception reaches the try block in
            // AlteriaPreParser.Parse.
            var element = XElement.Parse(message.Body);

            var alteriaObject = new AlteriaObject
            {
                Message = message,
                Body = message.Body,
                Number = GetNumber(element),
                MessageType = GetMessageType(element),
                XElement = element,
            };

            return alteriaObject;
        }

        private string GetNumber(XElement element)
        {
            // A root element with no number attribute gets the text "Unknown".
            return element.Attribute("number")?.Value ?? "Unknown";
        }

        private MessageType GetMessageType(XElement element)
        {
            var typeString = element.Attribute("type")?.Value;

            // The comparison is exact and case-sensitive, so type="Order" or a missing attribute
            // gives UNKNOWN.
            return typeString == "order" ? MessageType.TRANSACTION :
                typeString == "timeclock" ? MessageType.TIME_CLOCK :
                typeString == "cashoperation" ? MessageType.CASH_OPERATION :
                MessageType.UNKNOWN;
        }
    }
}
