/*
 * Collects Verifone events that belong together and renders them as one XML element whose root
 * name follows the group's type. The constructor starts Events as an empty list. GetRawData reads
 * Type, Source, CreatedOn and the events' message bodies.
 */
using PrisaZa.BriteFen.Objects.Transactions;
using System.Collections.Generic;
using System.Xml.Linq;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Verifone.Tools
{
    public class VerifoneEventGroup
    {
        public VerifoneEventGroup()
        {
            Events = new List<VerifoneEvent>();
        }

        /// <summary>
        /// Defaults to SALE, which GetRawData renders as a Transaction root.
        /// </summary>
        public TransactionType Type { get; set; } = TransactionType.SALE;

        public string CreatedOn { get; set; }

        public string Number { get; set; }

        public string Source { get; set; }

        public IList<VerifoneEvent> Events { get; set; }

        public int Register { get; set; }

        public bool IsClosed { get; set; }

        public bool IsSent { get; set; }

        public XElement GetRawData()
        {
            XElement rawData = null;

            switch (Type)
            {
                case TransactionType.PAIDIN:
                    rawData = new XElement("CashOperation");
                    break;
                case TransactionType.PAIDOUT:
                    rawData = new XElement("Paidout");
                    break;
                case TransactionType.REPORT:
                    rawData = new XElement("Report");
                    break;
                default:
                    rawData = new XElement("Transaction");
                    break;
            }

            // Source and CreatedOn become attributes only when non-empty, so both null and ""
            // leave them out.
            if (!string.IsNullOrEmpty(Source))
                rawData.Add(new XAttribute("Source", Source));

            if (!string.IsNullOrEmpty(CreatedOn))
                rawData.Add(new XAttribute("CreatedOn", CreatedOn));

            // Each event body becomes the text of an Event element, in list order. For example, a
            // PAIDIN group with two events gives
            // <CashOperation><Event>…</Event><Event>…</Event></CashOperation>.
            foreach (var item in Events)
                rawData.Add(new XElement("Event", item.Message.Body));

            return rawData;
        }
    }
}
