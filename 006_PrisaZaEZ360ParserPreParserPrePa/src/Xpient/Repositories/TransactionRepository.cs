/*
 * Keeps open transactions in a list in memory. Lookup by id returns the first match, adding
 * refuses an entry that is already present, and an age sweep drops transactions that started
 * before a cutoff.
 */
namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Xpient.Repositories
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using PrisaZa.EZ360Parser.PreParser.PreParsers.Xpient.Entities;
    using PrisaZa.BriteFen.Objects.Logging;
    using PrisaZa.BriteFen.Objects.Logging.Abstraction;

    internal class TransactionRepository : ITransactionRepository
    {
        private readonly ILogging _logger;

        private readonly List<XpientTransaction> _transactions;

        public TransactionRepository()
        {
            _transactions = new List<XpientTransaction>();
            _logger = MainLogger.GetLogger;
        }

        public XpientTransaction GetTransactionById(int trnasactionId)
        {
            return _transactions.FirstOrDefault(t => t.Id == trnasactionId);
        }

        public void AddTransaction(XpientTransaction transaction)
        {
            // Uses XpientTransaction's own equality.
            if (_transactions.Contains(transaction))
            {
                _logger.Warning("Transaction already exist in repository.");
                return;
            }

            _transactions.Add(transaction);
        }

        public void DeleteTransaction(XpientTransaction transaction)
        {
            // Removing an entry that is not present does nothing.
            _transactions.Remove(transaction);
        }

        public void DeleteTooOldTransactions(DateTime dateTime)
        {
            // The comparison is strict, so a transaction starting exactly at the cutoff survives.
            // Removed transactions are not sent, and any register that still holds one as current
            // is not changed here.
            var removed = _transactions.RemoveAll(t => t.StartDate < dateTime);
            if (removed > 0)
            {
                _logger.Warning($"Repository cleanup: {removed} transactions were disposed.");
            }
        }
    }
}
