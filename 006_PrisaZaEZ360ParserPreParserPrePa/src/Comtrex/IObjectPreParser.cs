using PrisaZa.BriteFen.Objects.Messages;
using System.Xml.Linq;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Comtrex
{
    /// <summary>
    /// Defines behaviour of the XML messages parsers.
    /// </summary>
    internal interface IObjectPreParser
    {
        /// <summary>
        /// Parses XML from the POS.
        /// </summary>
        /// <param name="body">XML body which should be parsed.</param>
        /// <param name="message">Message object from which body was taken.</param>
        void Parse(XElement body, Message message);
    }
}
