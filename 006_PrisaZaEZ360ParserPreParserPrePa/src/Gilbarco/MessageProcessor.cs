/*
 * Drives a batch of messages through the event processor and keeps the shared repository bounded.
 * Each message body becomes a journal entry; unreadable or incomplete entries get an error status,
 * and the rest are routed by substring tests on their text to an event handler. After each handled
 * entry the repository is tidied by sending and dropping the first suspended or active transaction
 * when the repository reports too many. At batch end, UpdateMessages marks untouched messages as
 * parsed and SendRemainingTransactions sends what the repository deems too old and ages the rest.
 */
using PrisaZa.EZ360Parser.PreParser.PreParsers.Gilbarco.Repositories;
using System.Collections.Generic;
using System.Linq;
using PrisaZa.BriteFen.Objects.Logging;
using PrisaZa.BriteFen.Objects.Logging.Abstraction;
using Messages = PrisaZa.BriteFen.Objects.Messages;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Gilbarco
{
    internal class MessageProcessor : IMessageProcessor
    {
        private readonly ITransactionDispositor _transactionDispositor;
        private readonly IEventProcessor _eventProcessor;
        private readonly ITransactionRepository _transactionRepository;
        private readonly ILogging _logger = MainLogger.GetLogger;

        public MessageProcessor(ITransactionDispositor transactionDispositor, ITransactionRepository transactionRepository,
            IEventProcessor eventProcessor)
        {
            _transactionDispositor = transactionDispositor;
            _transactionRepository = transactionRepository;
            _eventProcessor = eventProcessor;
        }

        public void ProcessMessages(IList<Messages.Message> messages)
        {
            foreach (var message in messages)
            {
                var journalEntry = XmlProcessor.GetJournalEntryFromBody(message);

                // A null entry means invalid input; an entry with empty text, a zero register,
                // transaction or employee id, or a default timestamp is marked not supported.
                // Neither kind reaches the event processor or triggers tidying.
                if (journalEntry == null)
                {
                    message.Status = Messages.MessageStatus.PREPARSER_ERROR_INVAILD_INPUT_DATA;
                }
                else if (string.IsNullOrEmpty(journalEntry.JournalText) || journalEntry.RegisterID == 0 ||
                         journalEntry.TermTransID == 0 || journalEntry.EmployeeID == 0 ||
                         journalEntry.Timestamp == default
                        )
                {
                    _logger.Warning($"Message body was parsed but lacks important information. (MessageID: {message.ID})");
                    message.Status = Messages.MessageStatus.PREPARSER_ERROR_NOT_SUPPORTED_DATA;
                }
                else
                {
                    ProcessJournalEntry(journalEntry, message);
                    // Tidying runs after every handled entry, so at most one suspended and one
                    // active transaction are evicted per message.
                    TidyRepository();
                }
            }
        }

        public void SendRemainingTransactions()
        {
            // Each is sent before the removal call drops it from the set; only what remains
            // afterwards is aged.
            foreach (var transaction in _transactionRepository.GetTooOldSuspendedTransactions())
            {
                _transactionDispositor.DirectTransactionByType(transaction);
                _logger.Warning($"Suspended transaction was generated (TransactionID={transaction.Id})");
            }

            _transactionRepository.RemoveTooOldSuspendedTransactions();
            _transactionRepository.AgeSuspendedTransactions();

            // Active transactions still open at batch end are sent only if the repository deems
            // them too old; the others stay and can be closed by a later batch.
            foreach (var transaction in _transactionRepository.GetTooOldActiveTransactions())
            {
                _transactionDispositor.DirectTransactionByType(transaction);
            }

            _transactionRepository.RemoveTooOldActiveTransactions();
            _transactionRepository.AgeActiveTransactions();
        }


        public void UpdateMessages(IList<Messages.Message> messages)
        {
            // Messages given an error status keep it; only PROCESSING ones change.
            messages.Where(m => m.Status == Messages.MessageStatus.PROCESSING)
                .ForEach(m => m.Status = Messages.MessageStatus.PARSED);
        }

        public IList<Messages.Message> OrderMessages(IEnumerable<Messages.Message> messages)
        {
            // Ordering by ID fixes the event order the handlers depend on, such as a refund start
            // preceding the Begin Sale it flags.
            return messages.OrderBy(m => m.ID).ToList();
        }

        private void ProcessJournalEntry(Entities.JournalEntry journalEntry, Messages.Message message)
        {
            // The type is computed up front but used only by the transaction-started branch and
            // the existing-event branch.
            var messageType = GetMessageType(journalEntry.JournalText);

            // Matches Begin Sale
            if (journalEntry.JournalText.Contains("Begin Sale"))
            {
                _eventProcessor.ProcessBeginSale(journalEntry, message);
            }

            // Matches Refund started
            else if (journalEntry.JournalText.Contains("Refund started"))
            {
                _eventProcessor.ProcessRefundStarted(journalEntry, message);
            }

            // Matches Refund cancelled
            else if (journalEntry.JournalText.Contains("Refund cancelled"))
            {
                _eventProcessor.ProcessRefundCancelled(journalEntry, message);
            }

            // Matches Common transaction started. Handles CashOperations and Reports as well.
            else if (journalEntry.JournalText.ToLowerInvariant().Contains("transaction started"))
            {
                _eventProcessor.ProcessTransactionStarted(journalEntry, messageType, message);
            }

            // Matches 'Resume Transaction: Op # xxx, Orig Reg # xxx, Orig Tran # xxx (Transaction Resume)
            else if (journalEntry.JournalText.Contains("Resume Transaction") && journalEntry.JournalText.Contains("Orig Tran"))
            {
                _eventProcessor.ProcessTransactionResumeWithOrigNumber(journalEntry, message);
            }

            // Matches 'Resume Transaction' (Transaction Resume)
            else if (journalEntry.JournalText.Contains("Resume Transaction"))
            {
                _eventProcessor.ProcessTrnasactionResume(journalEntry, message);
            }

            // Here we ignore the uninteresting stuff :)
            else if (journalEntry.JournalText.ToUpperInvariant().Contains("TILL AUDIT") ||
                     journalEntry.JournalText.ToUpperInvariant().Contains("REGISTER LOCKED") ||
                     journalEntry.JournalText.ToUpperInvariant().Contains("REGISTER UNLOCKED") ||
                     journalEntry.JournalText.ToUpperInvariant().Contains("SIGN-ON") ||
                     journalEntry.JournalText.ToUpperInvariant().Contains("SIGN-OFF") ||
                     journalEntry.JournalText.ToUpperInvariant().Contains("CLEAN SCREEN") ||
                     journalEntry.JournalText.ToUpperInvariant().Contains("PRICE LOOK UP REQUEST") ||
                     journalEntry.JournalText.ToUpperInvariant().Contains("DISPENSER TOTALS INFO REQUESTED") ||
                     journalEntry.JournalText.ToUpperInvariant().Contains("STATUS INFORMATION REQUESTED") ||
                     journalEntry.JournalText.ToUpperInvariant().Contains("REGISTER AUTO SIGNED OFF"))
            {
                _logger.Trace($"Trash data was skipped: {journalEntry.JournalText}");
                // Skipped entries touch no transaction and leave their message marked not
                // supported.
                message.Status = Messages.MessageStatus.PREPARSER_ERROR_NOT_SUPPORTED_DATA;
            }

            else
            {
                // Everything unmatched, including pump, item and closing lines, goes to the
                // transaction the entry belongs to.
                _eventProcessor.ProcessExistingTransactionEvent(journalEntry, messageType, message);
            }
        }

        private static Messages.MessageType GetMessageType(string text)
        {
            // Cash-operation keywords win over "Tender Count", and text matching neither defaults
            // to TRANSACTION; matching is case-sensitive.
            if (text.Contains("SafeDrop") || text.Contains("PaidOut") || text.Contains("PaidIn"))
            {
                return Messages.MessageType.CASH_OPERATION;
            }

            if (text.Contains("Tender Count"))
            {
                return Messages.MessageType.REPORT;
            }

            return Messages.MessageType.TRANSACTION;
        }

        private void TidyRepository()
        {
            // The suspended check runs regardless of the active one; the early returns below only
            // end the active part.
            if (_transactionRepository.IsTooManySuspendedTransactons())
            {
                var transaction = _transactionRepository.GetFirstSuspendTransaction();

                if (transaction != null)
                {
                    _transactionDispositor.DirectTransactionByType(transaction);
                    _logger.Warning($"Suspended transaction was generated (TransactionID={transaction.Id})");
                    _transactionRepository.RemoveSuspendedTransactinon(transaction);
                }
            }


            if (!_transactionRepository.IsTooManyActiveTransactions())
            {
                return;
            }

            var activeTransaction = _transactionRepository.GetFirstActiveTransaction();

            if (activeTransaction == null)
            {
                return;
            }

            // The evicted active transaction is sent as it stands, with no merge, then removed.
            _transactionDispositor.DirectTransactionByType(activeTransaction);
            _transactionRepository.RemoveActiveTransaction(activeTransaction);
        }
    }
}
