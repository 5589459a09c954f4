using System.Linq;
using System.Xml.Linq;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Subshop2000.Utils
{
    /// <summary>
    /// Reads and writes the values of the transmission tables. Lookups of a missing element or
    /// attribute return null.
    /// </summary>
    internal class XmlHelper
    {
        public string GetAttributeFromXml(XElement element, string attributeName)
        {
            return element?.Attribute(attributeName)?.Value;
        }

        public string GetElementFromXml(XElement element, string elementName)
        {
            return element?.Element(elementName)?.Value;
        }

        /// <summary>
        /// Sets the attribute, replacing an earlier value of the same name; a null value leaves
        /// the element without the attribute.
        /// </summary>
        public void AddAttribute(XElement element, string attributeName, string value)
        {
            element.SetAttributeValue(attributeName, value);
        }

        /// <summary>
        /// A new, empty element with the given name.
        /// </summary>
        public XElement CreateXmlHeader(string name)
        {
            return new XElement(name);
        }

        /// <summary>
        /// A new element with the name and attributes of the given one, without its child nodes.
        /// </summary>
        public XElement CreateXmlHeader(XElement element)
        {
            return new XElement(element.Name, element.Attributes().Select(a => new XAttribute(a)));
        }

        public string XmlToString(XElement element)
        {
            return element.ToString();
        }
    }
}
