/*
 * Keeps open transactions in an in-memory list so later events can find them by number. Lookup
 * also needs the same business day, or, across midnight, a start within two hours on the same
 * register. Deletion only marks a transaction; purging removes it later, once its last event is
 * older than a given cutoff.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PrisaZa.EZ360Parser.PreParser.PreParsers.Micros3700.Entities;
using PrisaZa.BriteFen.Objects.Logging;
using PrisaZa.BriteFen.Objects.Logging.Abstraction;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Micros3700.Repositories
{
    internal class TransactionRepository : ITransactionRepository
    {
        private readonly ILogging _logger = MainLogger.GetLogger;
        private readonly List<Micros3700Transaction> _transactions = new List<Micros3700Transaction>();

        public Micros3700Transaction GetTransactionById(Micros3700Event microsEvent)
        {
            // && binds tighter than ||: id must match, then same day key, or under two hours since
            // start on the same register; for example, a transaction started at 23:30 matches an
            // event at 00:45 on the same register despite differing keys.
            return _transactions.FirstOrDefault(t => t.Id == microsEvent.TransactionId
                && (t.BusinessDayKey == microsEvent.BusinessDayKey || microsEvent.Date - t.StartDate < TimeSpan.FromHours(2) && t.RegisterName == microsEvent.RegisterName));
        }

        public void AddTransaction(Micros3700Transaction transaction)
        {
            // Contains uses reference equality here, so a second transaction with the same id is
            // still added.
            if (_transactions.Contains(transaction))
            {
                _logger.Warning("Transaction already exist in repository.");
                return;
            }
            _transactions.Add(transaction);
        }

        public void DeleteTransaction(Micros3700Transaction transaction)
        {
            var tr = _transactions.FirstOrDefault(t => t == transaction);
            if (tr != null)
            {
                tr.MarkForDeletion = true;
            }
        }

        public void DeleteTooOldTransactions(DateTime dateTime, int microsEventTransactionId)
        {
            // Removes only transactions last modified before the cutoff that share the incoming id
            // or are marked; an unmarked transaction with another id is kept however old it is.
            int removed =
                _transactions.RemoveAll(t => t.LastModificationDate < dateTime && (t.Id == microsEventTransactionId || t.MarkForDeletion));
            if (removed > 0)
            {
                _logger.Warning($"Repository cleanup: {removed} transactions were disposed.");
            }
        }
    }
}
