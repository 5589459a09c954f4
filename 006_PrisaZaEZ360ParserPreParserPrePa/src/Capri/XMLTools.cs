/*
 * Extension helpers for Capri parsing that navigate XmlNode trees and convert nodes to LINQ to
 * XML.
 */
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Capri
{
    public static class XMLTools
    {
        /// <summary>
        /// Checks the direct children for an XML declaration first, then searches element children
        /// depth-first. It returns the first hit, or null if none is found.
        /// </summary>
        public static XmlNode GetXmlDeclaration(this XmlNode document)
        {
            XmlNode xmlDeclaration = document.ChildNodes.OfType<XmlDeclaration>().FirstOrDefault();
            if (xmlDeclaration != null)
            {
                return xmlDeclaration;
            }
            else
            {
                foreach (XmlElement element in document.ChildNodes.OfType<XmlElement>())
                {
                    xmlDeclaration = element.GetXmlDeclaration();
                    if (xmlDeclaration != null)
                    {
                        return xmlDeclaration;
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// Returns the first child named parameter whose name attribute matches, or null if none
        /// does. Every parameter child needs a name attribute, otherwise the lookup throws.
        /// </summary>
        public static XmlNode GetParameterByNameAttribute(this XmlNode node, string name)
        {
            return node.ChildNodes.Cast<XmlNode>()
                .Where(n => n.Name == "parameter")
                .Where(p => p.Attributes["name"].InnerText == name)
                .FirstOrDefault();
        }

        /// <summary>
        /// Goes through OuterXml, so the result is a separate XElement tree not linked to the
        /// source node.
        /// </summary>
        public static XElement ToXElement(this XmlNode source)
        {
            return XElement.Parse(source.OuterXml);
        }
    }
}
