/*
 * Builds a Transaction from a Speedline check. It copies the check's times, checksum, location,
 * register and transaction date, and uses the check ID as the number.
 */
using PrisaZa.BriteFen.Objects.Transactions;
using PrisaZa.EZ360Parser.PreParser.PreParsers.Speedline.Models;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Speedline.ActionPreParsers
{
    internal class TransactionPreParser
    {
        public Transaction PreParseTransaction(Check check)
        {
            Transaction transaction = new Transaction();
            // The check ID's decimal text becomes NumberRaw.
            transaction.NumberRaw = check.CheckID.ToString();

            // decide what transaction type this is
            transaction.Type = TransactionType.SALE;

            // general transaction objects
            transaction.Utc = check.Utc;
            transaction.UtcTime = check.UtcTime;
            transaction.LocalTime = check.LocalTime;
            transaction.Checksum = check.Checksum;
            transaction.Location = check.Location;
            transaction.Register = check.Register;
            transaction.TransactionDate = check.TransactionDate;
            // Unlike the action preparsers, no RawDataID is set on the transaction.
            transaction.RawData = check.GenerateOutputRawData();
            return transaction;
        }
    }
}
