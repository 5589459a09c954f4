/*
 * Wraps one incoming message as a CashOperation. The times come from the message and the location
 * from the caller, both ID and RawDataID take the message ID, and RawData is the element's text
 * with surrounding whitespace trimmed.
 */
using PrisaZa.EZ360Parser.PreParser.PreParsers.Panasonic7900.Utils;
using PrisaZa.BriteFen.Objects.CashOperations;
using PrisaZa.BriteFen.Objects.Messages;
using PrisaZa.BriteFen.Objects.Transactions;
using System.Xml.Linq;
using Location = PrisaZa.BriteFen.Objects.Locations.Location;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Panasonic7900.SubParsers
{
    internal class CashOperationPreParser : IBasicPreParser
    {
        private readonly IXmlHelper xmlHelper;
        public CashOperationPreParser(IXmlHelper helper)
        {
            this.xmlHelper = helper;
        }

        public IParserObject Parse(Message message, XElement xElement, Location location)
        {
            // No checksum is assigned here, and no field of the element is read; the element is
            // kept only as text.
            var cd = new CashOperation()
            {
                UtcTime = message.UtcTime,
                Utc = message.Utc,
                LocalTime = message.LocalTime,
                Location = location,
                RawDataID = message.ID,
                RawData = xElement.ToString().Trim(),
                ID = message.ID,
            };
            return cd;
        }
    }
}
