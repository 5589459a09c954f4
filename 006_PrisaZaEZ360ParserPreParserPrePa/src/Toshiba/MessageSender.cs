/*
 * Builds cash operation, time clock and transaction objects from a Toshiba ticket and raises them
 * through the parser event module. Each Send method follows the same steps. It copies the
 * message's UTC and local times and the parser's Location into a new object and uses the ticket's
 * EventNumber as NumberRaw. It then lets the property setter fill RawData, parses that RawData
 * back into an XElement, raises the matching event with the source message ID and writes a trace
 * log. The base parser is held by reference, so Location, ParserType and ProcessID are read at
 * send time.
 */
using PrisaZa.EZ360Parser.PreParser.Modules;
using PrisaZa.EZ360Parser.PreParser.PreParsers.Toshiba.Entities;
using PrisaZa.BriteFen.Objects.CashOperations;
using PrisaZa.BriteFen.Objects.Logging;
using PrisaZa.BriteFen.Objects.Logging.Abstraction;
using PrisaZa.BriteFen.Objects.TimeClocks;
using PrisaZa.BriteFen.Objects.Transactions;
using System.Xml.Linq;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Toshiba
{
    class MessageSender : IMessageSender
    {
        private readonly ToshibaPreParser _baseParser;
        private readonly IPropertySetter _propertySetter;
        private static ILogging _logger;
        private readonly ParserEventModule _parserEventModule;

        public MessageSender(ToshibaPreParser baseParser)
        {
            // A single module instance, obtained once here, is used by all three Send methods to
            // raise their events.
            _parserEventModule = ParserEventModule.GetInstance();
            _baseParser = baseParser;
            _propertySetter = new PropertySetter(baseParser);
            _logger = MainLogger.GetLogger;
        }

        public void SendCashOperation(ToshibaTicket ticket)
        {
            var cashOperation = new CashOperation
            {
                Utc = ticket.Message.Utc,
                UtcTime = ticket.Message.UtcTime,
                LocalTime = ticket.Message.LocalTime,
                Location = _baseParser.Location,
                NumberRaw = ticket.EventNumber,
            };

            // This must run before the parse below, which reads the RawData set by this call. The
            // resulting Stream/Content wrapper is what the event receives as XML.
            _propertySetter.SetRawData(cashOperation, ticket);

            var cashOperationElement = XElement.Parse(cashOperation.RawData);

            // The object, its parsed raw XML and the source message ID are passed together in one
            // event call.
            _parserEventModule.OnSendCashOperation(_baseParser.ParserType, cashOperation, cashOperationElement,
                ticket.Message.ID);

            _logger.Trace(
                $"Cash operation has been recognized and parsed. TransID: {ticket.EventNumber}.",
                _baseParser.ParserType, _baseParser.ProcessID);
        }

        public void SendTimeClock(ToshibaTicket ticket)
        {
            var timeClock = new TimeClock
            {
                Utc = ticket.Message.Utc,
                UtcTime = ticket.Message.UtcTime,
                LocalTime = ticket.Message.LocalTime,
                Location = _baseParser.Location,
                NumberRaw = ticket.EventNumber,
            };

            _propertySetter.SetRawData(timeClock, ticket);

            // Same order as in SendCashOperation: RawData is filled first, then parsed back into
            // an element.
            var timeClockElement = XElement.Parse(timeClock.RawData);

            _parserEventModule.OnSendTimeClock(_baseParser.ParserType, timeClock, timeClockElement,
                ticket.Message.ID);

            _logger.Trace(
                $"Time clock has been recognized and parsed. TransID: {ticket.EventNumber}.",
                _baseParser.ParserType, _baseParser.ProcessID);
        }

        public void SendTransaction(ToshibaTicket ticket)
        {
            var transaction = new Transaction
            {
                Utc = ticket.Message.Utc,
                UtcTime = ticket.Message.UtcTime,
                LocalTime = ticket.Message.LocalTime,
                Location = _baseParser.Location,
                NumberRaw = ticket.EventNumber,
            };

            _propertySetter.SetRawData(transaction, ticket);

            // Same order again: the parse depends on RawData having just been set by the property
            // setter.
            var transactionElement = XElement.Parse(transaction.RawData);

            _parserEventModule.OnSendTransaction(_baseParser.ParserType, transaction, transactionElement,
                ticket.Message.ID);

            _logger.Trace(
                $"Transaction has been recognized and parsed. TransID: {ticket.EventNumber}.",
                _baseParser.ParserType, _baseParser.ProcessID);
        }
        
    }
}
