/*
 * Declares a parsing step that takes an XML body, its SoftMessage and a time difference.
 */
using System.Xml.Linq;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.SoftPOS
{
    internal interface IObjectPreParser
    {
        void Parse(XElement body, SoftMessage message, double timeDifference);
    }
}
