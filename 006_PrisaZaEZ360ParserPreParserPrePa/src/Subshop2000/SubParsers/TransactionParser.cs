/*
 * Assembles Subshop2000 transactions from separate XML tables (header, items, payments, cash
 * operations) that share a key built from store number, transaction date and transaction number.
 * Parse computes that key from a table's first row, finds or creates the matching
 * UnfinishedTransaction in the dictionary given to the constructor, and appends the table to the
 * transaction's RawData XML under the part this instance was built for. Once the entry reports
 * itself fully completed, missing sections are filled according to the transaction type and the
 * result goes to the result sender, together with any IDs waiting in the processedIds stack.
 * Static fields carry new-day detection across all instances.
 */
using PrisaZa.EZ360Parser.PreParser.PreParsers.Subshop2000.Utils;
using PrisaZa.BriteFen.Database;
using PrisaZa.BriteFen.Objects;
using PrisaZa.BriteFen.Objects.Locations;
using PrisaZa.BriteFen.Objects.Messages;
using PrisaZa.BriteFen.Objects.Parsers;
using PrisaZa.BriteFen.Objects.Transactions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Subshop2000.SubParsers
{
    /// <summary>
    /// Each instance parses only the part given as partType; parts of one transaction are joined
    /// only when the instances handling them are given the same unfinishedTransactions dictionary.
    /// </summary>
    class TransactionParser
        : SubParser
    {
        /// <summary>
        /// Keyed by CreateTransactionId output. Nothing here removes entries: a sent entry stays
        /// with IsSent set, which is how Parse rejects later parts for the same key as duplicates.
        /// </summary>
        protected readonly IDictionary<long, UnfinishedTransaction> unfinishedTransactions;
        protected readonly TransactionPart partType;

        /// <summary>
        /// Static, so shared by every TransactionParser and subclass instance. GetTransactionType
        /// sets startedNewDay when an STR-NEW-DAY record has a date later than lastNewDayDate, and
        /// Parse clears it after raising OnBeginNewDay.
        /// </summary>
        protected static bool startedNewDay;
        protected static DateTime lastNewDayDate;
        /// <summary>
        /// Written by TransactionSummaryParser.GetDatesToSummary; not read in this file.
        /// </summary>
        protected static DateTime lastSummaryDate;

        protected const string TRANSACTION_MESSAGE_HEADER = "Transaction";

        public TransactionParser(TransactionPart partType, IDictionary<long, UnfinishedTransaction> unfinishedTransactions,
            INotifyPreParser preparserNotifier, IPreParserResultSender preparserResultSender,
            ParserType parserType, Repository repository, Location location, Stack<long> processedIds)
            : base(preparserNotifier, preparserResultSender, parserType, repository, location, processedIds)
        {
            this.partType = partType;
            this.unfinishedTransactions = unfinishedTransactions;
        }

        /// <summary>
        /// RawData starts as a bare Transaction element from CreateXmlHeader; every later section
        /// or attribute is added by re-parsing that string and writing it back.
        /// </summary>
        protected virtual Transaction CreateTransaction(Message message, XElement transactionPartTable)
        {
            Transaction transaction = new Transaction();

            transaction.Location = this.location;
            transaction.Checksum = message.Checksum;
            transaction.Utc = (long)location.UTC;
            transaction.LocalTime = GetMessageControllerDate(transactionPartTable, message);

            transaction.RawData = xmlHelper.XmlToString(xmlHelper.CreateXmlHeader(TransactionParser.TRANSACTION_MESSAGE_HEADER));
            transaction.RawDataID = message.ID;
            transaction.IsNew = true;
            transaction.UtcTime = message.UtcTime;

            return transaction;
        }

        /// <summary>
        /// Cash-in, cash-drop and paid-out entries get Items and Payments attached with a null
        /// table. An entry whose Status is exactly HEADER is sent only for UNDEFINED, PAIDIN,
        /// NOSALE or VOID, after the same two attachments, so a cash entry with Status HEADER gets
        /// the sections but is not sent; any other status is sent as it is. These attachments use
        /// the Transaction overload of ParseTransactionPart, so Status does not change.
        /// </summary>
        protected void ProcessUnfinishedTransaction(long id, Message message)
        {
            // The indexer throws KeyNotFoundException for an absent id; Parse calls this only
            // after the key was added.
            UnfinishedTransaction unfinishedTransaction = unfinishedTransactions[id];
            if (unfinishedTransaction.Transaction.Type == TransactionType.PAIDOUT
               || unfinishedTransaction.Transaction.Type == TransactionType.CASHDROP
               || unfinishedTransaction.Transaction.Type == TransactionType.CASHIN)
            {
                ParseTransactionPart(TransactionPart.ITEMS, unfinishedTransaction.Transaction, null, message);
                ParseTransactionPart(TransactionPart.PAYMENTS, unfinishedTransaction.Transaction, null, message);
            }
            if (unfinishedTransaction.Status.Equals(TransactionPart.HEADER))
            {
                switch (unfinishedTransaction.Transaction.Type)
                {
                    case TransactionType.UNDEFINED:
                    case TransactionType.PAIDIN:
                    case TransactionType.NOSALE:
                    case TransactionType.VOID:
                        ParseTransactionPart(TransactionPart.ITEMS, unfinishedTransaction.Transaction, null, message);
                        ParseTransactionPart(TransactionPart.PAYMENTS, unfinishedTransaction.Transaction, null, message);
                        OnSendTransaction(id, unfinishedTransaction.Transaction, unfinishedTransaction.MessageIds.ToArray<long>());
                        break;
                }
            }
            else
            {
                OnSendTransaction(id, unfinishedTransaction.Transaction, unfinishedTransaction.MessageIds.ToArray<long>());
            }
        }

        /// <summary>
        /// Merges the IDs waiting in processedIds (ParseTransactionSummary pushes its message IDs
        /// there) with this transaction's message IDs, dropping repeats, so the waiting IDs go out
        /// with whichever transaction is sent next. The stack is then emptied so they are reported
        /// once.
        /// </summary>
        protected virtual void OnSendTransaction(long id, Transaction transaction, long[] ids)
        {
            List<long> realIds = processedIds.ToList();
            realIds.AddRange(ids);

            // RawData must be well-formed XML at this point; XElement.Parse throws XmlException
            // otherwise.
            XElement transactionNode = XElement.Parse(transaction.RawData, LoadOptions.None);
            
            preparserResultSender.OnSendTransaction(transaction, transactionNode, realIds.Distinct().ToArray<long>());

            unfinishedTransactions[id].IsSent = true;
            processedIds.Clear();
        }

        /// <summary>
        /// HEADER goes through the virtual ParseTransactionHeader; the other parts wrap the table
        /// under a container and element name pair and append it to RawData through AttachTo.
        /// CASHDROP, CASHIN and PAIDOUT all land in the same CashOperations container. Any other
        /// value, including combined flags, throws NotImplementedException. Status is not touched
        /// here; the UnfinishedTransaction overload does that.
        /// </summary>
        protected void ParseTransactionPart(TransactionPart part, Transaction transaction, XElement transactionPartTable, Message message)
        {
            ITransmissionAggregator transmissionAggregator = null;
            switch (part)
            {
                case TransactionPart.HEADER:
                    transmissionAggregator = new TransmissionAggregator("Headers", "Header");
                    ParseTransactionHeader(transmissionAggregator, transaction, transactionPartTable, message);
                    break;
                case TransactionPart.ITEMS:
                    transmissionAggregator = new TransmissionAggregator("Items", "Item");
                    transaction.RawData = transmissionAggregator.AttachTo(transaction.RawData, transactionPartTable);
                    break;
                case TransactionPart.PAYMENTS:
                    transmissionAggregator = new TransmissionAggregator("Payments", "Payment");
                    transaction.RawData = transmissionAggregator.AttachTo(transaction.RawData, transactionPartTable);
                    break;
                case TransactionPart.CASHDROP:
                    transmissionAggregator = new TransmissionAggregator("CashOperations", "CashOperation");
                    transaction.RawData = transmissionAggregator.AttachTo(transaction.RawData, transactionPartTable);
                    break;
                case TransactionPart.CASHIN:
                    transmissionAggregator = new TransmissionAggregator("CashOperations", "CashOperation");
                    transaction.RawData = transmissionAggregator.AttachTo(transaction.RawData, transactionPartTable);
                    break;
                case TransactionPart.PAIDOUT:
                    transmissionAggregator = new TransmissionAggregator("CashOperations", "CashOperation");
                    transaction.RawData = transmissionAggregator.AttachTo(transaction.RawData, transactionPartTable);
                    break;
                default:
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// trtype "s" and "a" both give SALE, while "n" is split further by the comment field. An
        /// STR-NEW-DAY comment counts as CASHIN and may also flag a new day. Unknown comments raise
        /// a warning, unknown trtype values only an information message, and both leave UNDEFINED.
        /// Comparisons are exact and case-sensitive apart from the Contains checks.
        /// </summary>
        protected TransactionType GetTransactionType(XElement transactionHeader, Message message)
        {
            TransactionType transactionType = TransactionType.UNDEFINED;
            string type = xmlHelper.GetElementFromXml(transactionHeader, "trtype");
            if (type.Equals("s"))
            {
                transactionType = TransactionType.SALE;
            }
            else if (type.Equals("n"))
            {
                string comment = xmlHelper.GetElementFromXml(transactionHeader, "comment");
                if (comment.Equals("CASH-IN"))
                {
                    transactionType = TransactionType.CASHIN;
                }
                else if (comment.Equals("CASH-DROP"))
                {
                    transactionType = TransactionType.CASHDROP;
                }
                else if (comment.Equals("PAIDOUT"))
                {
                    transactionType = TransactionType.PAIDOUT;
                }
                else if (comment.Equals("NO-SALE") || comment.Equals("NOSALE") || comment.Contains("NO-SALE:"))
                {
                    transactionType = TransactionType.NOSALE;
                }
                else if (comment.Contains("STR-NEW-DAY"))
                {
                    transactionType = TransactionType.CASHIN;
                    // Only a strictly later calendar day sets the flag, so repeated STR-NEW-DAY
                    // records for one day raise OnBeginNewDay once while the static fields keep
                    // their values.
                    DateTime transactionDate = CreateTransactionDate(transactionHeader, message);
                    if (transactionDate.Date > lastNewDayDate)
                    {
                        lastNewDayDate = transactionDate.Date;
                        startedNewDay = true;
                    }
                }
                else
                {
                    preparserNotifier.OnWarning(String.Format("Discovered new transaction type : {0}", comment));
                }
            }
            else if (type.Equals("a"))
            {
                transactionType = TransactionType.SALE;
            }
            else
            {
                preparserNotifier.OnInformation(String.Format("Discovered new transaction type : {0}", type));
            }
            return transactionType;
        }

        private void SetTransactionType(Transaction transaction, TransactionType type)
        {
            XElement transactionNode = XElement.Parse(transaction.RawData, LoadOptions.None);
            xmlHelper.AddAttribute(transactionNode, "type", type.ToString());
            transaction.RawData = xmlHelper.XmlToString(transactionNode);
            transaction.Type = type;
        }

        /// <summary>
        /// Copies received_on and sent_on from the table's attributes onto the Transaction root
        /// together with the current Type, so Type must be set before this runs, as
        /// ParseTransactionHeader does.
        /// </summary>
        protected void SetTransactionSectionAttributes(Transaction transaction, XElement transactionHeaderTable)
        {
            XElement transactionNode = XElement.Parse(transaction.RawData, LoadOptions.None);
            string received_on = xmlHelper.GetAttributeFromXml(transactionHeaderTable, "received_on");
            string sent_on = xmlHelper.GetAttributeFromXml(transactionHeaderTable, "sent_on");
            xmlHelper.AddAttribute(transactionNode, "type", transaction.Type.ToString());
            xmlHelper.AddAttribute(transactionNode, "received_on", received_on);
            xmlHelper.AddAttribute(transactionNode, "sent_on", sent_on);
            transaction.RawData = xmlHelper.XmlToString(transactionNode);
        }

        /// <summary>
        /// A null table is ignored. The first child node must be the header row element; the cast
        /// throws InvalidCastException if it is a text node. The register is looked up by the
        /// number GetRegisterNumber reads from that row.
        /// </summary>
        protected virtual void ParseTransactionHeader(ITransmissionAggregator transmissionAggregator, Transaction transaction, XElement transactionHeaderTable, Message message)
        {
            if (transactionHeaderTable != null)
            {
                XElement transactionHeader = (XElement)transactionHeaderTable.FirstNode;
                transaction.Type = GetTransactionType(transactionHeader, message);
                transaction.NumberRaw = transactionHeader.Element("transN").Value;
                transaction.Register = SearchEngine.SearchRegister(ParserType.SUBSHOP2000, repository.Registers.Values, GetRegisterNumber(transactionHeader), SearchBy.NUMBER, this.location);
                SetTransactionSectionAttributes(transaction, transactionHeaderTable);
                transaction.RawData = transmissionAggregator.AttachTo(transaction.RawData, transactionHeaderTable);
            }
        }

        /// <summary>
        /// Returns null for an unknown key. A key that is present with a null value is treated as
        /// duplicate data: the message status is set and a warning raised, but null is still
        /// returned.
        /// </summary>
        private UnfinishedTransaction GetUnfinishedTransaction(long id, Message message)
        {
            UnfinishedTransaction unfinished = null;
            if (unfinishedTransactions.ContainsKey(id))
            {
                unfinished = unfinishedTransactions[id];
                if (unfinished == null)
                {
                    message.Status = MessageStatus.PREPARSER_ERROR_DUPLICATE_DATA;
                    preparserNotifier.OnWarning(String.Format("{0} Duplicate found: (MessageID={1}).", parserType, message.ID));
                }
            }
            return unfinished;
        }

        /// <summary>
        /// Steps: key from the first row, store number included; find or create the entry; reject
        /// it if already sent; attach this instance's part and record it; raise OnBeginNewDay if
        /// the header parse flagged one; send when IsFullyCompleted. A missing first row or a key
        /// of -1 marks the message as invalid input and stops.
        /// </summary>
        public override void Parse(Message message, XElement tableBody)
        {
            // FirstNode is null for an empty table; a first node that is not an element makes the
            // cast throw.
            XElement headerRow = (XElement)tableBody.FirstNode;
            if (headerRow != null)
            {
                long transactionId = CreateTransactionId(headerRow, message, true);

                // -1 comes from CreateTransactionId when the date cannot be built; it has already
                // set the status and warned, and the else branch warns again.
                if (transactionId > -1)
                {
                    UnfinishedTransaction unfinished = GetUnfinishedTransaction(transactionId, message);
                    if (unfinished == null)
                    {
                        unfinished = new UnfinishedTransaction(CreateTransaction(message, tableBody));
                        unfinishedTransactions.Add(transactionId, unfinished);
                    }
                    else
                    {
                        // Parts arriving after the transaction was sent are reported as duplicates
                        // and not attached.
                        if (unfinished.IsSent)
                        {
                            message.Status = MessageStatus.PREPARSER_ERROR_DUPLICATE_DATA;
                            preparserNotifier.OnWarning(String.Format("{0} Duplicate found (MessageID={1}).", parserType, message.ID));
                            return;
                        }
                    }

                    // The public overload is used so the entry's Status records this part, which
                    // IsFullyCompleted below depends on.
                    ParseTransactionPart(partType, unfinished, tableBody, message);

                    // Checked after the part is parsed because GetTransactionType, reached through
                    // the header parse, is what sets the flag.
                    if (startedNewDay)
                    {
                        preparserNotifier.OnBeginNewDay();
                        startedNewDay = false;
                    }

                    if (unfinished.IsFullyCompleted())
                    {
                        ProcessUnfinishedTransaction(transactionId, message);
                    }
                }
                else
                {
                    message.Status = MessageStatus.PREPARSER_ERROR_INVAILD_INPUT_DATA;
                    preparserNotifier.OnWarning(String.Format("{0} Couldn't create unique key for transaction (MessageID={1}).",
                        parserType, message.ID));
                }
            }
            else
            {
                message.Status = MessageStatus.PREPARSER_ERROR_INVAILD_INPUT_DATA;
                preparserNotifier.OnWarning(String.Format("{0} Xml doesn't have any nodes (MessageID={1}).", parserType, message.ID));
            }
        }

        /// <summary>
        /// Same as the Transaction overload plus ChangeStatus with the part and message ID; only
        /// this overload moves Status, which ProcessUnfinishedTransaction and IsFullyCompleted
        /// read.
        /// </summary>
        public void ParseTransactionPart(TransactionPart part, UnfinishedTransaction unfinishedTransaction, XElement transactionPartTable, Message message)
        {
            ParseTransactionPart(part, unfinishedTransaction.Transaction, transactionPartTable, message);
            unfinishedTransaction.ChangeStatus(part, message.ID);
        }

        /// <summary>
        /// True when the table's rows belong to more than one key, store number included: the first
        /// row's key is compared with each row and the loop stops at the first difference. Null or
        /// empty tables give false. Example: keys A, A, B give true at the third row; A, A gives
        /// false.
        /// </summary>
        public bool IsTransactionPaymentSummary(XElement tableNode, Message message)
        {
            bool result = false;
            if (tableNode != null)
            {
                IEnumerable<XElement> rows = tableNode.Elements();
                if (rows.Any())
                {
                    long firstId = CreateTransactionId(rows.First(), message, true);
                    foreach (XElement row in tableNode.Elements())
                    {
                        if (firstId != CreateTransactionId(row, message, true))
                        {
                            result = true;
                            break;
                        }
                    }
                }
            }
            else
            {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Month and day come from the dateField value, split as first/second/year, by comparing
        /// its first two fields as strings with the first field of the parent's received_on
        /// attribute and with that number minus one. The matching field becomes the month and the
        /// other the day; the checks run in the order written. Example: received_on first field 5
        /// gives "05" and "04", and both "05/17/x" and "17/05/x" yield month 5, day 17. With no
        /// match month and day stay 0 and the DateTime constructor throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public static DateTime CreateTransactionDate(XElement transactionPartRow, Message message, string dateField = "tdate")
        {
            XmlHelper xmlHelper = new XmlHelper();

            XElement body = transactionPartRow.Parent;
            string[] received = xmlHelper.GetAttributeFromXml(body, "received_on").Split('/');
            string currentDay = received[0];
            currentDay = currentDay.PadLeft(2, '0');
            // A first field of 1 yields "00" here.
            string previousDay = (Convert.ToInt32(currentDay) - 1).ToString().PadLeft(2, '0');

            string[] transactionDate = xmlHelper.GetElementFromXml(transactionPartRow, dateField).Split('/');
            int year = Convert.ToInt32(transactionDate[2]);
            int month = 0;
            int day = 0;

            if (transactionDate[0] == currentDay)
            {
                month = Convert.ToInt32(transactionDate[0]);
                day = Convert.ToInt32(transactionDate[1]);
            }
            else if (transactionDate[1] == currentDay)
            {
                month = Convert.ToInt32(transactionDate[1]);
                day = Convert.ToInt32(transactionDate[0]);
            }
            else if (transactionDate[0] == previousDay)
            {
                month = Convert.ToInt32(transactionDate[0]);
                day = Convert.ToInt32(transactionDate[1]);
            }
            else if (transactionDate[1] == previousDay)
            {
                month = Convert.ToInt32(transactionDate[1]);
                day = Convert.ToInt32(transactionDate[0]);
            }

            int hour = 0;
            int minute = 0;
            int second = 0;
            // Without a tim value the time stays at midnight; a present value must have three
            // colon-separated parts.
            string time = xmlHelper.GetElementFromXml(transactionPartRow, "tim");
            if (time != null)
            {
                string[] timeStamp = time.Split(':');
                hour = Convert.ToInt32(timeStamp[0]);
                minute = Convert.ToInt32(timeStamp[1]);
                second = Convert.ToInt32(timeStamp[2]);
            }

            // Sets year to the local clock's current year, so the parsed year only has to be a
            // valid integer.
            year += (DateTime.Now.Year - year);

            return new DateTime(year, month, day, hour, minute, second);
        }

        /// <summary>
        /// Returns -1 only when CreateTransactionDate throws, after marking the message invalid.
        /// transN and storeN are converted outside the try, so a non-numeric value throws
        /// FormatException to the caller instead.
        /// </summary>
        public long CreateTransactionId(XElement body, Message message, bool useStoreNumber)
        {
            long key = -1;

            long transactionNumber = Convert.ToInt64(xmlHelper.GetElementFromXml(body, "transN"));
            long? storeId = useStoreNumber ? Convert.ToInt64(xmlHelper.GetElementFromXml(body, "storeN")) : (long?)null;
            DateTime transactionDate = default(DateTime);

            try
            {
                transactionDate = CreateTransactionDate(body, message);
            }
            catch (Exception)
            {
                message.Status = MessageStatus.PREPARSER_ERROR_INVAILD_INPUT_DATA;
                preparserNotifier.OnWarning(String.Format("{0} Xml has invalid date format (MessageID={1}).", parserType, message.ID));
                key = -1;
                return key;
            }

            key = CreateTransactionId(storeId, transactionNumber, transactionDate);
            return key;
        }

        /// <summary>
        /// Builds the key as decimal digits: store number padded to 5, date as yyyyMMdd,
        /// transaction number padded to 4; the time of day is ignored and a null store adds
        /// nothing. Example: store 12, number 7 gives 00012, the eight date digits, then 0007, a
        /// 17-digit number whose leading zeros vanish in the long; without a store it has 12
        /// digits. Padding never truncates, so longer numbers lengthen the key, and past the long
        /// range Convert.ToInt64 throws OverflowException.
        /// </summary>
        public long CreateTransactionId(long? storeId, long transactionNumber, DateTime dateTime)
        {
            StringBuilder sb = new StringBuilder();
            return Convert.ToInt64(
                sb.Append(storeId != null ? storeId.ToString().PadLeft(5, '0') : null)
                  .Append(dateTime.ToString("yyyyMMdd")).Append(transactionNumber.ToString().PadLeft(4, '0')).ToString());
        }
    }
}
