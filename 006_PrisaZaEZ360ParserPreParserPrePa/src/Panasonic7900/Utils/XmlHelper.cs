/*
 * LINQ to XML helpers shared by the sub-parsers. They read child elements and attributes, reparse
 * nodes into standalone elements, and test the message's root shape.
 */
using System;
using System.Xml.Linq;


namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Panasonic7900.Utils {
	internal class XmlHelper : IXmlHelper
	{

        public string GetXMLNodeValue(XElement xElement, string element) => xElement.Element(XName.Get(element))?.Value;
		public string GetXMLAttributeValue(XElement xElement, string attribute) => xElement.Attribute(XName.Get(attribute))?.Value;
		/// <summary>
		/// GetXMLNode returns null for a missing child, and this overload then throws, so callers
		/// check that the child exists first, as SelectMessageType does.
		/// </summary>
		public string GetXMLAttributeValue(XElement xElement, string element, string attribute) => GetXMLNode(xElement, element).Attribute(XName.Get(attribute))?.Value;
		public XElement GetXMLNode(XElement xElement, string element) => xElement.Element(XName.Get(element));
		public XElement GetXMLFirstNode(XElement xElement) => XElement.Parse(GetXMLNode(xElement, "D").FirstNode.ToString());
		public XElement ParseToXML(string body) => XElement.Parse(body, LoadOptions.None);
		/// <summary>
		/// Reparsing the first node's text gives a detached element. This throws when there is no
		/// first node or when that node is plain text.
		/// </summary>
		public XElement GetXMLNextNode(XElement xElement) => ParseToXML(xElement.FirstNode.ToString());
		public string GetInnerXElementAsString(XElement xElement)
		{
			var reader = xElement.CreateReader();
			reader.MoveToContent();

			// ReadInnerXml returns the element's content markup without the element's own start
			// and end tags.
			var innerXml = reader.ReadInnerXml();
			if(innerXml == null)
				return xElement.ToString();

			return innerXml;
		}
		/// <summary>
		/// Treats a message as complete only when the root is "B" and it has a "D" child. A missing
		/// "D" returns false.
		/// </summary>
		public bool CheckMessageCompleteness(XElement xElement)
		{
			var isComplete = false;

			if(string.Equals(xElement.Name.LocalName, "B")
				&& string.Equals(GetXMLNode(xElement, "D")?.Name.LocalName, "D"))
			{
				isComplete = true;
			}

			return isComplete;
		}
		private XElement GetXMLCheckNode(XElement xElement) => ParseToXML(ParseToXML(xElement.FirstNode.ToString()).FirstNode.ToString());
	}
}
