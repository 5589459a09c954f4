/*
 * A mutable holder that pairs a source Message with its MessageType, parsed XElement, Body string
 * and Number, all settable.
 */
using PrisaZa.BriteFen.Objects.Messages;
using System.Xml.Linq;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Alteria.Entities
{
    interface IAlteriaObject
    {
        MessageType MessageType { get; set; }
        Message Message { get; set; }
        XElement XElement { get; set; }
        string Body { get; set; }
        string Number { get; set; }
    }
}
