using System;
using System.Collections.Generic;
using System.Xml.Linq;
using PrisaZa.BriteFen.Objects.Messages;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.MaitreD.XMLProcessor
{
    internal class XmlProcessor : IXmlProcessor
    {
        /// <summary>
        /// The FiscalDate children are looked for directly under Resto first. If they are not
        /// there, the text of a RawData element is parsed as XML and searched the same way. The
        /// result is null when neither path exists.
        /// </summary>
        public IEnumerable<XElement> GetDataFromXElement(XElement xElement)
        {
            return xElement?.Element("Resto")?.Element("FiscalDate")?.Elements() ??
                   GetXElement(xElement?.Element("RawData")?.Value)?.Element("Resto")?.Element("FiscalDate")?.Elements();
        }

        public string GetNumber(XElement xElement)
        {
            // Without an InvoiceNumber, the current local time is used instead. The "HH" gives a
            // 24-hour clock, so morning and evening times differ, e.g. 01 for 1 AM and 13 for
            // 1 PM.
            return xElement?.Element("InvoiceNumber")?.Value ?? DateTime.Now.ToString("yyyyMMddHHmmss");
        }

        public XElement GetXElement(Message message)
        {
            XElement xElement = null;

            // parse xml
            try
            {
                xElement = XElement.Parse(message.Body);
            }
            catch (System.Exception)
            {
                xElement = null;
                message.Status = PrisaZa.BriteFen.Objects.Messages.MessageStatus.PREPARSER_ERROR_INVALID_XML;
            }

            return xElement;
        }

        /// <summary>
        /// Returns null for null or malformed text and never throws, which lets the fallback in
        /// GetDataFromXElement end in null.
        /// </summary>
        public XElement GetXElement(string value)
        {
            XElement xElement = null;

            // parse xml
            try
            {
                xElement = XElement.Parse(value);
            }
            catch (System.Exception)
            {

            }

            return xElement;
        }
    }
}
