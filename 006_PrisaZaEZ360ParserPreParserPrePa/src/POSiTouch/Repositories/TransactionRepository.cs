/*
 * Holds in-memory proto-transactions in two insertion-ordered lists, active and suspended, and
 * answers the lookups that pair incoming journal entries and continuations with them. Nothing here
 * evicts entries on its own: the IsTooMany checks only report when a list exceeds its limit, and
 * callers pick what to drop, for example with the GetFirst methods that return the oldest added
 * entry. Aging is driven by the caller. Each Age call bumps AgeFactor once, GetTooOld lists
 * entries at or past the age limit, and RemoveTooOld drops exactly those. Call GetTooOld before
 * RemoveTooOld to still see them.
 */
using System.Collections.Generic;
using System.Linq;
using PrisaZa.EZ360Parser.PreParser.PreParsers.POSiTouch.Entities;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.POSiTouch.Repositories
{
  /// <summary>
	///   A default implementation of <see cref="ITransactionRepository" />.
	/// </summary>
	internal class TransactionRepository : ITransactionRepository
  {
    /// <summary>
    /// The checks use a strict greater-than, so the active list reports too many only at 201
    /// entries, and the suspended list at 31.
    /// </summary>
    private const int MaxActiveTransactions = 200;
    private const int MaxSuspendedTransactions = 30;
    /// <summary>
    /// An entry counts as too old once its AgeFactor reaches 100, since both Get and Remove compare
    /// with &gt;=.
    /// </summary>
    private const int MaxPrototransactionAge = 100;
    private readonly List<ProtoTransaction> _activeTransactions;
    private readonly List<ProtoTransaction> _suspendedTransactions;    

    private readonly Dictionary<int, int> _refundTransactionNumbers;

    public TransactionRepository()
    {
      _activeTransactions = new List<ProtoTransaction>();
      _suspendedTransactions = new List<ProtoTransaction>();
      _refundTransactionNumbers = new Dictionary<int, int>();
    }

    /// <summary>
    /// No duplicate or capacity check is made here; the same instance can be added twice.
    /// </summary>
    public void AddActiveTransaction(ProtoTransaction transaction) =>_activeTransactions.Add(transaction);      

    public void AddSuspendedTransaction(ProtoTransaction transaction) => _suspendedTransactions.Add(transaction);

    public ProtoTransaction GetMatchingActiveTransaction(JournalEntry journalEntry)
    {
      // Matches on check number, employee and calendar day. The day is compared as short-date
      // strings, which are equal for the same date, so the time of day is ignored. The first match
      // in insertion order wins, and null means none.
      return _activeTransactions.FirstOrDefault(t => t.Id == journalEntry.CheckNumber &&                                                      
                                                     t.EmployeeId == journalEntry.UserNumber &&                                                     
                                                     t.StartTime.ToShortDateString() == journalEntry.BusinessDate.ToShortDateString());
    }

    public ProtoTransaction GetFirstActiveTransaction() => _activeTransactions.FirstOrDefault();

    /// <summary>
    /// Gets the first matching suspended transaction by original id
    /// </summary>
    /// <param name="protoTransaction">
    ///   The transaction to get matching suspended transaction by.
    /// </param>
    /// <returns>
    ///   The <see cref="ProtoTransaction"/>.
    /// </returns>
    public ProtoTransaction GetMatchingSuspendedTransactionByOriginalId(ProtoTransaction protoTransaction)
    {
      // A suspension continues when its last id equals the new proto's original id, with the same
      // employee and register, and with an id no greater than the new one. The last action's date
      // is cut to midnight, so a suspension whose last action was at 23:50 still matches a proto
      // starting at 00:05 later that same day.
      return _suspendedTransactions.FirstOrDefault(t => t.LastTransactionId == protoTransaction.OriginalTransactionId &&
                                                        t.EmployeeId == protoTransaction.EmployeeId &&
                                                        t.RegisterId == protoTransaction.RegisterId &&
                                                        t.Id <= protoTransaction.Id &&
                                                        t.GetLastActionDate().Date <= protoTransaction.StartTime);
    }       

    public ProtoTransaction GetFirstSuspendTransaction() => _suspendedTransactions.FirstOrDefault();    

    public bool IsTooManyActiveTransactions() => _activeTransactions.Count > MaxActiveTransactions;

    public bool IsTooManySuspendedTransactons() => _suspendedTransactions.Count > MaxSuspendedTransactions;

    /// <summary>
    /// Removes the first occurrence only, and does nothing if the item is absent.
    /// </summary>
    public void RemoveActiveTransaction(ProtoTransaction protoTransaction) => _activeTransactions.Remove(protoTransaction);
    
    public void RemoveSuspendedTransactinon(ProtoTransaction protoTransaction) => _suspendedTransactions.Remove(protoTransaction);

    public void AgeActiveTransactions()
    {
      // Every active entry ages by one on each call, whether or not it was touched since.
      _activeTransactions.ForEach(t => t.AgeFactor++);
    }

    public void AgeSuspendedTransactions()
    {
      _suspendedTransactions.ForEach(t => t.AgeFactor++);
    }

    /// <summary>
    /// Returns a separate list, so the caller can keep it after RemoveTooOldActiveTransactions
    /// empties those entries from the store.
    /// </summary>
    public IList<ProtoTransaction> GetTooOldActiveTransactions() => _activeTransactions.Where(t => t.AgeFactor >= MaxPrototransactionAge).ToList();
    

    public IList<ProtoTransaction> GetTooOldSuspendedTransactions() => _suspendedTransactions.Where(t => t.AgeFactor >= MaxPrototransactionAge).ToList();

    /// <summary>
    /// Uses the same &gt;= 100 rule as GetTooOldActiveTransactions, so it removes exactly the
    /// entries that method returned, provided no aging happened in between.
    /// </summary>
    public void RemoveTooOldActiveTransactions() => _activeTransactions.RemoveAll(t => t.AgeFactor >= MaxPrototransactionAge);

    public void RemoveTooOldSuspendedTransactions() => _suspendedTransactions.RemoveAll(t => t.AgeFactor >= MaxPrototransactionAge);
 
  }
}
