/*
 * Turns a raw Xpient message into an XpientEvent. It hashes the whole body with MD5 to get a
 * checksum, cuts out the XML that follows any leading digits, and parses it from the xsMsg element
 * onward. It then reads the register, user, order, date and message name from that XML. If no XML
 * is found or it cannot be parsed, an error is logged and null is returned.
 */
using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using PrisaZa.EZ360Parser.PreParser.PreParsers.Xpient.Entities;
using PrisaZa.BriteFen.Objects.Logging;
using PrisaZa.BriteFen.Objects.Logging.Abstraction;
using PrisaZa.BriteFen.Objects.Messages;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Xpient.Creators
{
    internal class EventCreator : IEventCreator
    {
        private readonly ILogging _logger;
        public EventCreator()
        {
            _logger = MainLogger.GetLogger;
        }

        public XpientEvent CreateEvent(Message message)
        {
            string md5Hash;
            using (var md5 = MD5.Create())
            {
                // The checksum is 32 uppercase hex characters with the dashes removed.
                md5Hash = BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(message.Body))).Replace("-", string.Empty);
            }

            // Group 2 runs greedily from the first '<' to the last '>', so any text after the
            // final '>' is dropped.
            var xmlRegexMatch = Regex.Match(message.Body, @"([0-9]*)(<[\S\s]+>)");
            if (xmlRegexMatch.Success)
            {
                var body = xmlRegexMatch.Groups[2].Value;
                // When two closing rsnCd tags exist, only the first is rewritten as an opening
                // tag, which forms a pair XElement.Parse accepts.
                if (Regex.Match(body, @"</rsnCd>[\S\s]+</rsnCd>").Success)
                {
                    body = new Regex("</rsnCd>").Replace(body, "<rsnCd>", 1);
                }
                var xmlBody = ParseXmlBody(body);
                if (xmlBody != null)
                {
                    return BuildEvent(xmlBody, md5Hash, message);
                }
            }
            _logger.Error($"Cannot parse XML form message body (MessageID: {message.ID}).");
            return null;
        }

        private XpientEvent BuildEvent(XElement xElement, string checksum, Message message)
        {
            var regNumber = 0;
            var userId = 0;
            var order = 0;
            var date = new DateTime();
            var eventName = "";
            // Fields are parsed in order, and a failure keeps the values already read. For
            // example, if usrId is missing, int.Parse throws: regNumber stays set while userId,
            // order, date and name keep their defaults. A missing ordNo alone gives order 0.
            try
            {
                regNumber = int.Parse(xElement?.Element("regNo")?.Value);
                userId = int.Parse(xElement?.Element("usrId")?.Value);
                order = int.Parse(xElement?.Element("ordNo")?.Value ?? "0");
                date = ParseDate(xElement?.Attribute("msgDate")?.Value);
                eventName = xElement?.Attribute("msg")?.Value;
            }
            catch (Exception)
            {
                _logger.Error($"Error parsing one or more event parameters (MessageID: {message.ID}).");
            }

            return new XpientEvent(message, checksum, order, userId, regNumber, date,
                message.UtcTime, eventName, xElement);
        }

        private DateTime ParseDate(string dateString)
        {
            return DateTime.ParseExact(dateString, "yyyyMMddHHmmss.FFFF",
                CultureInfo.InvariantCulture);
        }

        private static XElement ParseXmlBody(string body)
        {
            // Without a leading xsMsg tag, only the text from the first "<xsMsg" onward is kept.
            // If there is none, the empty string fails to parse and null is returned.
            if (!body.StartsWith("<xsMsg"))
            {
                body = Regex.Match(body, @"<xsMsg[\S\s]+").Value;
            }
            try
            {
                return XElement.Parse(body, LoadOptions.None);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
