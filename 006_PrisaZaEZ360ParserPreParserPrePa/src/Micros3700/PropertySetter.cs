/*
 * Sets pre-parser objects' register and raw data. Registers are looked up by number, with a
 * fallback built on the location's first controller. The raw data is an XML document holding
 * transaction fields plus one element per event and one per body line, which the sender later
 * parses back.
 */
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using PrisaZa.EZ360Parser.PreParser.PreParsers.Micros3700.Entities;
using PrisaZa.BriteFen.Objects;
using PrisaZa.BriteFen.Objects.Locations;
using PrisaZa.BriteFen.Objects.Logging;
using PrisaZa.BriteFen.Objects.Logging.Abstraction;
using PrisaZa.BriteFen.Objects.Transactions;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Micros3700
{
    /// <summary>
    /// Fills register and raw XML data of pre-parser objects; the logger is static, so the last
    /// constructed instance sets it for all, while each instance keeps its own parser.
    /// </summary>
    internal class PropertySetter : IPropertySetter
    {
        private static ILogging _logger;
        private Micros3700PreParser _baseParser;

        public PropertySetter(Micros3700PreParser baseParser)
        {
            _logger = MainLogger.GetLogger;
            _baseParser = baseParser;
        }

        public void SetRegister(IPreParserObject @object, int registerNumber)
        {
            // Looks up by number within this parser's type and location among the repository's
            // registers.
            Register register = SearchEngine.SearchRegister(_baseParser.ParserType, _baseParser.Repository.Registers.Values, registerNumber, SearchBy.NUMBER, _baseParser.Location);

            if (register == null)
            {
                // Without a known register, one is made on the location's controller number 1; if
                // that controller is missing, an error is logged and the object's register stays
                // as it was.
                Controller controller = @object.Location.GetController(1);
                if (controller != null)
                {
                    register = new Register { Number = registerNumber, Controller = controller };
                }
                else
                {
                    _logger.Error($"Cannot find controller for location (LocationID: {@object.Location.ID}).");
                    return;
                }
            }

            @object.Register = register;
        }

        public void SetRawData(IPreParserObject @object, Micros3700Transaction transaction)
        {
            // Produces a Stream root with transaction fields followed by a Content element;
            // DateTime values are written in XML date-time form and booleans as true or false.
            var xDataElement = new XElement("Stream");
            xDataElement.Add(new XElement("TranactionNumber", transaction.Id));
            xDataElement.Add(new XElement("RegisterName", transaction.RegisterName));
            xDataElement.Add(new XElement("StartDate", transaction.StartDate));
            xDataElement.Add(new XElement("Language", transaction.Language));
            xDataElement.Add(new XElement("Content")); // collection of Events
            // Events are written in date order; OrderBy is stable, so events with equal dates keep
            // their list order.
            foreach (Micros3700Event microsEvent in transaction.Events.ToList().OrderBy(e => e.Date))
            {
                var xEvents = new XElement("Event");
                xEvents.Add(new XAttribute("Date", microsEvent.Date));
                xEvents.Add(new XAttribute("IsClose", microsEvent.IsCloseEvent));
                // XAttribute rejects null values, so every event needs a non-null Language here,
                // unlike the transaction-level Language element.
                xEvents.Add(new XAttribute("Language", microsEvent.Language));
                foreach (string line in microsEvent.BodyLines)
                {
                    xEvents.Add(new XElement("Line", RemoveInvalidXmlChars(line)));
                }
                // Content was added above, so this lookup finds it and each event is nested under
                // it.
                xDataElement.Element("Content")?.Add(xEvents);
            }
            @object.RawData = xDataElement.ToString().Trim();
        }

        private static string RemoveInvalidXmlChars(string text)
        {
            // Checks each char alone, so any char failing XmlConvert.IsXmlChar is dropped,
            // including both halves of a surrogate pair.
            return new string(text.Where(ch => XmlConvert.IsXmlChar(ch)).ToArray());
        }
    }
}
