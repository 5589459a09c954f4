/*
 * Turns an ordered batch of messages into events and groups them into per-register transactions
 * that are kept across batches. Each event passes the duplicate guard and the usable-type check,
 * is attached to a register and to a transaction found or created in the repositories, and then
 * goes to the dispositor, which sends and removes finished transactions. Problems are reported
 * only through the message status. The caller runs OrderMessages, ProcessMessages and
 * UpdateMessages in that order on the same list.
 */
namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Xpient
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using PrisaZa.EZ360Parser.PreParser.PreParsers.Xpient.Creators;
    using PrisaZa.EZ360Parser.PreParser.PreParsers.Xpient.Entities;
    using PrisaZa.EZ360Parser.PreParser.PreParsers.Xpient.Repositories;
    using PrisaZa.BriteFen.Objects.Logging;
    using PrisaZa.BriteFen.Objects.Logging.Abstraction;
    using PrisaZa.BriteFen.Objects.Messages;

    internal class MessageProcessor : IMessageProcessor
    {
        /// <summary>
        /// Age limit for open transactions, measured from the incoming event's local Date rather
        /// than from the clock.
        /// </summary>
        private const int DisposeTransactionAfterHours = 24;

        private readonly ILogging _logger;

        private readonly IMessageSender _messageSender;

        private readonly IRegisterRepository _registerRepository;

        private readonly ITransactionRepository _transactionRepository;

        private readonly IEventCreator _eventCreator;

        private readonly IRegisterCreator _registerCreator;

        private readonly ITransactionCreator _transactionCreator;

        private readonly ITransactionDispositor _transactionDispositor;

        private readonly DuplicateGuard _duplicateGuard;

        public MessageProcessor(IMessageSender messageSender)
        {
            _logger = MainLogger.GetLogger;

            _messageSender = messageSender;

            _registerRepository = new RegisterRepository();
            _transactionRepository = new TransactionRepository();

            _eventCreator = new EventCreator();
            _registerCreator = new RegisterCreator();
            _transactionCreator = new TransactionCreator();

            _transactionRepository = new TransactionRepository();
            _transactionDispositor = new TransactionDispositor(_messageSender, _transactionRepository);

            // Extended history means each checksum is compared with the last 20 accepted ones, and
            // this memory spans batches.
            _duplicateGuard = new DuplicateGuard(extendedEventHistory: true);
        }

        public void ProcessMessages(IList<Message> messages)
        {
            foreach (var message in messages)
            {
                var xpientEvent = _eventCreator.CreateEvent(message);
                // Unknown messages are marked and skipped before any cleanup or duplicate check.
                if (xpientEvent == null)
                {
                    message.Status = MessageStatus.PREPARSER_ERROR_UNKNOWN_MESSAGE_TYPE;
                    continue;
                }

                if (xpientEvent.Body != null)
                {
                    // The format uses the current culture's separators and AM/PM designator, and
                    // writes the month and hour without a leading zero.
                    xpientEvent.Body.SetAttributeValue("utcTime", message.UtcTime.ToString("M/dd/yyyy h:mm:ss tt"));
                }

                // Runs for every recognised event, duplicates included. Any transaction that
                // started more than 24 hours before this event's Date is dropped without being
                // sent; for example, an event at 10:00 drops transactions started before 10:00 of
                // the previous day.
                _transactionRepository.DeleteTooOldTransactions(xpientEvent.Date - TimeSpan.FromHours(DisposeTransactionAfterHours));

                ProcessEvent(xpientEvent, message);
            }
        }

        /// <summary>
        /// Each early exit and the catch set a distinct status; on success the status is left as it
        /// was.
        /// </summary>
        private void ProcessEvent(XpientEvent xpientEvent, Message message)
        {
            try
            {
                // The checksum is recorded here even when the event is then rejected as unusable.
                if (_duplicateGuard.CheckIfDuplicate(xpientEvent.Checksum))
                {
                    message.Status = MessageStatus.PREPARSER_ERROR_DUPLICATE_DATA;
                    return;
                }

                if (!_transactionDispositor.CheckIfUsable(xpientEvent))
                {
                    message.Status = MessageStatus.PREPARSER_ERROR_NOT_SUPPORTED_DATA;
                    return;
                }

                var register = _registerRepository.GetRegisterById(xpientEvent.RegisterId);
                if (register == null)
                {
                    register = _registerCreator.CreateRegister(xpientEvent, message);
                    _registerRepository.AddRegister(register);
                }

                XpientTransaction transaction;
                // A zero TransactionId gets a fresh transaction that is not stored in the
                // repository, so no later event can find it.
                if (xpientEvent.TransactionId == 0)
                {
                    transaction = _transactionCreator.CreateTransaction(xpientEvent, register, message);
                }
                else
                {
                    transaction = _transactionRepository.GetTransactionById(xpientEvent.TransactionId);
                    if (transaction == null)
                    {
                        transaction = _transactionCreator.CreateTransaction(xpientEvent, register, message);
                        _transactionRepository.AddTransaction(transaction);
                    }

                    // Only stored transactions go through the register check.
                    CheckRegisterRelation(xpientEvent, transaction, register);
                }

                // This also clears the register's training flag when the business day changes.
                register.SetCurrentTransaction(transaction);
                transaction.Events.Add(xpientEvent);
                // If the event finishes the transaction, the transaction has been sent and removed
                // from its register and the repository by the time this call returns.
                _transactionDispositor.DirectTransaction(xpientEvent, transaction);
            }
            catch (Exception ex)
            {
                // Exceptions from lookup, creation, register switching or sending all end here, so
                // the loop carries on with the next message.
                _logger.Error($"Error at processing event {message.ID}.", ex);
                message.Status = MessageStatus.PREPARSER_ERROR_INVAILD_INPUT_DATA;
            }
        }

        /// <summary>
        /// Keeps one open transaction per register. A different open transaction on the same
        /// register is flushed as incomplete, and a transaction seen on a new register is moved
        /// there.
        /// </summary>
        private void CheckRegisterRelation(
            XpientEvent xpientEvent,
            XpientTransaction transaction,
            XpientRegister register)
        {
            // Example: register 3 holds transaction 10 and an event of transaction 11 arrives, so
            // 10 is sent as it is and deleted before 11 becomes current.
            if (register.CurrentTransaction != null && register.CurrentTransaction.Id != xpientEvent.TransactionId)
            {
                _logger.Warning("Transaction has no close tag. Sending incomplete transaction.");
                _messageSender.SendTransaction(register.CurrentTransaction);
                _transactionRepository.DeleteTransaction(register.CurrentTransaction);
                register.SetCurrentTransaction(transaction);
            }
            else if (register.CurrentTransaction == null)
            {
                register.SetCurrentTransaction(transaction);
            }

            // Registers are compared by reference; the old register loses the transaction only if
            // it is still its current one.
            if (transaction.Register != register)
            {
                _logger.Warning($"Transaction register was switched from {transaction.RegisterNumber} to {register.Id}.");
                if (transaction.Register.CurrentTransaction == transaction)
                {
                    transaction.Register.ResetCurrentTransaction();
                }

                transaction.Register = register;
                transaction.RegisterNumber = register.Id;
            }
        }

        public void UpdateMessages(IList<Message> messages)
        {
            // Only messages still in PROCESSING change, so statuses set during processing are
            // kept.
            messages.Where(m => m.Status == MessageStatus.PROCESSING)
                .ForEach(m => m.Status = MessageStatus.PARSED);
        }

        public IList<Message> OrderMessages(IEnumerable<Message> messages)
        {
            // The list is materialized so that ProcessMessages and UpdateMessages see the same
            // instances in ascending ID order.
            return messages.OrderBy(m => m.ID).ToList();
        }
    }
}
