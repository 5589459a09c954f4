using PrisaZa.EZ360Parser.PreParser.PreParsers.Subshop2000.Utils;
using PrisaZa.BriteFen.Objects;
using PrisaZa.BriteFen.Objects.Locations;
using PrisaZa.BriteFen.Objects.Messages;
using PrisaZa.BriteFen.Objects.Parsers;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Linq;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Subshop2000.SubParsers
{
    /// <summary>
    /// Base of the parsers that handle one table of a transmission. Results leave through the
    /// result sender, notes through the notifier.
    /// </summary>
    internal abstract class SubParser
    {
        /// <summary>
        /// Formats of the received_on and sent_on attributes: the month comes first, as
        /// TransactionParser.CreateTransactionDate reads it.
        /// </summary>
        private static readonly string[] HeaderDateFormats =
        {
            "MM/dd/yyyy HH:mm:ss", "M/d/yyyy H:mm:ss", "M/d/yyyy h:mm:ss tt", "MM/dd/yyyy HH:mm", "M/d/yyyy H:mm", "MM/dd/yyyy", "M/d/yyyy"
        };

        protected readonly XmlHelper xmlHelper;
        protected readonly INotifyPreParser preparserNotifier;
        protected readonly IPreParserResultSender preparserResultSender;
        protected readonly ParserType parserType;
        protected readonly Repository repository;
        protected readonly Location location;
        protected readonly Stack<long> processedIds;

        protected SubParser(INotifyPreParser preparserNotifier, IPreParserResultSender preparserResultSender,
            ParserType parserType, Repository repository, Location location, Stack<long> processedIds)
        {
            this.xmlHelper = new XmlHelper();
            this.preparserNotifier = preparserNotifier;
            this.preparserResultSender = preparserResultSender;
            this.parserType = parserType;
            this.repository = repository;
            this.location = location;
            this.processedIds = processedIds;
        }

        public virtual void Parse(Message message, XElement tableBody)
        {
        }

        /// <summary>
        /// The register number of a table row (regN, next to transN and storeN); 0 when missing.
        /// </summary>
        protected long GetRegisterNumber(XElement row)
        {
            long number;
            return long.TryParse(xmlHelper.GetElementFromXml(row, "regN"), out number) ? number : 0;
        }

        /// <summary>
        /// The time the store controller received the table (received_on), or the message's local
        /// time when the table does not carry it.
        /// </summary>
        protected DateTime GetMessageControllerDate(XElement tableBody, Message message)
        {
            DateTime date;
            return TryParseHeaderDate(xmlHelper.GetAttributeFromXml(tableBody, "received_on"), out date) ? date : message.LocalTime;
        }

        /// <summary>
        /// The register's clock from a sent_on or received_on value; the current time when it does
        /// not parse, so no offset results from it.
        /// </summary>
        protected DateTime GetDateTimeFromHeader(string timestamp)
        {
            DateTime date;
            return TryParseHeaderDate(timestamp, out date) ? date : DateTime.Now;
        }

        /// <summary>
        /// The date part of a key made by TransactionParser.CreateTransactionId with the store
        /// number: 5 digits of store, yyyyMMdd, then the transaction number.
        /// </summary>
        protected DateTime GetDateFromUniqueKey(long key)
        {
            string text = key.ToString().PadLeft(17, '0');
            return DateTime.ParseExact(text.Substring(5, 8), "yyyyMMdd", CultureInfo.InvariantCulture);
        }

        private static bool TryParseHeaderDate(string value, out DateTime date)
        {
            date = default(DateTime);
            return !string.IsNullOrEmpty(value)
                && DateTime.TryParseExact(value.Trim(), HeaderDateFormats, CultureInfo.InvariantCulture, DateTimeStyles.None, out date);
        }
    }
}
