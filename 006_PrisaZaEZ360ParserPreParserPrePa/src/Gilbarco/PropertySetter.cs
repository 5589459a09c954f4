/*
 * Fills the register and raw XML of an outgoing object from a ProtoTransaction, using the owning
 * pre-parser's type and repository for the register lookup. MessageSender calls both methods
 * before publishing each object.
 */
using System.Xml.Linq;
using PrisaZa.BriteFen.Objects;
using PrisaZa.BriteFen.Objects.Locations;
using PrisaZa.BriteFen.Objects.Logging.Abstraction;
using PrisaZa.BriteFen.Objects.Transactions;
using PrisaZa.EZ360Parser.PreParser.PreParsers.Gilbarco.Entities;
using PrisaZa.BriteFen.Objects.Logging;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Gilbarco
{
    /// <summary>
    /// Each instance keeps the parser it was created with.
    /// </summary>
    internal class PropertySetter : IPropertySetter
    {
        private ILogging _logger;
        private GilbarcoPreParser _baseParser;

        public PropertySetter(GilbarcoPreParser baseParser)
        {
            _logger = MainLogger.GetLogger;
            _baseParser = baseParser;
        }

        public void SetRegister(IPreParserObject transaction, ProtoTransaction protoTransaction)
        {

            int registerId = protoTransaction.RegisterId;
            // Searches the repository's registers by number, using the parser type and the
            // object's location.
            Register register = SearchEngine.SearchRegister(_baseParser.ParserType, _baseParser.Repository.Registers.Values, registerId, SearchBy.NUMBER, transaction.Location);

            if (register == null)
            {
                // When no register is found, a new one with that number is attached to controller
                // 1 of the object's location, so Location must already be set.
                Controller controller = transaction.Location.GetController(1);
                register = new Register() { Number = registerId, Controller = controller };
            }

            transaction.Register = register;
        }

        public void SetRawData(IPreParserObject transaction, ProtoTransaction protoTransaction)
        {
            XElement stream = new XElement("Stream");

            stream.Add(new XElement("RegisterID", protoTransaction.RegisterId));
            stream.Add(new XElement("TransactionID", protoTransaction.Id));
            stream.Add(new XElement("EmployeeID", protoTransaction.EmployeeId));
            stream.Add(new XElement("Timestamp", protoTransaction.StartTime));

            XElement journalEntry = new XElement("JournalEntry");
            foreach (JournalEntry entry in protoTransaction.Actions)
            {
                journalEntry.Add(new XElement("Entry",
                    new XAttribute("transid", entry.TermTransID),
                    new XAttribute("time", entry.Timestamp),
                    new XAttribute("utc", entry.Utc),
                    entry.JournalText));
            }

            stream.Add(journalEntry);

            stream.Add(new XElement("IsRefund", protoTransaction.IsRefund));
            stream.Add(new XElement("IsWeird", protoTransaction.IsWeird));

            // This string is what MessageSender parses back into an XElement.
            transaction.RawData = stream.ToString().Trim();
        }
    }
}
