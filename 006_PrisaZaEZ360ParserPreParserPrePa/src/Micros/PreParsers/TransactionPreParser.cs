/*
 * Maps the check and no-sale models to Transaction objects. Both methods copy the number, time
 * stamps, checksum, location, register, TransactionDate and raw-data id, and store the model's XML
 * as RawData text. They then choose a TransactionType from the model's Type string and fall back
 * to UNDEFINED.
 */
using System;
using PrisaZa.EZ360Parser.PreParser.PreParsers.Micros.Models;
using PrisaZa.BriteFen.Objects.Transactions;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Micros.PreParsers
{
    public class TransactionPreParser
    {
        /// <summary>
        /// RawData is built through Check.ConvertIntoXml, so Items and every item property must be
        /// non-null here or the call throws.
        /// </summary>
        public Transaction PreParseTransaction(Check check)
        {
            var transaction = new Transaction
            {
                NumberRaw = check.Number,
                Utc = check.Utc,
                UtcTime = check.UtcTime,
                LocalTime = check.LocalTime,
                Checksum = check.Checksum,
                Location = check.Location,
                Register = check.Register,
                TransactionDate = check.TransactionDate,
                RawData = check.ConvertIntoXml().ToString(),
                RawDataID = check.RawDataID
            };

            // Only the exact string S gives SALE; any other value, including null or a different
            // letter case, gives UNDEFINED.
            switch (check.Type)
            {
                case "S":
                    {
                        transaction.Type = TransactionType.SALE;
                        break;
                    }
                default:
                    {
                        transaction.Type = TransactionType.UNDEFINED;
                        break;
                    }
            }
            return transaction;
        }

        /// <summary>
        /// Copies the same fields as PreParseTransaction but from a NoSale, whose TransactionDate
        /// is whatever NoSaleRepository parsed from StartDate.
        /// </summary>
        public Transaction PreParseNoSaleTransaction(NoSale noSale)
        {
            var transaction = new Transaction
            {
                NumberRaw = noSale.Number,
                Utc = noSale.Utc,
                UtcTime = noSale.UtcTime,
                LocalTime = noSale.LocalTime,
                Checksum = noSale.Checksum,
                Location = noSale.Location,
                Register = noSale.Register,
                TransactionDate = noSale.TransactionDate,
                RawData = noSale.ConvertIntoXml().ToString(),
                RawDataID = noSale.RawDataID
            };

            // N, T and C all map to NOSALE, and any other value, including null, maps to
            // UNDEFINED. Adding a new no-sale code means adding another case here.
            switch (noSale.Type)
            {
                case "N":
                    {
                        transaction.Type = TransactionType.NOSALE;
                        break;
                    }
                case "T":
                    {
                        transaction.Type = TransactionType.NOSALE;
                        break;
                    }
                case "C":
                    {
                        transaction.Type = TransactionType.NOSALE;
                        break;
                    }
                default:
                    {
                        transaction.Type = TransactionType.UNDEFINED;
                        break;
                    }
            }

            return transaction;
        }
    }
}
