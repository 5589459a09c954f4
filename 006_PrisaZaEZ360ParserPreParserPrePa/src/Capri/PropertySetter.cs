/*
 * Fills in the register and raw XML of an outgoing object for MessageSender. The register is
 * looked up in the repository by number, or improvised on the location's controller 1 when no
 * match exists. The raw data wraps the transaction's events, sorted by date, in a Stream/Content
 * element.
 */
using System.Linq;
using System.Xml.Linq;
using PrisaZa.BriteFen.Objects;
using PrisaZa.BriteFen.Objects.Locations;
using PrisaZa.BriteFen.Objects.Logging;
using PrisaZa.BriteFen.Objects.Logging.Abstraction;
using PrisaZa.BriteFen.Objects.Parsers;
using PrisaZa.BriteFen.Objects.Transactions;
using PrisaZa.EZ360Parser.PreParser.PreParsers.Capri.Entities;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Capri
{
    internal class PropertySetter
    {
        private CapriPreParser baseParser;
        private static ILogging logger;

        public PropertySetter(CapriPreParser baseParser)
        {
            this.baseParser = baseParser;
            logger = MainLogger.GetLogger;
        }

        internal void SetRegister(IPreParserObject @object, int registerNumber)
        {
            Register register = SearchEngine.SearchRegister(ParserType.CAPRI,
                baseParser.Repository.Registers.Values.ToList(), registerNumber,
                SearchBy.NUMBER, baseParser.Location);
            // When no repository register matches, a register with the requested number is built
            // here on controller 1 of the object's location. It is attached only to this object.
            if (register == null)
            {
                Controller dummyController =
                    @object.Location.GetController(1L);
                if (dummyController != null)
                {
                    register = new Register
                    {
                        Number = registerNumber,
                        Controller = dummyController
                    };
                }
                else
                {
                    // In this case Register is left unset, and the caller still goes on to send
                    // the object.
                    logger.Error(
                        $"Cannot find controller for location (LocationID: {@object.Location.ID}).");
                    return;
                }
            }

            @object.Register = register;
        }

        internal void SetRawData(IPreParserObject @object, RealTransaction realTransaction)
        {
            XElement xmlRoot = new XElement("Stream");
            xmlRoot.Add(new XElement("Content"));

            // Events are sorted by Date, so output order follows event dates rather than list
            // order. Each event gets an is-training attribute, for example <event ...
            // is-training="false"/> inside Stream/Content.
            foreach (var e in realTransaction.Events.ToList().OrderBy(e => e.Date))
            {
                var element = Capri.XMLTools.ToXElement(e.Body);
                element.Add(new XAttribute("is-training", e.IsTraining));
                xmlRoot.Element("Content").Add(element);
            }

            @object.RawData = xmlRoot.ToString().Trim();
        }
    }
}
