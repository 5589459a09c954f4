/*
 * Converts a finished ProtoTransaction into a Transaction, CashOperation or TimeClock and raises
 * the matching send event on the ParserEventModule. Each method copies checksum and times from the
 * proto's StartMessage, location from the owning pre-parser, and the proto's Id as NumberRaw.
 * PropertySetter then fills register and raw data. The event carries the parsed raw XML and the
 * IDs of the proto's messages.
 */
using System.Xml.Linq;
using PrisaZa.BriteFen.Objects.CashOperations;
using PrisaZa.BriteFen.Objects.Logging;
using PrisaZa.BriteFen.Objects.Logging.Abstraction;
using PrisaZa.BriteFen.Objects.TimeClocks;
using PrisaZa.BriteFen.Objects.Transactions;
using PrisaZa.EZ360Parser.PreParser.Modules;
using PrisaZa.EZ360Parser.PreParser.PreParsers.POSiTouch.Entities;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.POSiTouch
{
    internal class MessageSender : IMessageSender
    {
        private readonly PositouchPreParser _baseParser;
        private readonly PropertySetter _propertySetter;
        private readonly ParserEventModule _parserEventModule;

        private static ILogging _logger;

        public MessageSender(PositouchPreParser baseParser)
        {
            _parserEventModule = ParserEventModule.GetInstance();

            _baseParser = baseParser;
            _propertySetter = new PropertySetter(baseParser);
            _logger = MainLogger.GetLogger;
        }

        public void ParseTransaction(ProtoTransaction protoTransaction)
        {
            // Checksum and times come from StartMessage only, so a multi-entry proto carries those
            // values from that single message.
            var transaction = new Transaction
            {
                Checksum = protoTransaction.StartMessage.Checksum,
                Utc = protoTransaction.StartMessage.Utc,
                UtcTime = protoTransaction.StartMessage.UtcTime,
                LocalTime = protoTransaction.StartMessage.LocalTime,
                Location = _baseParser.Location,
                NumberRaw = protoTransaction.Id.ToString()
            };

            _propertySetter.SetRegister(transaction, protoTransaction);
            _propertySetter.SetRawData(transaction, protoTransaction);
            var messagesIDs = protoTransaction.GetMessagesIDs();

            // XElement.Parse throws on null or malformed RawData, in which case the send event
            // below is not raised.
            var xml = XElement.Parse(transaction.RawData);
            _parserEventModule.OnSendTransaction(_baseParser.ParserType, transaction, xml, messagesIDs);
        }

        public void ParseCashOperation(ProtoTransaction protoTransaction)
        {
            var cashOperation = new CashOperation
            {
                Checksum = protoTransaction.StartMessage.Checksum,
                Utc = protoTransaction.StartMessage.Utc,
                UtcTime = protoTransaction.StartMessage.UtcTime,
                LocalTime = protoTransaction.StartMessage.LocalTime,
                Location = _baseParser.Location,
                NumberRaw = protoTransaction.Id.ToString()
            };

            _propertySetter.SetRegister(cashOperation, protoTransaction);
            _propertySetter.SetRawData(cashOperation, protoTransaction);
            var messagesIDs = protoTransaction.GetMessagesIDs();
            // Same steps as ParseTransaction, but producing a CashOperation and raising the
            // cash-operation event.
            var xml = XElement.Parse(cashOperation.RawData);
            _parserEventModule.OnSendCashOperation(_baseParser.ParserType, cashOperation, xml, messagesIDs);
        }

        public void ParseTimeClock(ProtoTransaction protoTransaction)
        {
            var timeClock = new TimeClock
            {
                Checksum = protoTransaction.StartMessage.Checksum,
                Utc = protoTransaction.StartMessage.Utc,
                UtcTime = protoTransaction.StartMessage.UtcTime,
                LocalTime = protoTransaction.StartMessage.LocalTime,
                Location = _baseParser.Location,
                NumberRaw = protoTransaction.Id.ToString()
            };

            _propertySetter.SetRegister(timeClock, protoTransaction);
            _propertySetter.SetRawData(timeClock, protoTransaction);
            var messagesIDs = protoTransaction.GetMessagesIDs();
            // Same steps again, producing a TimeClock and raising the time-clock event.
            var xml = XElement.Parse(timeClock.RawData);
            _parserEventModule.OnSendTimeClock(_baseParser.ParserType, timeClock, xml, messagesIDs);
        }
    }
}
