/*
 * Fills a pre-parser object's RawData with the ticket body wrapped in Stream and Content elements.
 */
using PrisaZa.EZ360Parser.PreParser.PreParsers.Toshiba.Entities;
using PrisaZa.BriteFen.Objects.Logging;
using PrisaZa.BriteFen.Objects.Logging.Abstraction;
using PrisaZa.BriteFen.Objects.Transactions;
using System.Xml.Linq;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Toshiba
{
    class PropertySetter : IPropertySetter
    {
        private readonly ToshibaPreParser _baseParser;
        private readonly ILogging _logger;

        public PropertySetter(ToshibaPreParser baseParser)
        {
            _baseParser = baseParser;
            _logger = MainLogger.GetLogger;
        }

        public void SetRawData(IPreParserObject preParserObject, ToshibaTicket ticket)
        {
            // Example: a body of <Ticket/> yields <Stream><Content><Ticket /></Content></Stream>.
            // It is serialized with LINQ to XML's default indentation and then trimmed.
            var rawData = new XElement("Stream");
            rawData.Add(new XElement("Content"));
            rawData.Element("Content")?.Add(ticket.Body);
            preParserObject.RawData = rawData.ToString().Trim();
        }
        
    }
}
