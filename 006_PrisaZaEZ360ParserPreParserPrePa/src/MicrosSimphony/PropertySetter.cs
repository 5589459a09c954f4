/*
 * Fills shared fields of outgoing pre-parser objects: the raw XML built from a proto transaction
 * and, through SetRegister, a register found in the repository or created for the location.
 */
using System.Linq;
using System.Xml.Linq;
using PrisaZa.BriteFen.Objects;
using PrisaZa.BriteFen.Objects.Locations;
using PrisaZa.BriteFen.Objects.Logging;
using PrisaZa.BriteFen.Objects.Logging.Abstraction;
using PrisaZa.BriteFen.Objects.Parsers;
using PrisaZa.BriteFen.Objects.Transactions;
using PrisaZa.EZ360Parser.PreParser.PreParsers.MicrosSimphony.Entities;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.MicrosSimphony
{
    internal class PropertySetter
    {
        private static ILogging _logger;
        /// <summary>
        /// The parser passed to this instance's constructor; each instance keeps its own.
        /// </summary>
        private MicrosSimphonyPreParser _baseParser;

        public PropertySetter(MicrosSimphonyPreParser baseParser)
        {
            _logger = MainLogger.GetLogger;
            _baseParser = baseParser;
        }

        /// <summary>
        /// Looks the register up by ID in the repository for this parser's location; if absent,
        /// builds a new Register with the location's controller, and if no controller exists it
        /// logs and leaves the object's register unset.
        /// </summary>
        internal void SetRegister(IPreParserObject @object, int registerNumber)
        {
            var register = SearchEngine.SearchRegister(
                ParserType.MICROSSIMPHONY,
                _baseParser.Repository.Registers.Values,
                registerNumber,
                SearchBy.ID,
                _baseParser.Location
            );

            if (register == null)
            {
                var controller = @object.Location.GetController(1);
                if (controller != null)
                {
                    register = new Register()
                    {
                        Number = registerNumber,
                        Controller = controller
                    };
                }
                else
                {
                    _logger.Error($"Cannot find controller for location (LocationID: {@object.Location.ID}).");
                    return;
                }
            }

            @object.Register = register;
        }

        internal void SetRawData(IPreParserObject @object, ProtoTransaction protoTransaction)
        {
            // Layout: a Stream root with number, guid, start and UTC dates, then a Content element
            // holding every event body.
            var protoNode = new XElement("Stream");
            protoNode.Add(new XElement("TranactionNumber", protoTransaction.Id));
            protoNode.Add(new XElement("TransactionGuid", protoTransaction.Guid));
            protoNode.Add(new XElement("StartDate", protoTransaction.StartDate));
            protoNode.Add(new XElement("UtcDate", protoTransaction.UtcDate));
            protoNode.Add(new XElement("Content"));

            // OrderBy is stable, so events with equal dates keep the order they were added.
            foreach (var simEvent in protoTransaction.Events.ToList().OrderBy(e => e.Date))
            {
                var body = simEvent.Body;
                // The attribute goes onto the event's own Body element, so the event is changed
                // too.
                if (body.Attribute("UtcTime") == null)
                {
                    body.Add(new XAttribute("UtcTime", simEvent.Utc));
                }
                protoNode.Element("Content")?.Add(body);
            }

            // MessageSender parses this string back into XML before raising its event.
            @object.RawData = protoNode.ToString().Trim();
        }
    }
}
