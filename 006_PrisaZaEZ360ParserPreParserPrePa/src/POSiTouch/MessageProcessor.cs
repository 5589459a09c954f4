/*
 * Validates a batch of journal messages and routes them, then sets statuses and flushes stale
 * transactions. ProcessMessages parses each body as XML. A body that is not one XML element is
 * split into one message per journal entry. Each entry is checked and routed by its function name
 * to the event processor. An invalid body or entry gets an error status and is skipped without
 * stopping the batch. UpdateMessages then marks messages still in processing as parsed.
 * SendRemainingTransactions dispatches transactions the shared repository reports as too old and
 * ages the rest.
 */
using System.Collections.Generic;
using System.Linq;
using PrisaZa.BriteFen.Objects.Logging;
using PrisaZa.BriteFen.Objects.Logging.Abstraction;
using PrisaZa.BriteFen.Objects.Messages;
using PrisaZa.EZ360Parser.PreParser.PreParsers.POSiTouch.Entities;
using PrisaZa.EZ360Parser.PreParser.PreParsers.POSiTouch.Repositories;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.POSiTouch
{
    internal class MessageProcessor : IMessageProcessor
    {
        private readonly ILogging _logger = MainLogger.GetLogger;
        private readonly ITransactionDispositor _transactionDispositor;
        private readonly IEventProcessor _eventProcessor;
        private readonly ITransactionRepository _transactionRepository;

        public MessageProcessor(ITransactionDispositor transactionDispositor,
            ITransactionRepository transactionRepository, IEventProcessor eventProcessor)
        {
            _transactionDispositor = transactionDispositor;
            _transactionRepository = transactionRepository;
            _eventProcessor = eventProcessor;
        }

        public void ProcessMessages(IList<Message> messages)

        {
            foreach (var message in messages)
            {
                var isMultiple = false;
                // The parsed element is discarded; only success matters. A body with several
                // sibling Journal elements, or anything else XElement.Parse rejects, throws here
                // and is treated as a combined message.
                try
                {
                    var XmlData = System.Xml.Linq.XElement.Parse(message.Body);
                }
                catch
                {
                    isMultiple = true;
                }
                if (isMultiple)
                {
                    var splittedMessages = new List<Message>();
                    var replacedString = message.Body;
                    // Every space is removed, including spaces inside values, before the Journal
                    // and JournalEntry tags are stripped. Example:
                    // "<Journal><JournalEntry>A</JournalEntry></Journal><Journal><JournalEntry>B</JournalEntry></Journal>"
                    // becomes "<JournalEntry>A<JournalEntry>B", which splits into "A" and "B",
                    // with empty pieces dropped.
                    replacedString = replacedString.Replace(" ", "");

                    replacedString = replacedString.Replace("</Journal>", "");
                    replacedString = replacedString.Replace("</JournalEntry>", "");
                    replacedString = replacedString.Replace("<Journal>", "");
                    var splitMessages = replacedString.Split(new string[] { "<JournalEntry>" }, System.StringSplitOptions.RemoveEmptyEntries);
                    for(int i = 0; i< splitMessages.Length;i++)
                    {
                        // Each piece is rewrapped as a single Journal holding one JournalEntry, so
                        // it parses on its own.
                        splitMessages[i] = "<Journal>" + "<JournalEntry>" + splitMessages[i] + "</JournalEntry>" + "</Journal>";
                        // Every split part keeps the parent ID and metadata, so the parts cannot
                        // be told apart by ID and their status changes affect the copies; failures
                        // are copied back to the original message below.
                        splittedMessages.Add(new Message()
                        {
                            ID = message.ID,
                            MessageType = message.MessageType,
                            ControllerID = message.ControllerID,
                            LocationID = message.LocationID,
                            DeviceID = message.DeviceID,
                            Number = message.Number,
                            Body = splitMessages[i],
                            Status = message.Status,
                            DataType = message.DataType,
                            Checksum = message.Checksum,
                            Utc = message.Utc,
                            Source = message.Source,
                            UtcTime = message.UtcTime,
                            LocalTime = message.LocalTime
                        });
                    }
                    // Parts are processed in their order within the original body. A failing part
                    // is marked and skipped while the remaining parts still go through.
                    foreach (var splittedMessage in splittedMessages)
                    {
                        var journalEntry = XmlProcessor.GetJournalEntryFromBody(splittedMessage);

                        if (journalEntry == null)
                        {
                            splittedMessage.Status = MessageStatus.PREPARSER_ERROR_INVALID_XML;
                            continue;
                        }

                        // Both the entry's text form and its FunctionName must be non-empty, since
                        // all routing below matches on FunctionName.
                        if (string.IsNullOrEmpty(journalEntry.ToString()))
                        {
                            _logger.Warning($"Message body was parsed but lacks important information. (MessageID: {splittedMessage.ID})");
                            splittedMessage.Status = MessageStatus.PREPARSER_ERROR_INVAILD_INPUT_DATA;
                            continue;
                        }

                        if (string.IsNullOrEmpty(journalEntry.FunctionName))
                        {
                            _logger.Warning($"Message body was parsed but lacks important information. (MessageID: {splittedMessage.ID})");
                            splittedMessage.Status = MessageStatus.PREPARSER_ERROR_INVAILD_INPUT_DATA;
                            continue;
                        }

                        ProcessJournalEntry(journalEntry, splittedMessage);
                    }

                    // Only the first failing part's status is copied. If no part failed, the
                    // original keeps its status, so UpdateMessages can still mark it parsed.
                    var failedPart = splittedMessages.FirstOrDefault(s =>
                        s.Status == MessageStatus.PREPARSER_ERROR_INVALID_XML || s.Status == MessageStatus.PREPARSER_ERROR_INVAILD_INPUT_DATA);
                    if (failedPart != null)
                        message.Status = failedPart.Status;
                }
                else
                {
                    // Mirrors the split path, but errors are recorded directly on the message.
                    var journalEntry = XmlProcessor.GetJournalEntryFromBody(message);

                    if (journalEntry == null)
                    {
                        message.Status = MessageStatus.PREPARSER_ERROR_INVALID_XML;
                        continue;
                    }

                    if (string.IsNullOrEmpty(journalEntry.ToString()))
                    {
                        _logger.Warning($"Message body was parsed but lacks important information. (MessageID: {message.ID})");
                        message.Status = MessageStatus.PREPARSER_ERROR_INVAILD_INPUT_DATA;
                        continue;
                    }

                    if (string.IsNullOrEmpty(journalEntry.FunctionName))
                    {
                        _logger.Warning($"Message body was parsed but lacks important information. (MessageID: {message.ID})");
                        message.Status = MessageStatus.PREPARSER_ERROR_INVAILD_INPUT_DATA;
                        continue;
                    }

                    ProcessJournalEntry(journalEntry, message);
                }
            }
        }

        /// <summary>
        /// Messages given an error status during ProcessMessages are left as they are.
        /// </summary>
        public void UpdateMessages(IList<Message> messages)
        {
            // set as pre-parsed only those messages that are processed and fit for parsing
            messages.Where(m => m.Status == MessageStatus.PROCESSING)
                .ForEach(m => m.Status = MessageStatus.PARSED);
        }

        public IList<Message> OrderMessages(IEnumerable<Message> messages)
        {
            // Ascending ID order means a Start Check with a lower ID opens its transaction before
            // later entries of that check look for it. An entry seen before its Start Check would
            // instead open a flagged transaction.
            return messages.OrderBy(m => m.ID).ToList();
        }

        private void ProcessJournalEntry(JournalEntry journalEntry, Message message)
        {
            // The punch and cash-out names return below, so the type reaching
            // ProcessExistingTransactionEvent is always TRANSACTION.
            var messageType = GetMessageType(journalEntry.FunctionName);

            // "Start Check" is matched with exact case, ignoring spaces, and is checked before
            // cash-out and punch events.
            if (journalEntry.FunctionName.Replace(" ", string.Empty).Contains("StartCheck"))
            {
                _eventProcessor.ProcessBeginSale(journalEntry, message);
                return;
            }

            // These tests ignore case, so "Cash Out", "cashout" and "CASH OUT" all match.
            if (journalEntry.FunctionName.Replace(" ", string.Empty).Trim().ToUpper().Contains("CASHOUT"))
            {
                _eventProcessor.PassCashOperationToSender(journalEntry, message);
                return;
            }

            if (journalEntry.FunctionName.Replace(" ", string.Empty).Trim().ToUpper().Contains("PUNCHIN"))
            {
                _eventProcessor.PassTimeClockToSender(journalEntry, message);
                return;
            }

            if (journalEntry.FunctionName.Replace(" ", string.Empty).Trim().ToUpper().Contains("PUNCHOUT"))
            {
                _eventProcessor.PassTimeClockToSender(journalEntry, message);
                return;
            }

            // Every remaining function name is treated as part of an open sale.
            _eventProcessor.ProcessExistingTransactionEvent(journalEntry, messageType, message);
        }

        /// <summary>
        /// Precedence is PUNCHIN, then PUNCHOUT, then CASHOUT, else TRANSACTION, ignoring case and
        /// spaces. For example, "Cash Out" yields CASH_OPERATION and "Void Item" yields
        /// TRANSACTION.
        /// </summary>
        private static MessageType GetMessageType(string text)
        {
            if (text.Trim().ToUpper().Replace(" ", string.Empty).Contains("PUNCHIN"))
                return MessageType.TIME_CLOCK;

            if (text.Trim().ToUpper().Replace(" ", string.Empty).Contains("PUNCHOUT"))
                return MessageType.TIME_CLOCK;

            return text.Trim().ToUpper().Replace(" ", string.Empty).Contains("CASHOUT")
                ? MessageType.CASH_OPERATION
                : MessageType.TRANSACTION;
        }

        /// <summary>
        /// Runs once per Parse batch. Suspended transactions reported too old are dispatched with a
        /// warning and then removed. Only after that are the remaining ones aged, so sent
        /// transactions are not aged. Active transactions follow the same send, remove, age order
        /// without a warning. The repository decides what counts as too old.
        /// </summary>
        public void SendRemainingTransactions()
        {
            var suspendedTransactions = _transactionRepository.GetTooOldSuspendedTransactions();
            foreach (var suspendedTransaction in suspendedTransactions)
            {
                _transactionDispositor.DirectTransactionByType(suspendedTransaction);
                _logger.Warning(
                    $"Suspended transaction was generated (TransactionID={suspendedTransaction.Id})"
                );
            }

            _transactionRepository.RemoveTooOldSuspendedTransactions();
            _transactionRepository.AgeSuspendedTransactions();
            var activeTransactions = _transactionRepository.GetTooOldActiveTransactions();
            foreach (var activeTransaction in activeTransactions)
            {
                _transactionDispositor.DirectTransactionByType(activeTransaction);
            }

            _transactionRepository.RemoveTooOldActiveTransactions();
            _transactionRepository.AgeActiveTransactions();
        }

        private void TidyRepository()
        {
            if (_transactionRepository.IsTooManySuspendedTransactons())
            {
                var transaction = _transactionRepository.GetFirstSuspendTransaction();
                if (transaction != null)
                {
                    _transactionDispositor.DirectTransactionByType(transaction);
                    _logger.Warning(
                        $"Suspended transaction was generated (TransactionID={transaction.Id})"
                    );
                    _transactionRepository.RemoveSuspendedTransactinon(transaction);
                }
            }

            if (!_transactionRepository.IsTooManyActiveTransactions())
                return;

            var transaction2 = _transactionRepository.GetFirstActiveTransaction();

            if (transaction2 == null)
                return;

            _transactionDispositor.DirectTransactionByType(transaction2);
            _transactionRepository.RemoveActiveTransaction(transaction2);
        }
    }
}
