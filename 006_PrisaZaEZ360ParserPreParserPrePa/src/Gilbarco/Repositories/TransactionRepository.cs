/*
 * Keeps in memory the active and suspended proto transactions, plus the last refund number seen
 * for each register. Each lookup returns the first match in insertion order, or null. Size limits
 * are only reported through the IsTooMany checks and are never enforced on add. Callers run the
 * aging passes, which increment AgeFactor on every entry, and then read or remove the entries that
 * have reached the age limit.
 */
using System.Collections.Generic;
using System.Linq;
using PrisaZa.EZ360Parser.PreParser.PreParsers.Gilbarco.Entities;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Gilbarco.Repositories
{
    internal class TransactionRepository : ITransactionRepository
    {
        /// <summary>
        /// The limit checks use &gt;, so the active list is reported as too big only at 201
        /// entries, and the suspended list at 31.
        /// </summary>
        private const int MaxActiveTransactions = 200;
        private const int MaxSuspendedTransactions = 30;
        /// <summary>
        /// Removal uses &gt;=, so a transaction is dropped after 100 aging passes since it was
        /// created.
        /// </summary>
        private const int MaxPrototransactionAge = 100;

        private readonly List<ProtoTransaction> _activeTransactions;
        private readonly List<ProtoTransaction> _suspendedTransactions;
        /// <summary>
        /// Maps each register ID to its refund transaction number.
        /// </summary>
        private readonly Dictionary<int, int> _refundTransactionNumbers;

        public TransactionRepository()
        {
            _activeTransactions = new List<ProtoTransaction>();
            _suspendedTransactions = new List<ProtoTransaction>();
            _refundTransactionNumbers = new Dictionary<int, int>();
        }

        public void AddActiveTransaction(ProtoTransaction transaction) => _activeTransactions.Add(transaction);

        public void AddSuspendedTransaction(ProtoTransaction transaction) => _suspendedTransactions.Add(transaction);

        /// <summary>
        /// The last action's date is cut to midnight and compared with the entry's full timestamp.
        /// An entry at 09:00 therefore still matches a transaction whose last action was at 15:00
        /// on the same day.
        /// </summary>
        public ProtoTransaction GetMatchingActiveTransaction(JournalEntry journalEntry) =>

            _activeTransactions.FirstOrDefault(t =>
                t.Id == journalEntry.TermTransID && 
                t.RegisterId == journalEntry.RegisterID && 
                t.EmployeeId == journalEntry.EmployeeID && 
                t.GetLastActionDate().Date <= journalEntry.Timestamp);

        public ProtoTransaction GetFirstActiveTransaction() => _activeTransactions.FirstOrDefault();

        /// <summary>
        /// Besides the same pump, employee and register, the suspended transaction must have an Id
        /// no greater than the new one. Its last action date must also be on or before the new
        /// transaction's start time.
        /// </summary>
        public ProtoTransaction GetMatchingSuspendedTransactionByPumpId(ProtoTransaction protoTransaction) =>

            _suspendedTransactions.FirstOrDefault(t =>
                t.PumpId == protoTransaction.PumpId && 
                t.EmployeeId == protoTransaction.EmployeeId && 
                t.RegisterId == protoTransaction.RegisterId && 
                t.Id <= protoTransaction.Id && 
                t.GetLastActionDate().Date <= protoTransaction.StartTime);

        /// <summary>
        /// The new transaction's OriginalTransactionId is compared with LastTransactionId, not with
        /// Id, so a chain that has already been merged is found under its newest number.
        /// </summary>
        public ProtoTransaction GetMatchingSuspendedTransactionByOriginalId(ProtoTransaction protoTransaction) =>

            _suspendedTransactions.FirstOrDefault(t =>
                t.LastTransactionId == protoTransaction.OriginalTransactionId && 
                t.EmployeeId == protoTransaction.EmployeeId && 
                t.RegisterId == protoTransaction.RegisterId && 
                t.Id <= protoTransaction.Id && 
                t.GetLastActionDate().Date <= protoTransaction.StartTime);

        public ProtoTransaction GetFirstSuspendTransaction() => _suspendedTransactions.FirstOrDefault();

        public bool IsTooManyActiveTransactions() => _activeTransactions.Count > MaxActiveTransactions;

        public bool IsTooManySuspendedTransactons() => _suspendedTransactions.Count > MaxSuspendedTransactions;

        public void RemoveActiveTransaction(ProtoTransaction protoTransaction) => _activeTransactions.Remove(protoTransaction);

        public void RemoveSuspendedTransactinon(ProtoTransaction protoTransaction) => _suspendedTransactions.Remove(protoTransaction);

        public void AgeActiveTransactions() => _activeTransactions.ForEach(t => t.AgeFactor++);

        public void AgeSuspendedTransactions() => _suspendedTransactions.ForEach(t => t.AgeFactor++);

        /// <summary>
        /// Returns a separate list, so callers can go through the stale transactions before
        /// RemoveTooOldActiveTransactions removes them from the store.
        /// </summary>
        public IList<ProtoTransaction> GetTooOldActiveTransactions() => _activeTransactions
            .Where(t => t.AgeFactor >= MaxPrototransactionAge)
            .ToList();

        public IList<ProtoTransaction> GetTooOldSuspendedTransactions() => _suspendedTransactions
            .Where(t => t.AgeFactor >= MaxPrototransactionAge)
            .ToList();

        public void RemoveTooOldActiveTransactions() => _activeTransactions.RemoveAll(t => t.AgeFactor >= MaxPrototransactionAge);

        public void RemoveTooOldSuspendedTransactions() => _suspendedTransactions.RemoveAll(t => t.AgeFactor >= MaxPrototransactionAge);

        /// <summary>
        /// The dictionary indexer throws KeyNotFoundException for an unknown register, so callers
        /// should check IsRefundNumberAvailableForRegisterId first.
        /// </summary>
        public int GetRefundIdFromRegisterId(int registerId) => _refundTransactionNumbers[registerId];

        public bool IsRefundNumberAvailableForRegisterId(int registerId) => _refundTransactionNumbers.ContainsKey(registerId);

        /// <summary>
        /// The indexer inserts or overwrites, while AddRefundIdForRegisterId below throws
        /// ArgumentException if the register already has a number.
        /// </summary>
        public void UpdateRefundIdForRegisterId(int registerId, int refundId) => _refundTransactionNumbers[registerId] = refundId;

        public void AddRefundIdForRegisterId(int registerId, int refundId) => _refundTransactionNumbers.Add(registerId, refundId);
    }
}
