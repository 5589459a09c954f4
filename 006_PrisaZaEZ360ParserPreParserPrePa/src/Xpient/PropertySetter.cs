/*
 * Fills in the register and raw XML of an outgoing parser object. SetRegister looks the register
 * up in the parser's repository and otherwise builds one from the location's controller.
 * SetRawData writes the transaction's header fields and every event body, ordered by event date,
 * into one Stream document.
 */
namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Xpient
{
    using System.Linq;
    using System.Xml.Linq;

    using PrisaZa.EZ360Parser.PreParser.PreParsers.Xpient.Entities;
    using PrisaZa.BriteFen.Objects;
    using PrisaZa.BriteFen.Objects.Locations;
    using PrisaZa.BriteFen.Objects.Logging;
    using PrisaZa.BriteFen.Objects.Logging.Abstraction;
    using PrisaZa.BriteFen.Objects.Parsers;
    using PrisaZa.BriteFen.Objects.Transactions;

    internal class PropertySetter : IPropertySetter
    {
        private static ILogging _logger;

        /// <summary>
        /// The parser whose repository and location this instance uses.
        /// </summary>
        private XpientPreParser _baseParser;

        public PropertySetter(XpientPreParser baseParser)
        {
            _logger = MainLogger.GetLogger;
            _baseParser = baseParser;
        }

        public void SetRegister(IPreParserObject @object, int registerNumber)
        {
            // The lookup matches the register number within the parser's location for the XPIENT
            // parser type.
            var register = SearchEngine.SearchRegister(ParserType.XPIENT, _baseParser.Repository.Registers.Values, registerNumber, SearchBy.NUMBER, _baseParser.Location);
            if (register == null)
            {
                // The object's Location must already be set. Nothing here adds the new Register to
                // the repository; only this object uses it.
                var controller = @object.Location.GetController(1);
                if (controller == null)
                {
                    _logger.Error($"Cannot find controller for location (LocationID: {@object.Location.ID}).");
                    // Without a controller, the object keeps whatever Register it already had.
                    return;
                }

                register = new Register
                               {
                                   Number = registerNumber,
                                   Controller = controller
                               };
            }

            @object.Register = register;
        }

        public void SetRawData(IPreParserObject @object, XpientTransaction trnasaction)
        {
            var xStream = new XElement("Stream");
            xStream.Add(new XElement("TranactionNumber", trnasaction.Id));
            xStream.Add(new XElement("RegisterNumber", trnasaction.RegisterNumber));
            xStream.Add(new XElement("EmployeeNumber", trnasaction.EmployeeNumber));
            xStream.Add(new XElement("StartDate", trnasaction.StartDate));
            xStream.Add(new XElement("Tranining", trnasaction.Training));
            xStream.Add(new XElement("Content"));

            // ToList takes a snapshot, and OrderBy is stable, so events with equal Date keep the
            // order they were added in. Add ignores null bodies.
            foreach (var element in trnasaction.Events.ToList().OrderBy(e => e.Date).Select(e => e.Body))
            {
                xStream.Element("Content")?.Add(element);
            }

            // MessageSender parses this indented XML text back into an element.
            @object.RawData = xStream.ToString().Trim();
        }
    }
}
