/*
 * Converts a collected transaction into one of three outgoing objects and publishes it through the
 * shared parser event module. Each send method fills the same header fields from the transaction's
 * first message and start date, has PropertySetter render all events as raw XML, parses that XML
 * back into an element, and raises the matching event with the ids of every message involved. The
 * three methods differ only in the object type built and the event raised.
 */
using System.Xml.Linq;
using PrisaZa.EZ360Parser.PreParser.Modules;
using PrisaZa.EZ360Parser.PreParser.PreParsers.Micros3700.Entities;
using PrisaZa.BriteFen.Objects;
using PrisaZa.BriteFen.Objects.CashOperations;
using PrisaZa.BriteFen.Objects.Logging;
using PrisaZa.BriteFen.Objects.Logging.Abstraction;
using PrisaZa.BriteFen.Objects.TimeClocks;
using PrisaZa.BriteFen.Objects.Transactions;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Micros3700
{
    internal class MessageSender : IMessageSender
    {
        private readonly Micros3700PreParser _baseParser;
        private readonly PropertySetter _propertySetter;

        /// <summary>
        /// Static, so it is shared by all senders and reassigned by each constructor.
        /// </summary>
        private static ILogging _logger;
	    private readonly ParserEventModule _parserEventModule;

        public MessageSender(Micros3700PreParser baseParser)
	    {
		    // Obtained through GetInstance, so this sender publishes to the module instance that
		    // GetInstance returns rather than one it creates.
		    _parserEventModule = ParserEventModule.GetInstance();
			_baseParser = baseParser;
            _propertySetter = new PropertySetter(baseParser);
            _logger = MainLogger.GetLogger;
        }

        public void SendCashOperation(Micros3700Transaction microsTransaction)
        {
            // Checksum and UTC values come from the transaction's starting message, while local
            // time is the transaction start date; NumberRaw is the transaction id as text.
            var cashOperation = new CashOperation
            {
                Checksum = microsTransaction.StartingMessage.Checksum,
                Utc = microsTransaction.StartingMessage.Utc,
                UtcTime = microsTransaction.StartingMessage.UtcTime,
                LocalTime = microsTransaction.StartDate,
                Location = _baseParser.Location,
                NumberRaw = microsTransaction.Id.ToString()
            };
            // RawData must be set before parsing, because the next steps read it back as XML.
            _propertySetter.SetRawData(cashOperation, microsTransaction);

            long[] messageIds = microsTransaction.GetMessagesIDs();
            // Re-parses the string just produced so the event receives both the object and its XML
            // tree; malformed RawData would throw here.
            var xmlData = XElement.Parse(cashOperation.RawData);
            _parserEventModule.OnSendCashOperation(_baseParser.ParserType, cashOperation, xmlData, messageIds);

            _logger.Trace($"Cash operation has been recognized and parsed. TransID: {microsTransaction.Id}.", _baseParser.ParserType, _baseParser.ProcessID);
        }

        public void SendTimeClock(Micros3700Transaction microsTransaction)
        {
            // Built with the same header fields as a cash operation; only the object type differs.
            var timeClock = new TimeClock
            {
                Checksum = microsTransaction.StartingMessage.Checksum,
                Utc = microsTransaction.StartingMessage.Utc,
                UtcTime = microsTransaction.StartingMessage.UtcTime,
                LocalTime = microsTransaction.StartDate,
                Location = _baseParser.Location,
                NumberRaw = microsTransaction.Id.ToString()
            };
            _propertySetter.SetRawData(timeClock, microsTransaction);

            long[] messageIds = microsTransaction.GetMessagesIDs();
            var xmlData = XElement.Parse(timeClock.RawData);
            _parserEventModule.OnSendTimeClock(_baseParser.ParserType, timeClock, xmlData, messageIds);

            _logger.Trace($"Time clock has been recognized and parsed. TransID: {microsTransaction.Id}.", _baseParser.ParserType, _baseParser.ProcessID);
        }

        /// <summary>
        /// Used for the TRANSACTION type; the object carries the same header values and raw XML as
        /// the other two kinds.
        /// </summary>
        public void SendTransaction(Micros3700Transaction microsTransaction)
        {
            var transaction = new Transaction
            {
                Checksum = microsTransaction.StartingMessage.Checksum,
                Utc = microsTransaction.StartingMessage.Utc,
                UtcTime = microsTransaction.StartingMessage.UtcTime,
                LocalTime = microsTransaction.StartDate,
                Location = _baseParser.Location,
                NumberRaw = microsTransaction.Id.ToString()
            };
            _propertySetter.SetRawData(transaction, microsTransaction);

            long[] messageIds = microsTransaction.GetMessagesIDs();
            var xmlData = XElement.Parse(transaction.RawData);
            // Passes every message id of the transaction, so all messages that fed its events are
            // tied to this one published transaction.
            _parserEventModule.OnSendTransaction(_baseParser.ParserType, transaction, xmlData, messageIds);

            _logger.Trace($"Transaction has been recognized and parsed. TransID: {microsTransaction.Id}.", _baseParser.ParserType, _baseParser.ProcessID);
        }
    }
}
