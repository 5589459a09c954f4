/*
 * Publishes a finished transaction as a cash operation, a time clock or a transaction. Each method
 * fills the checksum and UTC data from the starting message, the local start time, the parser
 * location and the id. PropertySetter then attaches a register and builds the XML raw data. That
 * XML is parsed back into an element and raised through the matching ParserEventModule event with
 * the transaction's message IDs. Exceptions are not caught here, so they reach the caller.
 */
namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Xpient
{
    using System.Xml.Linq;

    using PrisaZa.EZ360Parser.PreParser.Modules;
    using PrisaZa.EZ360Parser.PreParser.PreParsers.Xpient.Entities;
    using PrisaZa.BriteFen.Objects.Logging;
    using PrisaZa.BriteFen.Objects.Logging.Abstraction;
    using PrisaZa.BriteFen.Objects.Transactions;

    using CashOperation = PrisaZa.BriteFen.Objects.CashOperations.CashOperation;
    using TimeClock = PrisaZa.BriteFen.Objects.TimeClocks.TimeClock;
    using Transaction = PrisaZa.BriteFen.Objects.Transactions.Transaction;

    internal class MessageSender : IMessageSender
    {
        private readonly XpientPreParser _baseParser;

        private readonly IPropertySetter _propertySetter;

        private static ILogging _logger;

        /// <summary>
        /// The module instance is fetched once, at construction.
        /// </summary>
        private readonly ParserEventModule _parserEventModule;

        public MessageSender(XpientPreParser baseParser)
        {
            _parserEventModule = ParserEventModule.GetInstance();

            _baseParser = baseParser;
            _propertySetter = new PropertySetter(baseParser);
            _logger = MainLogger.GetLogger;
        }

        public void SendCashOperation(XpientTransaction xpientTransaction)
        {
            // Location must be set in this initializer, because SetRegister reads it from the
            // object when it has to build a register.
            var parserObject = new CashOperation
                                   {
                                       Checksum = xpientTransaction.StartingMessage.Checksum,
                                       Utc = xpientTransaction.StartingMessage.Utc,
                                       UtcTime = xpientTransaction.StartingMessage.UtcTime,
                                       LocalTime = xpientTransaction.StartDate,
                                       Location = _baseParser.Location,
                                       NumberRaw = xpientTransaction.Id.ToString()
                                   };

            // If neither a register nor a controller is found, Register stays unset and sending
            // still goes ahead.
            _propertySetter.SetRegister(parserObject, xpientTransaction.RegisterNumber);
            _propertySetter.SetRawData(parserObject, xpientTransaction);
            var messagesIDs = xpientTransaction.GetMessagesIDs();

            // Parse depends on SetRawData having just filled RawData, so these calls must keep
            // this order.
            var xStream = XElement.Parse(parserObject.RawData);
            _parserEventModule.OnSendCashOperation(_baseParser.ParserType, parserObject, xStream, messagesIDs);

            _logger.Trace($"Cash operation has been recognised and parsed. TransID: {xpientTransaction.Id}.", _baseParser.ParserType, _baseParser.ProcessID);
        }

        public void SendTimeClock(XpientTransaction xpientTransaction)
        {
            // Same fields and steps as SendCashOperation; only the output type and the raised
            // event differ.
            var parserObject = new TimeClock
                                   {
                                       Checksum = xpientTransaction.StartingMessage.Checksum,
                                       Utc = xpientTransaction.StartingMessage.Utc,
                                       UtcTime = xpientTransaction.StartingMessage.UtcTime,
                                       LocalTime = xpientTransaction.StartDate,
                                       Location = _baseParser.Location,
                                       NumberRaw = xpientTransaction.Id.ToString()
                                   };

            _propertySetter.SetRegister(parserObject, xpientTransaction.RegisterNumber);
            _propertySetter.SetRawData(parserObject, xpientTransaction);
            var messagesIDs = xpientTransaction.GetMessagesIDs();

            var xStream = XElement.Parse(parserObject.RawData);
            _parserEventModule.OnSendTimeClock(_baseParser.ParserType, parserObject, xStream, messagesIDs);

            _logger.Trace($"Time clock has been recognised and parsed. TransID: {xpientTransaction.Id}.", _baseParser.ParserType, _baseParser.ProcessID);
        }

        public void SendTransaction(XpientTransaction xpientTransaction)
        {
            // Same fields again; NumberRaw carries the transaction id as text.
            var parserObject = new Transaction
                                   {
                                       Checksum = xpientTransaction.StartingMessage.Checksum,
                                       Utc = xpientTransaction.StartingMessage.Utc,
                                       UtcTime = xpientTransaction.StartingMessage.UtcTime,
                                       LocalTime = xpientTransaction.StartDate,
                                       Location = _baseParser.Location,
                                       NumberRaw = xpientTransaction.Id.ToString()
                                   };

            _propertySetter.SetRegister(parserObject, xpientTransaction.RegisterNumber);
            _propertySetter.SetRawData(parserObject, xpientTransaction);
            var messagesIDs = xpientTransaction.GetMessagesIDs();

            var xStream = XElement.Parse(parserObject.RawData);
            _parserEventModule.OnSendTransaction(_baseParser.ParserType, parserObject, xStream, messagesIDs);

            _logger.Trace($"Transaction has been recognised and parsed. TransID: {xpientTransaction.Id}.", _baseParser.ParserType, _baseParser.ProcessID);
        }
    }
}
