using PrisaZa.EZ360Parser.PreParser.PreParsers.Subshop2000.Utils;
using PrisaZa.BriteFen.Objects;
using PrisaZa.BriteFen.Objects.Locations;
using PrisaZa.BriteFen.Objects.Messages;
using PrisaZa.BriteFen.Objects.Parsers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Subshop2000.SubParsers
{
    /// <summary>
    /// Handles the cash operation tables (deposit, cash-in, cash-in items, paid-out). Their rows
    /// join the transaction of the same key, whose header says which cash operation it is, and
    /// are kept for the day in the details holder.
    /// </summary>
    class TransactionDetailsParser
        : TransactionParser
    {
        private readonly TransactionDetailsHolder transactionDetailsHolder;

        public TransactionDetailsParser(TransactionDetailsHolder transactionDetailsHolder, TransactionPart partType, IDictionary<long, UnfinishedTransaction> unfinishedTransactions,
            INotifyPreParser preparserNotifier, IPreParserResultSender preparserResultSender,
            ParserType parserType, Repository repository, Location location, Stack<long> processedIds)
            : base(partType, unfinishedTransactions, preparserNotifier, preparserResultSender, parserType, repository, location, processedIds)
        {
            this.transactionDetailsHolder = transactionDetailsHolder;
        }

        /// <summary>
        /// Cash-in items have no section of the raw data; they are kept as a part of the unfinished
        /// transaction. The other tables go the way of every transaction part.
        /// </summary>
        public override void Parse(Message message, XElement tableBody)
        {
            transactionDetailsHolder.AddDetails(partType, tableBody);

            if (partType != TransactionPart.CASHIN_ITEMS)
            {
                base.Parse(message, tableBody);
                return;
            }

            XElement row = tableBody.Elements().FirstOrDefault();
            if (row == null)
            {
                message.Status = MessageStatus.PREPARSER_ERROR_INVAILD_INPUT_DATA;
                preparserNotifier.OnWarning(String.Format("{0} Xml doesn't have any nodes (MessageID={1}).", parserType, message.ID));
                return;
            }

            long transactionId = CreateTransactionId(row, message, true);
            if (transactionId < 0)
            {
                return;
            }

            UnfinishedTransaction unfinished;
            if (!unfinishedTransactions.TryGetValue(transactionId, out unfinished) || unfinished == null)
            {
                unfinished = new UnfinishedTransaction(CreateTransaction(message, tableBody));
                unfinishedTransactions[transactionId] = unfinished;
            }
            else if (unfinished.IsSent)
            {
                message.Status = MessageStatus.PREPARSER_ERROR_DUPLICATE_DATA;
                preparserNotifier.OnWarning(String.Format("{0} Duplicate found (MessageID={1}).", parserType, message.ID));
                return;
            }

            unfinished.AddPart(partType, tableBody, message);

            if (unfinished.IsFullyCompleted())
            {
                ProcessUnfinishedTransaction(transactionId, message);
            }
        }
    }
}
