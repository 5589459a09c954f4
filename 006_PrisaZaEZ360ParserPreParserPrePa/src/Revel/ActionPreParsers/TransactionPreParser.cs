/*
 * Turns a grouped Check into a Transaction ready to send. Every check becomes a SALE numbered by
 * its CheckID. It keeps the check's timing, checksum, location, register and derived
 * TransactionDate, and carries the XML of all its collected actions as raw data.
 */
using PrisaZa.EZ360Parser.PreParser.PreParsers.Revel.Models;
using PrisaZa.BriteFen.Objects.Transactions;
// ReSharper disable once UnusedMember.Global

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Revel.ActionPreParsers
{
    // ReSharper disable once InconsistentNaming
    internal class TransactionPreParser
    {
        public Transaction PreParseTransaction(Check check)
        {
            return new Transaction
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
                RawData = check.GenerateOutputRawData(),
            };
        }
    }
}
