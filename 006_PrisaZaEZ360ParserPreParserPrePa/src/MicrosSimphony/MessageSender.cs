/*
 * Turns finished ProtoTransactions into cash operation, time clock or transaction objects, raises
 * the matching ParserEventModule event, and forwards overlay text in append or default mode. The
 * three send methods share one sequence: copy checksum and UTC fields from the starting message,
 * build raw XML through PropertySetter, parse it back, raise the event with the message IDs, then
 * mark the proto transaction SENT. Overlay mode depends on the register and transaction of the
 * previous overlay, held in two fields.
 */
using System.Xml.Linq;
using PrisaZa.BriteFen.Objects;
using PrisaZa.BriteFen.Objects.CashOperations;
using PrisaZa.BriteFen.Objects.Communication;
using PrisaZa.BriteFen.Objects.Logging.Abstraction;
using PrisaZa.BriteFen.Objects.Logging;
using PrisaZa.BriteFen.Objects.TimeClocks;
using PrisaZa.BriteFen.Objects.Transactions;
using PrisaZa.EZ360Parser.PreParser.Modules;
using PrisaZa.EZ360Parser.PreParser.PreParsers.MicrosSimphony.Entities;
using TransactionStatus = PrisaZa.EZ360Parser.PreParser.PreParsers.MicrosSimphony.Entities.TransactionStatus;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.MicrosSimphony
{
    internal class MessageSender : IMessageSender
    {
        private readonly MicrosSimphonyPreParser _baseParser;
        private readonly PropertySetter _propertySetter;
        /// <summary>
        /// Static, so all instances share it and each constructor reassigns it.
        /// </summary>
        private static ILogging _logger;

        private readonly ParserEventModule _parserEventModule;
        /// <summary>
        /// Register and transaction of the previous overlay, used to decide whether the next one
        /// continues it.
        /// </summary>
        private string _overlayLastRegisterId;
        private string _overlayLastTransactionId;

        public MessageSender(MicrosSimphonyPreParser baseParser)
        {
            _parserEventModule = ParserEventModule.GetInstance();
            _baseParser = baseParser;
            _propertySetter = new PropertySetter(baseParser);
            _logger = MainLogger.GetLogger;
        }

        public void SendCashOperation(ProtoTransaction protoTransaction)
        {
            // Checksum and UTC come from the message that opened the transaction; LocalTime is its
            // start date and the proto Id becomes NumberRaw.
            var cashOperation = new CashOperation()
            {
                Checksum = protoTransaction.StartingMessage.Checksum,
                Utc = protoTransaction.StartingMessage.Utc,
                UtcTime = protoTransaction.StartingMessage.UtcTime,
                LocalTime = protoTransaction.StartDate,
                Location = _baseParser.Location,
                NumberRaw = protoTransaction.Id.ToString()
            };

            _propertySetter.SetRawData(cashOperation, protoTransaction);
            var messageIds = protoTransaction.GetMessagesIDs();
            // SetRawData stores a string, so it is parsed back to an XElement for the event.
            var xe = XElement.Parse(cashOperation.RawData);
            _parserEventModule.OnSendCashOperation(_baseParser.ParserType, cashOperation, xe, messageIds);

            // Set only after the event is raised, so an exception before this leaves the status
            // unchanged.
            protoTransaction.Status = TransactionStatus.SENT;
            _logger.Trace($"Cash operation has been recognized and parsed. TransID: {protoTransaction.Id}.", _baseParser.ParserType, _baseParser.ProcessID);
        }

        public void SendTimeClock(ProtoTransaction protoTransaction)
        {
            var timeClock = new TimeClock()
            {
                Checksum = protoTransaction.StartingMessage.Checksum,
                Utc = protoTransaction.StartingMessage.Utc,
                UtcTime = protoTransaction.StartingMessage.UtcTime,
                LocalTime = protoTransaction.StartDate,
                Location = _baseParser.Location,
                NumberRaw = protoTransaction.Id.ToString()
            };

            _propertySetter.SetRawData(timeClock, protoTransaction);
            var messageIds = protoTransaction.GetMessagesIDs();
            var xe = XElement.Parse(timeClock.RawData);
            _parserEventModule.OnSendTimeClock(_baseParser.ParserType, timeClock, xe, messageIds);

            protoTransaction.Status = TransactionStatus.SENT;
            _logger.Trace($"Time clock has been recognized and parsed. TransID: {protoTransaction.Id}.", _baseParser.ParserType, _baseParser.ProcessID);
        }

        public void SendTransaction(ProtoTransaction protoTransaction)
        {
            var transaction = new Transaction()
            {
                Checksum = protoTransaction.StartingMessage.Checksum,
                Utc = protoTransaction.StartingMessage.Utc,
                UtcTime = protoTransaction.StartingMessage.UtcTime,
                LocalTime = protoTransaction.StartDate,
                Location = _baseParser.Location,
                NumberRaw = protoTransaction.Id.ToString()
            };

            _propertySetter.SetRawData(transaction, protoTransaction);
            var messageIds = protoTransaction.GetMessagesIDs();
            var xe = XElement.Parse(transaction.RawData);
            _parserEventModule.OnSendTransaction(_baseParser.ParserType, transaction, xe, messageIds);

            protoTransaction.Status = TransactionStatus.SENT;
            _logger.Trace($"Transaction has been recognized and parsed. TransID: {protoTransaction.Id}.", _baseParser.ParserType, _baseParser.ProcessID);
        }

        public void PushMessageToTextOverlay(SimphonyOverlay message)
        {
            // Appends when DoNotBreak is set, or when register and transaction match the previous
            // overlay and the transaction id is not "0". Example: two entries from register "2"
            // for transaction "15" give Default then Append; two entries for transaction "0" both
            // use Default.
            var overlayMode = message.DoNotBreak || (_overlayLastRegisterId == message.RegisterId
                && _overlayLastTransactionId == message.TransactionId && !message.TransactionId.Equals("0")) ?
                    TextOverlayMode.Append
                    : TextOverlayMode.Default;

            _parserEventModule.OnPushDataToTextOverlay(message.Body, message.RegisterId,
                message.LocalDateTime, overlayMode, false);

            _overlayLastRegisterId = message.RegisterId;
            // DoNotBreak entries update the register but keep the previous transaction id, so the
            // next regular entry of that transaction still appends.
            if (!message.DoNotBreak)
            {
                _overlayLastTransactionId = message.TransactionId;
            }
        }
    }
}
