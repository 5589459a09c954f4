/*
 * Holds one parsed point-of-sale event: the message it came from, the transaction number and GUID,
 * the register, the time and the XML body. Recognizers build one for each incoming body and feed
 * it to transactions and registers. IsTraining starts false and is set later from the register's
 * training state.
 */
using PrisaZa.BriteFen.Objects.Messages;
using System;
using System.Xml;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Capri.Entities
{
    public class RealEvent
    { 

        public Message Message { get; set; }

        public int TransactionID { get; set; }
        public string TransactionGUID { get; set; }
        public int RegisterID { get; set; }
        public DateTimeOffset Date { get; set; }
        public DateTime Utc { get; set; }
        public string EventType { get; set; }
        public bool IsTraining { get; set; }
        public XmlNode Body { get; set; }

        /// <summary>
        /// Local calendar date as a yyyymmdd integer. For example, day 7 of month 3 adds 7 + 300 to
        /// year*10000. Recognition compares these keys to detect a new business day.
        /// </summary>
        public int BusinessDayKey
        {
            get { return Date.LocalDateTime.Day + Date.LocalDateTime.Month * 100 + Date.LocalDateTime.Year * 10000; }
        }

        public RealEvent(Message message, int trnID, string trnGUID, int registerID, DateTimeOffset date, DateTime utc, string type, XmlNode body)
        {
            Message         = message;
            this.TransactionID     = trnID;
            this.TransactionGUID   = trnGUID;
            this.RegisterID        = registerID;
            this.Date              = date;
            this.Utc               = utc;
            this.EventType         = type;
            this.IsTraining        = false;
            this.Body              = body;
        }
    }
}
