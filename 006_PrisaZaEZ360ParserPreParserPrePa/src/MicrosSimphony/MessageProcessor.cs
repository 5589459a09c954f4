/*
 * Routes decoded Simphony events: each message becomes an event, may feed a text overlay, and is
 * then either sent at once as a cash operation, time clock or no-sale, or added to an open
 * transaction keyed by guid. Registers and open transactions persist across batches; a transaction
 * is sent when it closes or cancels, or early when its register starts another.
 * MicrosSimphonyPreParser calls OrderMessages, ProcessMessages and UpdateMessages in that order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PrisaZa.BriteFen.Objects.Configurations;
using PrisaZa.BriteFen.Objects.Messages;
using PrisaZa.EZ360Parser.PreParser.PreParsers.MicrosSimphony.Creators;
using PrisaZa.BriteFen.Objects.Logging;
using PrisaZa.BriteFen.Objects.Logging.Abstraction;
using PrisaZa.EZ360Parser.PreParser.PreParsers.MicrosSimphony.Entities;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.MicrosSimphony
{
    internal class MessageProcessor : IMessageProcessor
    {
        /// <summary>
        /// Used twice: as the offset of the starting reference date and as the retention window at
        /// the end of ProcessMessages.
        /// </summary>
        private const int DisposeTransactionsAfterHours = 24;
        private readonly ILogging _logger;

        private readonly IMessageSender _messageSender;
        private readonly IEventCreator _eventCreator;
        private readonly PreParserConfiguration _configuration;
        private readonly IOverlayCreator _overlayCreator;

        /// <summary>
        /// Registers are only ever added here, so each keeps its CurrentTransaction across batches.
        /// </summary>
        private readonly List<SimphonyRegister> _registers;
        /// <summary>
        /// Open transactions, kept between batches until sent, replaced or aged out.
        /// </summary>
        private readonly List<ProtoTransaction> _transactions;

        public MessageProcessor(IMessageSender messageSender, PreParserConfiguration configuration)
        {
            _logger = MainLogger.GetLogger;
            _messageSender = messageSender;
            _configuration = configuration;

            _eventCreator = new EventCreator();
            _overlayCreator = new OverlayCreator();

            _registers = new List<SimphonyRegister>();
            _transactions = new List<ProtoTransaction>();
        }

        public void ProcessMessages(IList<Message> messages)
        {
            // Transactions marked NEW in the previous batch become STORED before the new batch is
            // processed.
            foreach (var transaction in _transactions.Where(transaction => transaction.Status == TransactionStatus.NEW))
            {
                transaction.Status = TransactionStatus.STORED;
            }

            // Starts at DateTime.MinValue plus 24 hours, so the cutoff below is MinValue and
            // nothing is removed when no valid event arrives; afterwards it tracks the latest
            // event date.
            var currentDate = new DateTime() + TimeSpan.FromHours(DisposeTransactionsAfterHours);
            foreach (var message in messages)
            {
                var simEvent = _eventCreator.GetEvent(message);
                if (simEvent == null)
                {
                    // This error status survives, since UpdateMessages only changes messages still
                    // PROCESSING.
                    message.Status = MessageStatus.PREPARSER_ERROR_INVAILD_INPUT_DATA;
                    continue;
                }

                ProcessTextOverlay(simEvent);

                if (simEvent.Date > currentDate) currentDate = simEvent.Date;

                // Events without a transaction guid belong to the register itself rather than to a
                // sale.
                if (string.IsNullOrEmpty(simEvent.TransactionGuid))
                {
                    ProcessRegisterEvent(simEvent, message);
                }
                else
                {
                    ProcessSaleEvent(simEvent, message);
                }
            }

            // Example: if the newest event is at 18:00, transactions that started before 18:00 on
            // the previous day are removed here without being sent.
            _transactions.RemoveAll(t => t.StartDate < currentDate - TimeSpan.FromHours(DisposeTransactionsAfterHours));
        }

        /// <summary>
        /// Error statuses set during processing stay as they are.
        /// </summary>
        public void UpdateMessages(IList<Message> messages)
        {
            messages.Where(m => m.Status == MessageStatus.PROCESSING).ForEach(m =>
            {
                m.Status = MessageStatus.PARSED;
            });
        }

        /// <summary>
        /// Sorting by ID gives the arrival order that transaction building relies on, so an opening
        /// event is handled before the one that closes it.
        /// </summary>
        public IList<Message> OrderMessages(IEnumerable<Message> messages)
        {
            return messages.OrderBy(m => m.ID).ToList();
        }

        private void ProcessTextOverlay(SimphonyEvent simEvent)
        {
            // Overlay work runs only when live or historical overlay is enabled; any exception is
            // logged and swallowed so the event is still routed.
            if (!(_configuration.EnableLocalLiveTextOverlay || _configuration.EnableLocalHistoricalTextOverlay)) return;
            try
            {
                var overlayMessage = _overlayCreator.CreateOverlay(simEvent);
                if (overlayMessage != null)
                    _messageSender.PushMessageToTextOverlay(overlayMessage);
            }
            catch (Exception e)
            {
                _logger.Error($"Error creating text overlay for message ({simEvent?.Message.ID}): {e.Message}");
            }
        }

        /// <summary>
        /// Finds or creates the register and the guid-keyed transaction, appends the event,
        /// reconciles which transaction the register holds, and sends the transaction once a cancel
        /// or close event arrives.
        /// </summary>
        private void ProcessSaleEvent(SimphonyEvent simphonyEvent, Message message)
        {
            // Rejected before any register or transaction is touched, so reprints never join an
            // open transaction.
            if (simphonyEvent.Type.Equals("ReprintClosedCheck"))
            {
                message.Status = MessageStatus.PREPARSER_ERROR_NOT_SUPPORTED_MESSAGE_TYPE;
                return;
            }

            var register =
                _registers.FirstOrDefault(
                    r => r.Id == simphonyEvent.RegisterId);
            if (register == null)
            {
                var registerCreator = new RegisterCreator();
                register = registerCreator.GetRegister(simphonyEvent);
                // Without a register the event is dropped after logging; no message status is set
                // here.
                if (register == null)
                {
                    _logger.Error($"Cannot create register. MessageID: {message.ID}.");
                    return;
                }
                _registers.Add(register);
            }

            // Matching by guid lets a transaction gather events across batches while it stays in
            // _transactions.
            var transaction = _transactions.FirstOrDefault(t => t.Guid == simphonyEvent.TransactionGuid);
            if (transaction == null)
            {
                var transactionCreator = new TransactionCreator();
                transaction = transactionCreator.GetTransaction(simphonyEvent, register);
                _transactions.Add(transaction);
            }
            transaction.Events.Add(simphonyEvent);

            CheckRegisterRelation(simphonyEvent, transaction, register);

            // Closing removes the transaction and frees the register, so the next event on that
            // register starts a new one.
            switch (simphonyEvent.Type)
            {
                case "TransactionCancel":
                case "CloseCheck":
                    _messageSender.SendTransaction(transaction);
                    _transactions.Remove(transaction);
                    register.CurrentTransaction = null;
                    break;
            }
        }

        /// <summary>
        /// Keeps each register pointing at one open transaction. If the register holds a
        /// transaction with a different Id, that one is sent as incomplete and replaced. Then a
        /// transaction tied to another register moves here: one opened on register 3 whose event
        /// now comes from register 5 clears register 3's pointer if it points to this transaction,
        /// and takes register 5.
        /// </summary>
        private void CheckRegisterRelation(SimphonyEvent simEvent, ProtoTransaction transaction, SimphonyRegister register)
        {
            // Compares by numeric Id, not by guid.
            if (register.CurrentTransaction != null && register.CurrentTransaction.Id != simEvent.TransactionId)
            {
                _logger.Warning("Transaction has no close tag. Sending incomplete transaction.");
                _messageSender.SendTransaction(register.CurrentTransaction);
                _transactions.Remove(register.CurrentTransaction);
                register.CurrentTransaction = transaction;
            }
            else if (register.CurrentTransaction == null)
            {
                register.CurrentTransaction = transaction;
            }

            if (transaction.Register == register) return;

            _logger.Warning($"Transaction register was switched from {transaction.RegisterNumber} to {register.Id}.");
            if (transaction.Register.CurrentTransaction == transaction)
            {
                transaction.Register.CurrentTransaction = null;
            }
            transaction.Register = register;
            transaction.RegisterNumber = register.Id;
        }

        /// <summary>
        /// Each supported type is wrapped in a single-event ProtoTransaction with no register and
        /// sent at once; it is never stored in _transactions.
        /// </summary>
        private void ProcessRegisterEvent(SimphonyEvent simphonyEvent, Message message)
        {
            switch (simphonyEvent.Type)
            {   
                case "CashPull":
                case "PaidInTill":
                case "PaidOutTill":
                case "OpenCashDrawer":
                case "CloseCashDrawer":
                    var cashOperation = new TransactionCreator().GetTransaction(simphonyEvent, null);
                    cashOperation.Events.Add(simphonyEvent);
                    _messageSender.SendCashOperation(cashOperation);
                    break;
                case "ClockIn":
                case "ClockOut":
                    var timeClock = new TransactionCreator().GetTransaction(simphonyEvent, null);
                    timeClock.Events.Add(simphonyEvent);
                    _messageSender.SendTimeClock(timeClock);
                    break;
                case "NoSale":
                    var transaction = new TransactionCreator().GetTransaction(simphonyEvent, null);
                    transaction.Events.Add(simphonyEvent);
                    _messageSender.SendTransaction(transaction);
                    break;
                default:
                    message.Status = MessageStatus.PREPARSER_ERROR_NOT_SUPPORTED_MESSAGE_TYPE;
                    break;
            }
        }
    }
}
