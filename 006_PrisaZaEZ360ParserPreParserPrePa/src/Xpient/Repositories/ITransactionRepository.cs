/*
 * Declares a store of XpientTransaction objects found by int id. Transactions can be removed one
 * at a time or in bulk by a DateTime cutoff.
 */
using PrisaZa.EZ360Parser.PreParser.PreParsers.Xpient.Entities;
using System;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Xpient.Repositories
{
    internal interface ITransactionRepository
    {
        XpientTransaction GetTransactionById(int trnasactionId);
        void AddTransaction(XpientTransaction transaction);
        void DeleteTransaction(XpientTransaction transaction);
        void DeleteTooOldTransactions(DateTime dateTime);
    }
}
