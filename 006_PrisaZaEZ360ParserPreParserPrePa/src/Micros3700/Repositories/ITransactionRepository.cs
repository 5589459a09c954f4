/*
 * Stores Micros3700Transactions, which can be looked up by an event, added, deleted one at a time,
 * or pruned by a DateTime together with an event transaction id.
 */
using PrisaZa.EZ360Parser.PreParser.PreParsers.Micros3700.Entities;
using System;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Micros3700.Repositories
{
    internal interface ITransactionRepository
    {
        Micros3700Transaction GetTransactionById(Micros3700Event microsEvent);
        void AddTransaction(Micros3700Transaction transaction);
        void DeleteTransaction(Micros3700Transaction transaction);
        void DeleteTooOldTransactions(DateTime dateTime, int microsEventTransactionId);
    }
}
