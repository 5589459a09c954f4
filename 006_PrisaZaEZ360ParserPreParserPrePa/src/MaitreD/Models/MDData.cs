/*
 * Carries one element with its message, location and number between the generation steps.
 */
using System.Xml.Linq;
using PrisaZa.BriteFen.Objects.Locations;
using PrisaZa.BriteFen.Objects.Messages;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.MaitreD.Models
{
    internal class MDData
    {
        public MessageType MessageType { get; set; }

        public Message Message { get; set; }

        public XElement XElement { get; set; }

        public Location Location { get; set; }

        public string Number { get; set; }

        /// <summary>
        /// Re-serializes XElement on every read; a null XElement throws here.
        /// </summary>
        public string RawData => XDocument.Parse(XElement.ToString()).ToString();
    }
}
