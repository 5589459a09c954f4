/*
 * Keys a transaction by business day, location and number. The extended form also carries the
 * message, the location object and an XML body.
 */
using PrisaZa.BriteFen.Objects.Locations;
using PrisaZa.BriteFen.Objects.Messages;
using System.Xml.Linq;

namespace PrisaZa.BriteFen.Objects.Transactions
{
    public class TransactionIdentification
    {
        public int BusinessDayKey { get; set; }
        public long LocationId { get; set; }
        public string Number { get; set; }
    }

    public class TransactionIdentificationExtended : TransactionIdentification
    {
        public Message Message { get; set; }
        public Location Location { get; set; }
        public XElement Body { get; set; }
    }
}
