/*
 * Turns an ordered batch of messages into events, attaches each event to a stored or new
 * transaction, and forwards that transaction for sending. Lines from all messages are first
 * gathered in one collector, cut into events, and the collector is cleared before dispatch.
 * Transactions persist in the repository across batches, so later events can extend a transaction
 * begun earlier. Message statuses are changed here only for failures, duplicates and unsupported
 * data; the final PROCESSING to PARSED step must run after processing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PrisaZa.EZ360Parser.PreParser.PreParsers.Micros3700.Creators;
using PrisaZa.EZ360Parser.PreParser.PreParsers.Micros3700.Entities;
using PrisaZa.EZ360Parser.PreParser.PreParsers.Micros3700.Extensions;
using PrisaZa.EZ360Parser.PreParser.PreParsers.Micros3700.Repositories;
using PrisaZa.BriteFen.Objects.Logging;
using PrisaZa.BriteFen.Objects.Logging.Abstraction;
using PrisaZa.BriteFen.Objects.Messages;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Micros3700
{
    internal class MessageProcessor : IMessageProcessor
    {
        /// <summary>
        /// Age in hours, counted back from an incoming event's date, beyond which a matching or
        /// closed transaction may be purged.
        /// </summary>
        private const int DisposeTransactionAfterHours = 4;
        private readonly ILogging _logger = MainLogger.GetLogger;
        private readonly LineCollector _lineCollector = new LineCollector(); 
        private readonly MessageSender _messageSender;
        private readonly ITransactionRepository _transactionRepository;
        private readonly TransactionCreator _transactionCreator;
        private readonly ITransactionDispositor _transactionDispositor;

        public MessageProcessor(MessageSender messageSender)
        {
            _messageSender = messageSender;
            _transactionCreator = new TransactionCreator();
            _transactionRepository = new TransactionRepository();
            _transactionDispositor = new TransactionDispositor(_messageSender);
        }

        public void ProcessMessages(IList<Message> messages)
        {
            foreach (Message message in messages)
            {
                IEnumerable<Line> lines = message.GetLines();
                _lineCollector.AddLines(lines);
            }

            // All lines of the batch are cut into events in one pass, and Cleanup runs before
            // dispatch, so the collector starts empty for the next batch.
            List<Micros3700Event> events = _lineCollector.ProcessLines();
            _lineCollector.Cleanup();
            events.ForEach(DispatchEvent);
        }

        /// <summary>
        /// Catches every exception per event, so one bad event marks only its own messages as
        /// invalid input and the rest of the batch still runs.
        /// </summary>
        private void DispatchEvent(Micros3700Event microsEvent)
        {
            try
            {
                ProcessEvent(microsEvent);
            }
            catch (Exception exception)
            {
                _logger.Error($"Error at processing event {microsEvent.StartMessage.ID}.", exception);
                microsEvent.Messages.ForEach(m => { m.Status = MessageStatus.PREPARSER_ERROR_INVAILD_INPUT_DATA; });
            }
        }

        private void ProcessEvent(Micros3700Event microsEvent)
        {
            // Purging only happens for events whose date counts as real, so events without one
            // never trigger removal.
            if (microsEvent.IsRealDate)
            {
                //delete old transactions
                _transactionRepository.DeleteTooOldTransactions(microsEvent.Date - TimeSpan.FromHours(DisposeTransactionAfterHours), microsEvent.TransactionId);
            }

            Micros3700Transaction transaction;

            //find or create transaction
            if (microsEvent.TransactionId != 0)
            {
                transaction = _transactionRepository.GetTransactionById(microsEvent);
                if (transaction == null)
                {
                    //start new transaction with event
                    transaction = _transactionCreator.CreateTransaction(microsEvent);
                    _transactionRepository.AddTransaction(transaction);
                }
            }
            else  //unable to identify transactionId
            {
                transaction = _transactionCreator.CreateTransaction(microsEvent);
            }

            //add message to transaction
            if (!transaction.Events.IsDuplicated(microsEvent))
            {
                transaction.Events.Add(microsEvent);
            }
            else
            {
                microsEvent.Messages.ForEach(m => { m.Status = MessageStatus.WAITING; });
            }

            //close finished transaction
            if (microsEvent.IsCloseEvent)
            {
                // Only flags the transaction; it remains findable until a later purge with an
                // older cutoff removes it.
                _transactionRepository.DeleteTransaction(transaction);
            }

            //process/dispatch transaction
            if (!microsEvent.IsMerchantCopy)
            {
                // The whole transaction, with every event collected so far, is sent again each
                // time a non-merchant-copy event arrives.
                _transactionDispositor.DirectTransaction(transaction);
            }
        }

        public void UpdateMessages(IList<Message> messages)
        {
            // Only messages still in PROCESSING become PARSED, so error and WAITING statuses set
            // during processing survive.
            messages.Where(m => m.Status == MessageStatus.PROCESSING).ForEach(m => { m.Status = MessageStatus.PARSED; });
        }

        public IList<Message> OrderMessages(IEnumerable<Message> messages)
        {
            // Ascending id order decides the order in which lines reach the collector and so how
            // events are cut.
            return messages.OrderBy(m => m.ID).ToList();
        }
    }
}
