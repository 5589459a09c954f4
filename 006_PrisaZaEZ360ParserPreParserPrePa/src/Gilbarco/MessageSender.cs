/*
 * Converts a finished ProtoTransaction into a transaction, cash operation or report and publishes
 * it through the ParserEventModule instance. All three methods take the same steps: copy checksum
 * and times from the transaction's start message, take the location from the owning pre-parser,
 * use the ProtoTransaction id as the raw number, let PropertySetter fill the register and raw XML,
 * then parse that XML back into an XElement and pass it with the collected message IDs to the
 * matching event.
 */
using PrisaZa.BriteFen.Objects.Locations;
using PrisaZa.BriteFen.Objects.Transactions;
using PrisaZa.BriteFen.Objects.Logging.Abstraction;
using PrisaZa.BriteFen.Objects;
using PrisaZa.EZ360Parser.PreParser.Modules;
using System.Xml.Linq;
using PrisaZa.EZ360Parser.PreParser.PreParsers.Gilbarco.Entities;
using PrisaZa.BriteFen.Objects.CashOperations;
using PrisaZa.BriteFen.Objects.Reports;
using PrisaZa.BriteFen.Objects.Logging;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Gilbarco
{
    class MessageSender : IMessageSender
    {
        private readonly GilbarcoPreParser _baseParser;
        private readonly PropertySetter _propertySetter;

        private static ILogging _logger;

        private readonly ParserEventModule _parserEventModule;

        public MessageSender(GilbarcoPreParser baseParser)
        {
            _parserEventModule = ParserEventModule.GetInstance();
            _baseParser = baseParser;
            _propertySetter = new PropertySetter(baseParser);

            _logger = MainLogger.GetLogger;
        }

        public void ParseTransaction(ProtoTransaction protoTransaction)
        {
            // Times and checksum come from the message that opened the transaction, not from the
            // closing one. Location must be set here because SetRegister reads it.
            var t = new Transaction
            {
                Checksum = protoTransaction.StartMessage.Checksum,
                Utc = protoTransaction.StartMessage.Utc,
                UtcTime = protoTransaction.StartMessage.UtcTime,
                LocalTime = protoTransaction.StartMessage.LocalTime,
                Location = _baseParser.Location,
                NumberRaw = protoTransaction.Id.ToString()
            };

            _propertySetter.SetRegister(t, protoTransaction);
            // SetRawData fills t.RawData, which the parse below needs; the event receives both the
            // object and the parsed XML.
            _propertySetter.SetRawData(t, protoTransaction);

            var messagesIDs = protoTransaction.GetMessagesIDs();

            XElement rawDataXml = XElement.Parse(t.RawData);

            _parserEventModule.OnSendTransaction(_baseParser.ParserType, t, rawDataXml, messagesIDs);
        }

        public void ParseCashOperation(ProtoTransaction protoTransaction)
        {
            // Same steps as ParseTransaction; only the object type and the event raised differ.
            var t = new CashOperation
            {
                Checksum = protoTransaction.StartMessage.Checksum,
                Utc = protoTransaction.StartMessage.Utc,
                UtcTime = protoTransaction.StartMessage.UtcTime,
                LocalTime = protoTransaction.StartMessage.LocalTime,
                Location = _baseParser.Location,
                NumberRaw = protoTransaction.Id.ToString()
            };

            _propertySetter.SetRegister(t, protoTransaction);
            _propertySetter.SetRawData(t, protoTransaction);

            var messagesIDs = protoTransaction.GetMessagesIDs();

            XElement rawDataXml = XElement.Parse(t.RawData);

            _parserEventModule.OnSendCashOperation(_baseParser.ParserType, t, rawDataXml, messagesIDs);
        }

        public void ParseReport(ProtoTransaction protoTransaction)
        {
            // Same steps again, producing a report and raising the report event.
            var t = new Report
            {
                Checksum = protoTransaction.StartMessage.Checksum,
                Utc = protoTransaction.StartMessage.Utc,
                UtcTime = protoTransaction.StartMessage.UtcTime,
                LocalTime = protoTransaction.StartMessage.LocalTime,
                Location = _baseParser.Location,
                NumberRaw = protoTransaction.Id.ToString()
            };

            _propertySetter.SetRegister(t, protoTransaction);
            _propertySetter.SetRawData(t, protoTransaction);

            var messagesIDs = protoTransaction.GetMessagesIDs();

            XElement rawDataXml = XElement.Parse(t.RawData);

            _parserEventModule.OnSendReport(_baseParser.ParserType, t, rawDataXml, messagesIDs);
        }
    }
}
