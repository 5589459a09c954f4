/*
 * Data holder that links a source message to its parsed root element, its raw body text, its
 * number attribute and its mapped type.
 */
using System.Xml.Linq;
using PrisaZa.BriteFen.Objects.Messages;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Alteria.Entities
{
    internal class AlteriaObject : IAlteriaObject
    {
        public MessageType MessageType { get; set; }
        public Message Message { get; set; }
        public XElement XElement { get; set; }
        public string Body { get; set; }
        public string Number { get; set; }
    }
}
