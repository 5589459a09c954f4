/*
 * Turns a parsed check or a no-sale action into a Transaction tagged SALE or NOSALE, with the
 * check ID rendered as text in NumberRaw and the time, location and register fields copied across.
 */
using System;
using PrisaZa.EZ360Parser.PreParser.PreParsers.Aloha.Models;
using PrisaZa.BriteFen.Objects.Transactions;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Aloha.ActionPreParsers
{
    class TransactionPreParser
    {
        /// <summary>
        /// Builds a SALE transaction from a check; this variant does not set RawDataID on the
        /// result.
        /// </summary>
        public Transaction PreParseTransaction(Check check)
        {
            var transactionReturnItem = new Transaction
            {
                NumberRaw = check.CheckID.ToString(),
                Type = TransactionType.SALE,
                Utc = check.Utc,
                UtcTime = check.UtcTime,
                LocalTime = check.LocalTime,
                Checksum = check.Checksum,
                Location = check.Location,
                Register = check.Register,
                TransactionDate = check.TransactionDate,
                RawData = check.GenerateOutputRawData()
            };
            return transactionReturnItem;
        }

        /// <summary>
        /// Same mapping for a no-sale action, which also carries its RawDataID into the result.
        /// </summary>
        public Transaction PreParseTransactionWithNoSale(NoSaleAction check)
        {
            var transactionReturnItem = new Transaction
            {
                NumberRaw = check.CheckID.ToString(),
                Type = TransactionType.NOSALE,
                Utc = check.Utc,
                UtcTime = check.UtcTime,
                LocalTime = check.LocalTime,
                Checksum = check.Checksum,
                Location = check.Location,
                Register = check.Register,
                TransactionDate = check.TransactionDate,
                RawData = check.GenerateOutputRawData(),
                RawDataID = check.RawDataID
            };
            return transactionReturnItem;
        }
    }
}
