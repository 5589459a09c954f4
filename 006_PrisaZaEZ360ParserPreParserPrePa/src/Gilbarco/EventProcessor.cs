using PrisaZa.EZ360Parser.PreParser.PreParsers.Gilbarco.Entities;
using PrisaZa.EZ360Parser.PreParser.PreParsers.Gilbarco.Repositories;
using PrisaZa.BriteFen.Objects.Logging;
using PrisaZa.BriteFen.Objects.Logging.Abstraction;
using System.Text.RegularExpressions;
using Messages = PrisaZa.BriteFen.Objects.Messages;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Gilbarco
{
    internal class EventProcessor : IEventProcessor
    {
        private readonly ILogging _logger;
        private readonly ITransactionRepository _transactionRepository;
        private readonly ITransactionMerger _transactionMerger;
        private readonly ITransactionDispositor _transactionDispositor;

        public EventProcessor(ITransactionRepository transactionRepository, ITransactionDispositor transactionDispositor)
        {
            _logger = MainLogger.GetLogger;
            // The merger is built over the same repository instance the processor uses, so merges
            // see exactly the active and suspended transactions added and removed here.
            _transactionMerger = new TransactionMerger(transactionRepository);
            _transactionRepository = transactionRepository;
            _transactionDispositor = transactionDispositor;
        }

        public void ProcessBeginSale(JournalEntry journalEntry, Messages.Message message)
        {
            // A Begin Sale always opens a TRANSACTION-typed active transaction; the refund check
            // below only decides whether it is flagged as a refund.
            var transaction = new ProtoTransaction(journalEntry.TermTransID, Messages.MessageType.TRANSACTION, journalEntry.RegisterID, 
                journalEntry.EmployeeID, journalEntry.Timestamp, message);
            
            transaction.AddEntry(journalEntry);

            _transactionRepository.AddActiveTransaction(transaction);

            // The stored number is the id ProcessRefundStarted expects the next sale to carry.
            // Example: a refund started at id 41 stores 42; a Begin Sale with id 42 on that
            // register is flagged as a refund and the slot reset to 0, while a Begin Sale with id
            // 45 finds a non-zero mismatch, resets the slot and logs the refund as lost. A stored
            // 0 means no pending refund and changes nothing.
            if (_transactionRepository.IsRefundNumberAvailableForRegisterId(journalEntry.RegisterID))
            {
                if (_transactionRepository.GetRefundIdFromRegisterId(journalEntry.RegisterID) == journalEntry.TermTransID)
                {
                    transaction.IsRefund = true;
                    _transactionRepository.UpdateRefundIdForRegisterId(journalEntry.RegisterID, 0);
                    _logger.Trace($"Refund started (TransactionID={transaction.Id})");
                }
                else if (_transactionRepository.GetRefundIdFromRegisterId(journalEntry.RegisterID) != 0)
                {
                    _transactionRepository.UpdateRefundIdForRegisterId(journalEntry.RegisterID, 0);
                    _logger.Warning("Refund was lost.");
                }
            }
        }

        public void ProcessRefundStarted(JournalEntry journalEntry, Messages.Message message)
        {
            if (_transactionRepository.IsRefundNumberAvailableForRegisterId(journalEntry.RegisterID))
            {
                // Stores the id plus one because the refunded sale is expected to be the next
                // transaction on that register; an existing slot is overwritten, so only the
                // latest refund start per register counts.
                _transactionRepository.UpdateRefundIdForRegisterId(journalEntry.RegisterID, journalEntry.TermTransID + 1);
            }
            else
            {
                _transactionRepository.AddRefundIdForRegisterId(journalEntry.RegisterID, journalEntry.TermTransID + 1);
            }

            // Do not process message
            message.Status = Messages.MessageStatus.PREPARSER_ERROR_NOT_SUPPORTED_DATA;
        }

        public void ProcessRefundCancelled(JournalEntry journalEntry, Messages.Message message)
        {
            if (_transactionRepository.IsRefundNumberAvailableForRegisterId(journalEntry.RegisterID))
            {
                // Only an existing slot is reset; a register that never had one stays without an
                // entry.
                _transactionRepository.UpdateRefundIdForRegisterId(journalEntry.RegisterID, 0);
            }

            // Do not process message
            message.Status = Messages.MessageStatus.PREPARSER_ERROR_NOT_SUPPORTED_DATA;
        }

        public void ProcessTransactionStarted(JournalEntry journalEntry, Messages.MessageType messageType, Messages.Message message)
        {
            // The type comes from the caller's text classification, so this can open a cash
            // operation or report as well as a sale.
            var transaction = new ProtoTransaction(journalEntry.TermTransID, messageType, journalEntry.RegisterID, journalEntry.EmployeeID,
                journalEntry.Timestamp, message);

            transaction.AddEntry(journalEntry);

            _transactionRepository.AddActiveTransaction(transaction);
        }

        public void ProcessTransactionResumeWithOrigNumber(JournalEntry journalEntry, Messages.Message message)
        {
            // Group 1 would hold the original register and group 2 the original transaction
            // number; only group 2 is used. Example: "Resume Transaction: Op #: 7 Orig Reg #: 2
            // Orig Tran #: 315" yields 315. If the optional part does not match, group 2 is empty,
            // TryParse fails and the number stays 0, so the closing step will not merge by
            // original number.
            int.TryParse(Regex.Match(journalEntry.JournalText, @"Resume Transaction: Op #: [0-9]*(?: Orig Reg #: ([0-9]*) Orig Tran #: ([0-9]*))*").Groups[2].ToString(), out var transactionNumber);

            var transaction = new ProtoTransaction(journalEntry.TermTransID, Messages.MessageType.TRANSACTION, journalEntry.RegisterID, journalEntry.EmployeeID,
                journalEntry.Timestamp, message);
            transaction.AddEntry(journalEntry);

            // IsResumed and OriginalTransactionId are what the End Sale and Suspend branches later
            // use to pick a merge.
            transaction.IsResumed = true;
            transaction.OriginalTransactionId = transactionNumber;
            _transactionRepository.AddActiveTransaction(transaction);
        }

        public void ProcessTrnasactionResume(JournalEntry journalEntry, Messages.Message message)
        {
            var transaction = new ProtoTransaction(journalEntry.TermTransID, Messages.MessageType.TRANSACTION, journalEntry.RegisterID, journalEntry.EmployeeID,
                journalEntry.Timestamp, message);
            transaction.AddEntry(journalEntry);

            // With no original number, this transaction can merge only by pump at closing, and
            // only once a PUMP entry has set a non-zero pump id.
            transaction.IsResumed = true;

            _transactionRepository.AddActiveTransaction(transaction);
        }

        public void ProcessExistingTransactionEvent(JournalEntry journalEntry, Messages.MessageType messageType, Messages.Message message)
        {
            var matchingTransaction = _transactionRepository.GetMatchingActiveTransaction(journalEntry);

            if (matchingTransaction != null)
            {
                AddEventToMatchedTransaction(journalEntry, matchingTransaction, messageType, message);
            }
            else
            {
                AutogenerateNewTransaction(journalEntry, messageType, message);
            }
        }

        private void AddEventToMatchedTransaction(JournalEntry journalEntry, ProtoTransaction matchingTransaction, Messages.MessageType messageType, Messages.Message message)
        {
            // The type is only promoted away from TRANSACTION: an active sale receiving a
            // "SafeDrop" entry becomes CASH_OPERATION, but a REPORT receiving a plain entry stays
            // REPORT.
            if (matchingTransaction.Type != messageType && matchingTransaction.Type == Messages.MessageType.TRANSACTION)
            {
                matchingTransaction.Type = messageType;
            }

            // The entry is appended before the closing checks, so closing lines are part of the
            // raw data that gets sent.
            matchingTransaction.AddEntry(journalEntry);

            // These checks form an else-if chain in this order, so an entry containing "PUMP" only
            // sets the pump even if it also holds a closing phrase. The id is read from
            // "PUMP#<digits>,"; without that pattern the parse leaves 0.
            if (journalEntry.JournalText.Contains("PUMP"))
            {
                int.TryParse(Regex.Match(journalEntry.JournalText, "PUMP#([0-9]+),").Groups[1].ToString(), out var pumpId);
                matchingTransaction.SetPump(pumpId);
            }
            else if (journalEntry.JournalText.Contains("End Sale") || journalEntry.JournalText.Contains("Void Transaction"))
            {
                ProtoTransaction mergedTransaction = null;

                // An original-number merge takes priority over a pump merge. A merge result
                // replaces the matched transaction only for sending; the matched one is still what
                // leaves the active set. If neither merge applies or the merger returns null, the
                // matched transaction itself is sent.
                if (matchingTransaction.OriginalTransactionId != 0)
                {
                    mergedTransaction = _transactionMerger.MergeTransactionByOriginalNumber(matchingTransaction);
                }
                else if (matchingTransaction.IsResumed && matchingTransaction.PumpId != 0)
                {
                    mergedTransaction = _transactionMerger.MergeTransactionByPump(matchingTransaction);
                }

                _transactionDispositor.DirectTransactionByType(mergedTransaction ?? matchingTransaction);
                _transactionRepository.RemoveActiveTransaction(matchingTransaction);
            }
            else if (journalEntry.JournalText.Contains("Transaction finished") || 
                journalEntry.JournalText.Contains("Transaction Complete") || 
                journalEntry.JournalText.Contains("Transaction voided"))
            {
                // These phrases close the transaction as it stands, with no merge attempt.
                _transactionDispositor.DirectTransactionByType(matchingTransaction);
                _transactionRepository.RemoveActiveTransaction(matchingTransaction);
            }
            else if (journalEntry.JournalText.Contains("Suspend Transaction"))
            {
                ProtoTransaction mergedTransaction = null;

                if (matchingTransaction.OriginalTransactionId != 0)
                {
                    mergedTransaction = _transactionMerger.MergeTransactionByOriginalNumber(matchingTransaction);
                }
                else if (matchingTransaction.IsResumed && matchingTransaction.PumpId != 0)
                {
                    mergedTransaction = _transactionMerger.MergeTransactionByPump(matchingTransaction);
                }

                // A suspended transaction is sent now and also kept in the suspended set (the
                // merged one when present), where TidyRepository or SendRemainingTransactions can
                // send it again later; it leaves the active set either way.
                _transactionDispositor.DirectTransactionByType(mergedTransaction ?? matchingTransaction);
                _transactionRepository.AddSuspendedTransaction(mergedTransaction ?? matchingTransaction);
                _transactionRepository.RemoveActiveTransaction(matchingTransaction);
            } 
        }

        /// <summary>
        /// Used when an entry matches no active transaction; the new transaction is flagged
        /// IsWeird, a flag PropertySetter writes into the raw data.
        /// </summary>
        private void AutogenerateNewTransaction(JournalEntry journalEntry, Messages.MessageType messageType, Messages.Message message)
        {
            var transaction = new ProtoTransaction(journalEntry.TermTransID, messageType, journalEntry.RegisterID, journalEntry.EmployeeID,
                journalEntry.Timestamp, message);

            string openText = "";

            // A synthetic opening text is chosen per type; any other type keeps the empty text.
            switch(transaction.Type)
            {
                case Messages.MessageType.TRANSACTION:
                    openText = $"Begin Sale: Op #: {journalEntry.EmployeeID} (Autogenerated)";
                    break;
                case Messages.MessageType.REPORT:
                    openText = $"Tender Count - Transaction started. (Autogenerated)";
                    break;
                case Messages.MessageType.CASH_OPERATION:
                    openText = $"CashOperation: Transaction started. Op# {journalEntry.EmployeeID}";
                    break;
            };

            transaction.IsWeird = true;

            // The synthetic opening entry, stamped with the message's id and UTC time, goes in
            // before the real entry, so the raw data starts like a normally opened transaction.
            transaction.AddEntry(message.ID, journalEntry.RegisterID, journalEntry.EmployeeID, journalEntry.TermTransID, journalEntry.Timestamp, message.UtcTime, openText);
            transaction.AddEntry(journalEntry);

            _transactionRepository.AddActiveTransaction(transaction);
        }
    }
}
