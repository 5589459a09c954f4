/*
 * Builds a JournalEntry from a message body. It tries XML first and falls back to pipe-delimited
 * text when the XML path throws. Both paths use the same English-culture timestamp format. Numbers
 * or dates that fail to parse come out as 0 or default(DateTime), with no error raised. Only the
 * pipe path can return null, which happens when the text does not split into exactly five fields.
 */
using System;
using System.Globalization;
using System.Xml.Linq;
using PrisaZa.EZ360Parser.PreParser.PreParsers.Gilbarco.Entities;
using PrisaZa.BriteFen.Objects.Messages;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Gilbarco
{
    internal static class XmlProcessor
    {
        /// <summary>
        /// Try to get journal entry from message XML or pipe
        /// </summary>
        public static JournalEntry GetJournalEntryFromBody(Message message)
        {
            // Any exception, including a body that is not XML at all, sends the message to the
            // pipe parser.
            try
            {
                return GetJournalEntryFromXml(message);
            }
            catch (Exception)
            {
                return GetJournalEntryFromPipe(message);
            }
        }

        private static JournalEntry GetJournalEntryFromXml(Message message)
        {
            var messageXml = XElement.Parse(message.Body);

            // A missing element gives null here, and int.TryParse then leaves the value at 0.
            var registerId = messageXml.Element("RegisterID")?.Value.Trim();
            var transactionId = messageXml.Element("TermTransID")?.Value.Trim();
            var employeeId = messageXml.Element("EmployeeID")?.Value.Trim();
            var dateTime = messageXml.Element("Timestamp")?.Value.Trim();
            var entryText = messageXml.Element("JournalText")?.Value.Trim();

            int.TryParse(registerId, out var regId);
            int.TryParse(transactionId, out var tidNum);
            int.TryParse(employeeId, out var eid);
            // The format expects a two-digit day, an English three-letter month, a four-digit year
            // and a 12-hour time with AM/PM. If parsing fails, dateTimeOut is default(DateTime).
            DateTime.TryParseExact(
                dateTime,
                "dd-MMM-yyyy hh:mm:ss tt",
                CultureInfo.GetCultureInfo("en-US"),
                DateTimeStyles.AllowInnerWhite,
                out var dateTimeOut);

            return new JournalEntry(
                message.ID,
                regId,
                tidNum,
                eid,
                dateTimeOut,
                message.UtcTime,
                entryText
            );
        }

        private static JournalEntry GetJournalEntryFromPipe(Message message)
        {
            var input = message.Body;
            // "---" is used as the separator only when the body has no pipe at all. For example,
            // "1---x---2---3---text" becomes "1|x|2|3|text".
            if (!input.Contains("|") && input.Contains("---"))
            {
                input = input.Replace("---", "|");
            }

            var arguments = input.Split('|');
            // A pipe inside the journal text creates a sixth field, and such a body yields null.
            if (arguments.Length != 5)
            {
                return null;
            }

            // The field order is register, timestamp, transaction number, employee and text.
            var dateParsable = arguments[1];
            var entryText = arguments[4];

            int.TryParse(arguments[0], out var prid);
            int.TryParse(arguments[2], out var tid);
            int.TryParse(arguments[3], out var eid);
            DateTime.TryParseExact(
                dateParsable,
                "dd-MMM-yyyy hh:mm:ss tt",
                CultureInfo.GetCultureInfo("en-US"),
                DateTimeStyles.AllowInnerWhite,
                out var dateTimeOut);

            return new JournalEntry(
                message.ID,
                prid,
                tid,
                eid,
                dateTimeOut,
                message.UtcTime,
                entryText
            );
        }
    }
}
