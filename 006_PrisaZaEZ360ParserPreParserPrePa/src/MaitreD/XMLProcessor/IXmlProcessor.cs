/*
 * Declares a contract that gets an XML element from a message, pulls data elements out of it, and
 * reads a number string from an element.
 */
using PrisaZa.BriteFen.Objects.Messages;
using System.Collections.Generic;
using System.Xml.Linq;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.MaitreD.XMLProcessor
{
    internal interface IXmlProcessor
    {
        XElement GetXElement(Message message);
        IEnumerable<XElement> GetDataFromXElement(XElement element);
        string GetNumber(XElement element);
    }
}
