/*
 * Holds one point-of-sale event with the message it came from, its checksum, ids, local and UTC
 * times, type string and XML body. BusinessDayKey folds the local date into a yyyymmdd number,
 * which registers compare to tell business days apart.
 */
using System.Xml.Linq;
using PrisaZa.BriteFen.Objects.Messages;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Xpient.Entities
{
    using System;

    internal class XpientEvent
    {
        public Message Message { get; set; }

        public string Checksum { get; set; }

        public int TransactionId { get; set; }

        public int RegisterId { get; set; }

        public int UserId { get; set; }

        public DateTime Date { get; set; }

        public DateTime Utc { get; set; }

        public string Type { get; set; }

        public XElement Body { get; set; }

        public int BusinessDayKey
        {
            // The time of day is ignored: day 31, month 10, year 2015 give 31 + 1000 + 20150000 =
            // 20151031.
            get { return Date.Day + (Date.Month * 100) + (Date.Year * 10000); }
        }

        /// <summary>
        /// userId comes before registerid here, unlike the property order, so positional callers
        /// must follow this order.
        /// </summary>
        public XpientEvent(Message message, string checksum, int transactionId, int userId, int registerid, DateTime date, DateTime utc, string type, XElement body)
        {
            Message = message;
            Checksum = checksum;
            TransactionId = transactionId;
            UserId = userId;
            RegisterId = registerid;
            Date = date;
            Utc = utc;
            Type = type;
            Body = body;
        }

        public override string ToString()
        {
            return $@"TransactionId: {TransactionId}, RegisterId: {RegisterId}, Date: {Date}, BusinessDayKey: {BusinessDayKey}, Type: {Type}, Message: {Message.ID}";
        }
    }
}
