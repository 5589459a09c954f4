/*
 * Stores ProtoTransactions in two pools, active and suspended. Each pool has add, match, first and
 * remove calls, a too-many check, ageing, and listing and removal of too-old entries. The
 * repository also keeps a refund id per register id.
 */
using PrisaZa.EZ360Parser.PreParser.PreParsers.Gilbarco.Entities;
using System.Collections.Generic;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Gilbarco.Repositories
{
    /// <summary>
    /// Collection of <see cref="ProtoTransaction"/>.
    /// </summary>
    internal interface ITransactionRepository
    {
        void AddActiveTransaction(ProtoTransaction transaction);
        void AddSuspendedTransaction(ProtoTransaction transaction);
        ProtoTransaction GetMatchingActiveTransaction(JournalEntry journalEntry);
        ProtoTransaction GetFirstActiveTransaction();
        ProtoTransaction GetMatchingSuspendedTransactionByPumpId(ProtoTransaction protoTransaction);
        ProtoTransaction GetMatchingSuspendedTransactionByOriginalId(ProtoTransaction protoTransaction);
        ProtoTransaction GetFirstSuspendTransaction();
        bool IsTooManyActiveTransactions();
        bool IsTooManySuspendedTransactons();
        void RemoveActiveTransaction(ProtoTransaction protoTransaction);
        void RemoveSuspendedTransactinon(ProtoTransaction protoTransaction);
        /// <summary>
        /// Ageing, listing too-old entries and removing them are separate calls, so a caller can
        /// read the too-old list before it is removed.
        /// </summary>
        void AgeActiveTransactions();
        void AgeSuspendedTransactions();
        IList<ProtoTransaction> GetTooOldActiveTransactions();
        IList<ProtoTransaction> GetTooOldSuspendedTransactions();
        void RemoveTooOldActiveTransactions();
        void RemoveTooOldSuspendedTransactions();
        /// <summary>
        /// Refund ids are ints kept per int register id, with separate Add and Update calls and an
        /// availability check alongside Get.
        /// </summary>
        int GetRefundIdFromRegisterId(int registerId);
        bool IsRefundNumberAvailableForRegisterId(int registerId);
        void UpdateRefundIdForRegisterId(int registerId, int refundId);
        void AddRefundIdForRegisterId(int registerId, int refundId);
    }
}
