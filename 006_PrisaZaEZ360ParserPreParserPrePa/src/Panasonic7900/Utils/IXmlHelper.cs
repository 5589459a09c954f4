/*
 * XML helpers over XElement. They parse a body string, step to a named, first or next node, and
 * read node and attribute values as strings. They also serialise inner content and check a message
 * for completeness.
 */
using System.Xml.Linq;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Panasonic7900.Utils
{
    interface IXmlHelper
    {
        XElement GetXMLNode(XElement xElement, string element);

        XElement GetXMLFirstNode(XElement xElement);

        XElement ParseToXML(string body);

        XElement GetXMLNextNode(XElement xElement);

        string GetXMLNodeValue(XElement xElement, string element);

        string GetXMLAttributeValue(XElement xElement, string attribute);

        string GetXMLAttributeValue(XElement xElement, string element, string attribute);

        string GetInnerXElementAsString(XElement xElement);

        bool CheckMessageCompleteness(XElement xElement);
    }
}
