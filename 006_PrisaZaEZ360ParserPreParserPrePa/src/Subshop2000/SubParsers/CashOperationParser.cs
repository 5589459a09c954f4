/*
 * Turns one parsed transaction into a CashOperation and sends it through the result sender. The
 * raw XML root is renamed to CashOperation, and the register, number, checksum, times and raw data
 * ID are copied over unchanged.
 */
using PrisaZa.EZ360Parser.PreParser.PreParsers.Subshop2000.Utils;
using PrisaZa.BriteFen.Objects;
using PrisaZa.BriteFen.Objects.CashOperations;
using PrisaZa.BriteFen.Objects.Locations;
using PrisaZa.BriteFen.Objects.Parsers;
using PrisaZa.BriteFen.Objects.Transactions;
using System.Collections.Generic;
using System.Xml.Linq;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Subshop2000.SubParsers
{
    /// <summary>
    /// Sends a transaction of a cash type (cash drop, cash-in, paid-out) as a cash operation of
    /// that type, with the transaction's raw data.
    /// </summary>
    class CashOperationParser
        : SubParser
    {
        /// <summary>
        /// Source of every field of the cash operation, including the XML that is re-read from its
        /// RawData.
        /// </summary>
        private readonly Transaction transaction;

        public CashOperationParser(Transaction transaction, TransactionPart partType, INotifyPreParser preparserNotifier, IPreParserResultSender preparserResultSender,
            ParserType parserType, Repository repository, Location location, Stack<long> processedIds)
            : base(preparserNotifier, preparserResultSender, parserType, repository, location, processedIds)
        {
            this.transaction = transaction;
        }

        public void ParseTransactionAsCashOperation()
        {
            // Throws if RawData is not well-formed XML; nothing is sent in that case.
            XElement posoutput = XElement.Parse(transaction.RawData, LoadOptions.None);
            // Changes only the root name. The children and attributes stay as in the transaction.
            posoutput.Name = "CashOperation";

            CashOperation cashOperation = new CashOperation
            {
                Type = transaction.Type,
                Location = transaction.Location,
                Register = transaction.Register,
                NumberRaw = transaction.NumberRaw,
                Checksum = transaction.Checksum,
                Utc = transaction.Utc,
                LocalTime = transaction.LocalTime,
                UtcTime = transaction.UtcTime,
                RawData = xmlHelper.XmlToString(posoutput),
                RawDataID = transaction.RawDataID
            };

            // This call is used for every cash type carried in Type. The transaction's single raw
            // data ID marks its source message.
            preparserResultSender.OnSendCashDrop(cashOperation, posoutput, new long[] { transaction.RawDataID });
        }
    }
}
