/*
 * Wraps one incoming message as a Transaction in the same way as the cash-operation pre-parser.
 * The times come from the message and the location from the caller, ID and RawDataID are both set
 * to the message ID, and RawData holds the trimmed element text.
 */
using PrisaZa.EZ360Parser.PreParser.PreParsers.Panasonic7900.Utils;
using PrisaZa.BriteFen.Objects.Messages;
using PrisaZa.BriteFen.Objects.Transactions;
using System.Xml.Linq;
using Location = PrisaZa.BriteFen.Objects.Locations.Location;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Panasonic7900.SubParsers
{
    internal class TransactionPreParser : IBasicPreParser
    {
        private readonly IXmlHelper xmlHelper;
        public TransactionPreParser(IXmlHelper helper)
        {
            this.xmlHelper = helper;
        }

        public IParserObject Parse(Message message, XElement xElement, Location location)
        {
            // The element is stored only as text; no checksum or transaction detail is extracted
            // from it here.
            var tc = new Transaction()
            {
                UtcTime = message.UtcTime,
                Utc = message.Utc,
                LocalTime = message.LocalTime,
                Location = location,
                RawDataID = message.ID,
                RawData = xElement.ToString().Trim(),
                ID = message.ID,
            };
            return tc;
        }
    }
}
