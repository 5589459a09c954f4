/*
 * Handles summary tables that list headers, items and payments for many transactions at once.
 * Parse stores each incoming part in a TransactionSummaryHolder until it reports itself complete;
 * ParseTransactionSummary then groups each part's rows by a store-less transaction key from a
 * start date on, builds or completes UnfinishedTransaction entries in the dictionary given to the
 * constructor, and sends those that can be sent. Summary groups are keyed without the store number
 * while the dictionary uses keys with it, so both keys are computed for each header. After a pass
 * the holder's message IDs are queued in processedIds and the holder is reset.
 */
using PrisaZa.EZ360Parser.PreParser.PreParsers.Subshop2000.Utils;
using PrisaZa.BriteFen.Objects;
using PrisaZa.BriteFen.Objects.Locations;
using PrisaZa.BriteFen.Objects.Messages;
using PrisaZa.BriteFen.Objects.Parsers;
using PrisaZa.BriteFen.Objects.Transactions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Subshop2000.SubParsers
{
    class TransactionSummaryParser
    : TransactionParser
    {
        private TransactionDetailsHolder transactionItemsHolder;
        private TransactionSummaryHolder transactionSummaryHolder;

        public TransactionSummaryParser(TransactionDetailsHolder transactionItemsHolder, TransactionPart partType, IDictionary<long, UnfinishedTransaction> unfinishedTransactions,
           TransactionSummaryHolder transactionSummaryHolder, INotifyPreParser preparserNotifier, IPreParserResultSender preparserResultSender, ParserType parserType,
           Repository repository, Location location, Stack<long> processedIds)
            : base(partType, unfinishedTransactions, preparserNotifier, preparserResultSender, parserType, repository, location, processedIds)
        {
            this.transactionSummaryHolder = transactionSummaryHolder;
            this.transactionItemsHolder = transactionItemsHolder;
        }

        /// <summary>
        /// Sent entries are left in the dictionary as they are. A header-only cash operation gets
        /// empty sections but is not sent, so it waits for later parts.
        /// </summary>
        private void ProcessUnfinishedTransaction(long id, Message message)
        {
            UnfinishedTransaction unfinishedTransaction = unfinishedTransactions[id];

            Transaction transaction = unfinishedTransaction.Transaction;

            // The early return keeps a transaction that appears again in a later summary from
            // being sent twice.
            if (unfinishedTransaction.IsSent)
            {
                return;
            }
            else
            {
                if (unfinishedTransaction.IsFullyCompleted())
                {
                    OnSendTransaction(id, transaction, unfinishedTransaction.MessageIds.ToArray<long>());
                }
                else
                {
                    // Status must be exactly HEADER plus ITEMS; Payments are attached with a null
                    // table and the transaction is sent without them.
                    if (unfinishedTransaction.Status.Equals((TransactionPart.HEADER | TransactionPart.ITEMS)))
                    {
                        ParseTransactionPart(TransactionPart.PAYMENTS, transaction, null, message);
                        OnSendTransaction(id, transaction, unfinishedTransaction.MessageIds.ToArray<long>());
                    }
                    else
                    {
                        // Only SALE, UNDEFINED, NOSALE and VOID are sent here; PAIDIN falls into
                        // the default branch with the cash types. Statuses matched by no branch,
                        // such as ITEMS alone, are left untouched.
                        if (unfinishedTransaction.Status.Equals(TransactionPart.HEADER))
                        {
                            switch (transaction.Type)
                            {
                                case TransactionType.SALE:
                                case TransactionType.UNDEFINED:
                                case TransactionType.NOSALE:
                                case TransactionType.VOID:
                                    ParseTransactionPart(TransactionPart.ITEMS, transaction, null, message);
                                    ParseTransactionPart(TransactionPart.PAYMENTS, transaction, null, message);
                                    OnSendTransaction(id, transaction, unfinishedTransaction.MessageIds.ToArray<long>());

                                    break;
                                default:
                                    ParseTransactionPart(TransactionPart.ITEMS, transaction, null, message);
                                    ParseTransactionPart(TransactionPart.PAYMENTS, transaction, null, message);
                                    break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// minId is the store-less key for the date with transaction number 0, that is yyyyMMdd
        /// followed by 0000, so a row is kept only if its key is greater: any number above 0 on
        /// that date, or any later date. Rows from earlier dates are dropped and there is no upper
        /// bound.
        /// </summary>
        private IDictionary<long, XElement> GetSummaryForDate(TransactionPart summaryPart, DateTime date, Message message)
        {
            XElement summary = transactionSummaryHolder.GetSummaryPart(summaryPart);
            long minId = CreateTransactionId(null, 0, date);
            return GroupSummaryElementsById(summary, minId, message);
        }

        /// <summary>
        /// Each key gets a container made by CreateXmlHeader from the table, holding all rows with
        /// that key in order. Rows whose key is -1 fall below the positive minId and are skipped.
        /// XContainer.Add copies a row that already has a parent, so the source table stays intact
        /// and the copy's Parent is the container, where CreateTransactionDate later reads
        /// received_on.
        /// </summary>
        private IDictionary<long, XElement> GroupSummaryElementsById(XElement transactionSummaryTable, long minId, Message message)
        {
            IDictionary<long, XElement> transactionSummary = new Dictionary<long, XElement>();
            foreach (XElement row in transactionSummaryTable.Elements())
            {
                long id = CreateTransactionId(row, message, false);
                if (id > minId)
                {
                    if (transactionSummary.ContainsKey(id))
                    {
                        transactionSummary[id].Add(row);
                    }
                    else
                    {
                        XElement node = xmlHelper.CreateXmlHeader(transactionSummaryTable);
                        transactionSummary.Add(id, node);
                        transactionSummary[id].Add(row);
                    }
                }
            }
            return transactionSummary;
        }

        /// <summary>
        /// Builds a new entry from one header row plus any items and payments grouped under the
        /// same store-less key, using the public ParseTransactionPart so Status reflects exactly
        /// the parts found. The header row is placed into a fresh container (copied again, since it
        /// already has a parent) so ParseTransactionHeader gets a table with attributes and the row
        /// as first node.
        /// </summary>
        private UnfinishedTransaction CreateUnfinishedTransactionFromSummary(XElement headerRow, IDictionary<long, XElement> itemsSummary,
            IDictionary<long, XElement> paymentsSummary, Message message)
        {
            XElement body = headerRow.Parent;

            UnfinishedTransaction unfinishedTransaction = new UnfinishedTransaction(CreateTransaction(message, body));

            // Store-less key, matching the summary dictionaries; ParseTransactionSummary keys the
            // entry itself with the store number.
            long id = CreateTransactionId(headerRow, message, false);

            XElement headerNode = xmlHelper.CreateXmlHeader(body);
            headerNode.Add(headerRow);
            ParseTransactionPart(TransactionPart.HEADER, unfinishedTransaction, headerNode, message);
            if (itemsSummary.ContainsKey(id))
            {
                ParseTransactionPart(TransactionPart.ITEMS, unfinishedTransaction, itemsSummary[id], message);
            }
            if (paymentsSummary.ContainsKey(id))
            {
                ParseTransactionPart(TransactionPart.PAYMENTS, unfinishedTransaction, paymentsSummary[id], message);
            }

            return unfinishedTransaction;
        }

        /// <summary>
        /// Records the date of the newest summary header. The date of the oldest unfinished
        /// transaction is returned, or with none that newest header date.
        /// </summary>
        private DateTime[] GetDatesToSummary(Message message)
        {
            // Last throws InvalidOperationException when the header part has no rows; this runs
            // outside the per-header try in ParseTransactionSummary.
            XElement header = transactionSummaryHolder.GetSummaryPart(TransactionPart.HEADER).Elements().Last();
            lastSummaryDate = CreateTransactionDate(header, message);
            // Min runs over every key in unfinishedTransactions, including entries already sent,
            // since nothing here removes them.
            DateTime fromDate = unfinishedTransactions.Any() ? unfinishedTransactions.Keys.Min(key => GetDateFromUniqueKey(key)) : lastSummaryDate;

            return new DateTime[] { fromDate };
        }

        /// <summary>
        /// Fills in only the parts that are missing for each known status combination.
        /// </summary>
        private void CompleteTransactionFromSummary(long summaryKey, UnfinishedTransaction unfinishedTransaction, Message message,
            IDictionary<long, XElement> headersSummary, IDictionary<long, XElement> itemsSummary, IDictionary<long, XElement> paymentsSummary)
        {
            // Statuses are compared exactly, so each branch handles one combination; a full status
            // or one not listed changes nothing. Lookups use the store-less summary key, and parts
            // absent from the summary stay missing.
            if (unfinishedTransaction.Status == (TransactionPart.HEADER | TransactionPart.ITEMS))
            {
                if (paymentsSummary.ContainsKey(summaryKey))
                {
                    ParseTransactionPart(TransactionPart.PAYMENTS, unfinishedTransaction, paymentsSummary[summaryKey], message);
                }
            }
            else if (unfinishedTransaction.Status == (TransactionPart.PAYMENTS | TransactionPart.ITEMS))
            {
                if (headersSummary.ContainsKey(summaryKey))
                {
                    ParseTransactionPart(TransactionPart.HEADER, unfinishedTransaction, headersSummary[summaryKey], message);
                }
            }
            else if (unfinishedTransaction.Status == (TransactionPart.HEADER | TransactionPart.PAYMENTS))
            {
                if (itemsSummary.ContainsKey(summaryKey))
                {
                    ParseTransactionPart(TransactionPart.ITEMS, unfinishedTransaction, itemsSummary[summaryKey], message);
                }
            }
            else if (unfinishedTransaction.Status == TransactionPart.ITEMS)
            {
                if (headersSummary.ContainsKey(summaryKey))
                {
                    ParseTransactionPart(TransactionPart.HEADER, unfinishedTransaction, headersSummary[summaryKey], message);
                }
                if (paymentsSummary.ContainsKey(summaryKey))
                {
                    ParseTransactionPart(TransactionPart.PAYMENTS, unfinishedTransaction, paymentsSummary[summaryKey], message);
                }
            }
            else if (unfinishedTransaction.Status == TransactionPart.PAYMENTS)
            {
                if (headersSummary.ContainsKey(summaryKey))
                {
                    ParseTransactionPart(TransactionPart.HEADER, unfinishedTransaction, headersSummary[summaryKey], message);
                }
                if (itemsSummary.ContainsKey(summaryKey))
                {
                    ParseTransactionPart(TransactionPart.ITEMS, unfinishedTransaction, itemsSummary[summaryKey], message);
                }
            }
            else if (unfinishedTransaction.Status == TransactionPart.HEADER)
            {
                if (itemsSummary.ContainsKey(summaryKey))
                {
                    ParseTransactionPart(TransactionPart.ITEMS, unfinishedTransaction, itemsSummary[summaryKey], message);
                }
                if (paymentsSummary.ContainsKey(summaryKey))
                {
                    ParseTransactionPart(TransactionPart.PAYMENTS, unfinishedTransaction, paymentsSummary[summaryKey], message);
                }
            }
        }

        /// <summary>
        /// All three parts are grouped for the date before any header is handled, so items and
        /// payments can be matched to headers by key. Each header runs in its own try: a failure
        /// logs a warning and the loop moves on, leaving that entry as it was when the failure
        /// happened.
        /// </summary>
        private void ParseTransactionSummary(Message message)
        {
            foreach (DateTime summaryDate in GetDatesToSummary(message))
            {
                IDictionary<long, XElement> headersSummary = GetSummaryForDate(TransactionPart.HEADER, summaryDate, message);
                IDictionary<long, XElement> itemsSummary = GetSummaryForDate(TransactionPart.ITEMS, summaryDate, message);
                IDictionary<long, XElement> paymentsSummary = GetSummaryForDate(TransactionPart.PAYMENTS, summaryDate, message);

                foreach (KeyValuePair<long, XElement> header in headersSummary)
                {
                    try
                    {
                        XElement headerRow = (XElement)header.Value.FirstNode;
                        // Recomputed with the store number from the copied row; this is the
                        // dictionary key, while header.Key is the store-less summary key.
                        long id = CreateTransactionId(headerRow, message, true);
                        if (!unfinishedTransactions.ContainsKey(id))
                        {
                            UnfinishedTransaction unfinishedTransaction = CreateUnfinishedTransactionFromSummary(headerRow, itemsSummary, paymentsSummary, message);
                            unfinishedTransactions.Add(id, unfinishedTransaction);
                        }
                        else
                        {
                            if (!unfinishedTransactions[id].IsFullyCompleted())
                            {
                                CompleteTransactionFromSummary(header.Key, unfinishedTransactions[id], message, headersSummary, itemsSummary, paymentsSummary);
                            }
                        }
                        // Runs for new and existing entries alike; inside this class the call
                        // binds to the private ProcessUnfinishedTransaction, not the base one.
                        ProcessUnfinishedTransaction(id, message);
                    }
                    catch (Exception)
                    {
                        preparserNotifier.OnWarning(String.Format("{0} Error occured while parsing transaction summary: (MessageID={1}).",
                            parserType, message.ID));
                    }
                }
            }
            // The IDs are not sent here; the base OnSendTransaction merges and clears processedIds
            // on its next send, and this class's override does not read the stack.
            foreach (long id in transactionSummaryHolder.Ids)
            {
                processedIds.Push(id);
            }
            // Reset runs even when some headers failed, so the next Parse starts collecting a new
            // summary.
            transactionSummaryHolder.Reset();
        }

        /// <summary>
        /// Same steps as the base version plus TransactionDate from tdate and UtcTime. UtcTime is
        /// the sdate field's time shifted by the gap between the local clock and the time parsed
        /// from the table's sent_on attribute, measured first. Example: sent_on parsing to 10:00
        /// while the clock reads 10:05 adds five minutes to the sdate time.
        /// </summary>
        protected override void ParseTransactionHeader(ITransmissionAggregator transmissionAggregator, Transaction transaction, XElement transactionHeaderTable, Message message)
        {
            if (transactionHeaderTable != null)
            {
                XElement transactionHeader = (XElement)transactionHeaderTable.FirstNode;
                string clientTimestamp = xmlHelper.GetAttributeFromXml(transactionHeaderTable, "sent_on");
                DateTime transactionTime = GetDateTimeFromHeader(clientTimestamp);
                TimeSpan offset = DateTime.Now - transactionTime;
                transaction.Type = GetTransactionType(transactionHeader, message);
                transaction.NumberRaw = transactionHeader.Element("transN").Value;
                transaction.Register = SearchEngine.SearchRegister(ParserType.SUBSHOP2000, repository.Registers.Values, GetRegisterNumber(transactionHeader), SearchBy.NUMBER, this.location);
                transaction.TransactionDate = CreateTransactionDate(transactionHeader, message);
                SetTransactionSectionAttributes(transaction, transactionHeaderTable);
                transaction.RawData = transmissionAggregator.AttachTo(transaction.RawData, transactionHeaderTable);

                // sdate goes through the same month and day matching against received_on as tdate
                // does.
                transaction.UtcTime = CreateTransactionDate(transactionHeader, message, "sdate");
                transaction.UtcTime = transaction.UtcTime.AddSeconds(offset.TotalSeconds);
            }
        }

        /// <summary>
        /// Every incoming part is stored; the summary is processed only once the holder reports
        /// completion, and the message of that last call is used for statuses and warnings
        /// throughout the pass.
        /// </summary>
        public override void Parse(Message message, XElement tableBody)
        {
            transactionSummaryHolder.AddSummaryPart(partType, tableBody, message);
            if (transactionSummaryHolder.IsCompleted())
            {
                ParseTransactionSummary(message);
            }
        }

        /// <summary>
        /// Unlike the base version, this ignores processedIds. The entry stays with IsSent set, so
        /// a later summary holding the same key does not send it again.
        /// </summary>
        protected override void OnSendTransaction(long id, Transaction transaction, long[] ids)
        {
            XElement transactionNode = XElement.Parse(transaction.RawData, LoadOptions.None);

            preparserResultSender.OnSendTransaction(transaction, transactionNode, ids.Distinct().ToArray<long>());
            // Callers pass only keys already present, so the indexer does not throw here.
            unfinishedTransactions[id].IsSent = true;
        }
    }
}
