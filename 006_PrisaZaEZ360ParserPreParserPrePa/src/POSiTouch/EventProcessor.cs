/*
 * Turns parsed journal entries into ProtoTransaction objects and decides when each one is sent on.
 * Start-of-sale entries open an active transaction in the repository. Cash-out and punch entries
 * are sent straight to the dispositor. Every other entry is appended to the matching active
 * transaction, or to a new flagged one when none matches. When a card or check payment is
 * appended, a balanced transaction is dispatched and removed. The repository and dispositor are
 * the same instances MessageProcessor uses for its age-based flush.
 */
using System.Linq;
using PrisaZa.BriteFen.Objects.Logging;
using PrisaZa.BriteFen.Objects.Logging.Abstraction;
using PrisaZa.BriteFen.Objects.Messages;
using PrisaZa.EZ360Parser.PreParser.PreParsers.POSiTouch.Entities;
using PrisaZa.EZ360Parser.PreParser.PreParsers.POSiTouch.Repositories;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.POSiTouch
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
            _transactionMerger = new TransactionMerger(transactionRepository);
            _transactionRepository = transactionRepository;
            _transactionDispositor = transactionDispositor;
        }

        public void ProcessBeginSale(JournalEntry journalEntry, Message message)
        {
            // A begin-sale proto is always typed TRANSACTION. It stays in the repository until a
            // balanced payment or the age-based flush sends it.
            var protoTransaction = new ProtoTransaction(journalEntry.CheckNumber, MessageType.TRANSACTION,
                journalEntry.DeviceNumber, journalEntry.UserNumber, journalEntry.Timestamp, message);
            protoTransaction.AddEntry(journalEntry);
            _transactionRepository.AddActiveTransaction(protoTransaction);
        }

        public void PassCashOperationToSender(JournalEntry journalEntry, Message message)
        {
            // A cash-out entry is complete on its own, so it bypasses the repository and is
            // dispatched at once; no later entry can be appended to it.
            var protoTransaction = new ProtoTransaction(journalEntry.CheckNumber, MessageType.CASH_OPERATION,
                journalEntry.DeviceNumber, journalEntry.UserNumber, journalEntry.Timestamp, message);
            protoTransaction.AddEntry(journalEntry);
            _transactionDispositor.DirectTransactionByType(protoTransaction);
        }

        public void PassTimeClockToSender(JournalEntry journalEntry, Message message)
        {
            // Same as the cash path but typed TIME_CLOCK; both punch-in and punch-out arrive here.
            var protoTransaction = new ProtoTransaction(journalEntry.CheckNumber, MessageType.TIME_CLOCK,
                journalEntry.DeviceNumber, journalEntry.UserNumber, journalEntry.Timestamp, message);
            protoTransaction.AddEntry(journalEntry);
            _transactionDispositor.DirectTransactionByType(protoTransaction);
        }


        public void ProcessExistingTransactionEvent(JournalEntry journalEntry, MessageType messageType,
            Message message)
        {
            // A null result means no open transaction accepts this entry.
            var activeTransaction = _transactionRepository.GetMatchingActiveTransaction(journalEntry);
            if (activeTransaction != null)
            {
                AddEventToMatchedTransaction(journalEntry, activeTransaction, messageType);
            }
            else
            {
                AutogenerateNewTransaction(journalEntry, messageType, message);
            }
        }

        private void AddEventToMatchedTransaction(JournalEntry journalEntry, ProtoTransaction matchingTransaction,
            MessageType messageType)
        {
            // Only a proto still typed TRANSACTION is retyped; one already typed CASH_OPERATION or
            // TIME_CLOCK keeps its type.
            if (matchingTransaction.Type != messageType && matchingTransaction.Type == MessageType.TRANSACTION)
                matchingTransaction.Type = messageType;

            matchingTransaction.AddEntry(journalEntry);

            // Only card and check payments can complete a sale, so the payment balance is checked
            // just after one of these is added. Names are matched without spaces, because entries
            // split from a combined message have lost theirs.
            if (journalEntry.FunctionName.Replace(" ", string.Empty).Contains("Credit/OtherCards") ||
                journalEntry.FunctionName.Replace(" ", string.Empty).Contains("CheckPayment"))
            {
                // True when any action's name contains STARTCHECK, ignoring case and spaces.
                // Either this flag or the ORDERITEM flag below must hold before the transaction
                // can complete.
                var containsPayCheck = matchingTransaction.Actions
                    .Exists(x => x.FunctionName.Replace(" ", string.Empty).Trim().ToUpper().Contains("STARTCHECK"));
                var containsSendOrder = matchingTransaction.Actions
                    .Exists(x => x.FunctionName.Replace(" ", string.Empty).Trim().ToUpper().Contains("ORDERITEM"));

                decimal total = 0;
                decimal discountsTotal = 0;
                decimal changeDueTotal = 0;

                if (journalEntry.FunctionName.Replace(" ", string.Empty).Contains("Credit/OtherCards"))
                {
                    // For a card payment, total sums CheckTotal over SendOrder actions, and change
                    // due sums IssueAmount over all actions. The compared amount sums CheckTotal
                    // over PayCheck actions, and these name tests are case-sensitive. Example:
                    // SendOrder 25.00, change 5.00 and PayCheck 20.00 give 25.00 - 5.00 = 20.00,
                    // which balances.
                    total = matchingTransaction.Actions.Where(x => x.FunctionName.Replace(" ", string.Empty).Contains("SendOrder")).ToList()
                        .Sum(x => x.CheckTotal);
                    changeDueTotal = matchingTransaction.Actions.Sum(x => x.IssueAmount);
                    discountsTotal = matchingTransaction.Actions.Where(x => x.FunctionName.Replace(" ", string.Empty).Contains("PayCheck")).ToList()
                        .Sum(x => x.CheckTotal);
                }
                else if (journalEntry.FunctionName.Replace(" ", string.Empty).Contains("CheckPayment"))
                {
                    // For a check payment, total sums Amount over every action, including the
                    // payment just added.
                    total = matchingTransaction.Actions.Sum(x => x.Amount);
                    changeDueTotal = matchingTransaction.Actions.Sum(x => x.IssueAmount);
                    discountsTotal = matchingTransaction.Actions.Where(x => x.FunctionName.Replace(" ", string.Empty).Contains("PayCheck")).ToList()
                        .Sum(x => x.CheckTotal);
                }

                var expectedPaymentTotal = total - changeDueTotal;

                // Decimal equality is exact, so a 0.01 gap keeps the transaction open until
                // another payment or the age-based flush.
                var containsTotal = expectedPaymentTotal == discountsTotal;

                if (
                    (containsPayCheck || containsSendOrder) &&
                    containsTotal
                )
                {
                    _transactionDispositor.DirectTransactionByType(matchingTransaction);
                    _transactionRepository.RemoveActiveTransaction(matchingTransaction);
                }
            }
        }

        /// <summary>
        /// The device argument gets DeviceNumber and the user argument gets UserNumber, so a
        /// transaction opened here records the entry's user.
        /// </summary>
        public void ProcessTransactionStarted(JournalEntry journalEntry, MessageType messageType,
            Message message)
        {
            var activeTransaction = new ProtoTransaction(journalEntry.CheckNumber, messageType, journalEntry.DeviceNumber,
                journalEntry.UserNumber, journalEntry.Timestamp, message);
            activeTransaction.AddEntry(journalEntry);
            _transactionRepository.AddActiveTransaction(activeTransaction);
        }

        /// <summary>
        /// Opens a transaction marked IsWeird for an entry that matched none. It is stored like any
        /// other, so later entries can match it and it leaves by the same balance check or age
        /// flush.
        /// </summary>
        private void AutogenerateNewTransaction(JournalEntry journalEntry, MessageType messageType,
            Message message)
        {
            var protoTransaction = new ProtoTransaction(journalEntry.CheckNumber, messageType,
                journalEntry.DeviceNumber, journalEntry.UserNumber, journalEntry.Timestamp, message);

            protoTransaction.IsWeird = true;
            protoTransaction.AddEntry(journalEntry);
            _transactionRepository.AddActiveTransaction(protoTransaction);
        }
    }
}
