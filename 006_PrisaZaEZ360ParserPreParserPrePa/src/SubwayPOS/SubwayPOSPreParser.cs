/*
 * Sorts a batch of Subway POS XML messages into transactions, time clocks, cash operations,
 * reports and unrecognized data, then sends each category through the shared parser event module.
 * Parse runs a fixed pipeline: it resets the category lists, checks and classifies each message by
 * the first child of its root, marks duplicate checksums, parses each category, and finally moves
 * messages still in PROCESSING to WAITING. The category lists are instance state rebuilt on every
 * Parse call, and the message Status field is how each step tells the next which messages to skip.
 * Every parse step only touches messages still in PROCESSING, so any error or duplicate status set
 * earlier keeps a message out of later steps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using PrisaZa.BriteFen.Objects;
using PrisaZa.BriteFen.Objects.CashOperations;
using PrisaZa.BriteFen.Objects.Logging;
using PrisaZa.BriteFen.Objects.Logging.Abstraction;
using PrisaZa.BriteFen.Objects.Messages;
using PrisaZa.BriteFen.Objects.Parsers;
using PrisaZa.BriteFen.Objects.Reports;
using PrisaZa.BriteFen.Objects.TimeClocks;
using PrisaZa.BriteFen.Objects.Transactions;
using PrisaZa.EZ360Parser.PreParser.Modules;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.SubwayPOS
{
    internal class SubwayPosPreParser : PreParser
    {
        /// <summary>
        /// Used only for the child-element lookups in SetTransactionNumber and SetTimeClockNumber;
        /// classification in RecognizeTransactionType compares local names and ignores namespaces.
        /// </summary>
        private static readonly XNamespace NS = "SubwayPOSDataAPI";

        private readonly ILogging logger = MainLogger.GetLogger;
        private readonly ParserEventModule parserEventModule;

        /// <summary>
        /// Each tuple keeps the transaction type chosen during classification, so
        /// ParseTransactionsByType can pick out one type at a time in the order ParseMessages
        /// requires.
        /// </summary>
        private IList<Tuple<TransactionType, Message>> transactions = new List<Tuple<TransactionType, Message>>();
        private IList<Message> timeClocks = new List<Message>();
        private IList<Message> cashOperations = new List<Message>();
        private IList<Message> reports = new List<Message>();
        /// <summary>
        /// Holds messages whose first child element matched none of the known names; they are
        /// forwarded as raw data rather than parsed.
        /// </summary>
        private IList<Message> unknownData = new List<Message>();

        internal SubwayPosPreParser(Repository repository, long processId) : base(repository, processId)
        {
            // Every parsed object leaves this class through this module's OnSend methods.
            parserEventModule = ParserEventModule.GetInstance();
        }

        public override ParserType ParserType => ParserType.SUBWAYPOS;

        /// <summary>
        /// Flag values combined with bitwise OR, one for each MessageType that
        /// RecognizeTransactionType can assign.
        /// </summary>
        protected override MessageType SupportedMessageTypes => MessageType.TRANSACTION | MessageType.CASH_OPERATION | MessageType.TIME_CLOCK | MessageType.DATA | MessageType.REPORT;

        #region PreParser interface implementation

        /// <summary>
        /// Intentionally empty; all work happens in Parse.
        /// </summary>
        public override void BeforeParse(IEnumerable<Message> messages)
        {
        }

        /// <summary>
        /// Steps must run in this order: classification fills the lists that duplicate detection
        /// and parsing read, and the status update must come last so it sees every error status set
        /// before it.
        /// </summary>
        public override void Parse(IEnumerable<Message> messages)
        {
            try
            {
                // Fresh lists are created so that messages from a previous batch are never parsed
                // again with this one.
                ClearMessagesRepository();
                PrepareMessages(messages);
                // Runs before ParseMessages so that messages marked as duplicates are no longer
                // PROCESSING and are skipped by every parse loop.
                ProcessDuplicates(messages);
                ParseMessages();
                // Only messages that no earlier step moved out of PROCESSING reach WAITING here.
                UpdateMessageStatuses(messages);
            }
            catch (Exception)
            {
                // An empty batch logs ID -1. When an exception lands here, UpdateMessageStatuses
                // is skipped and statuses stay as they were at the moment of failure.
                var message = messages.Any() ? messages.First() : null;
                logger.Error($"Error during parse set of messages (FirstMessageID = {message?.ID ?? -1})");
            }
        }

        public override void AfterParse(IEnumerable<Message> messages)
        {
        }

        #endregion

        /// <summary>
        /// New list instances are assigned rather than clearing the old ones, so nothing from the
        /// previous batch survives.
        /// </summary>
        private void ClearMessagesRepository()
        {
            transactions = new List<Tuple<TransactionType, Message>>();
            timeClocks = new List<Message>();
            cashOperations = new List<Message>();
            reports = new List<Message>();
            unknownData = new List<Message>();
        }

        private void ProcessDuplicates(IEnumerable<Message> messages)
        {
            // Duplicate detection only runs when at least one message was classified as a
            // transaction, but the grouping then covers every PROCESSING message in the batch,
            // whatever its category.
            if (transactions.Any())
            {
                // search for transaction duplicates
                var transactionDuplicates =
                    messages.Where(x => x.Status == MessageStatus.PROCESSING)
                        .GroupBy(y => y.Checksum)
                        .Where(z => z.Count() > 1)
                        .Select(k => new
                        {
                            Key = k.Key,
                            Count = k.Count()
                        });
                // Each entry is a checksum shared by more than one PROCESSING message, together
                // with how many share it.
                if (transactionDuplicates.Any())
                {
                    foreach (var duplicate in transactionDuplicates)
                    {
                        // For each duplicated checksum, the first Count - 1 messages carrying it,
                        // in enumeration order, are marked. For example, three messages with
                        // checksum X give Count 3, so two are marked
                        // PREPARSER_ERROR_DUPLICATE_DATA and one stays PROCESSING to be parsed.
                        messages.Where(m => m.Checksum == duplicate.Key)
                            .Take(duplicate.Count - 1)
                            .ForEach(m =>
                            {
                                m.Status = MessageStatus.PREPARSER_ERROR_DUPLICATE_DATA;
                                logger.Information($"Duplicate message (MessageID={m.ID})");
                            });
                    }
                }
            }
        }

        #region Parse messages

        private void RecognizeTransactionType(XElement element, Message message)
        {
            // LocalName drops the namespace and the upper-casing makes the match case-insensitive.
            // The later number lookup, however, needs the exact element name in the NS namespace,
            // so a differently cased element is classified here but then fails that lookup.
            switch (element.Name.LocalName.ToUpperInvariant())
            {
                case "ORDERSALE":
                    message.MessageType = MessageType.TRANSACTION;
                    transactions.Add(Tuple.Create(TransactionType.SALE, message));
                    break;
                case "ORDERREFUNDBYITEM":
                    message.MessageType = MessageType.TRANSACTION;
                    transactions.Add(Tuple.Create(TransactionType.REFUND, message));
                    break;
                case "ORDERVOID":
                    message.MessageType = MessageType.TRANSACTION;
                    transactions.Add(Tuple.Create(TransactionType.VOID, message));
                    break;
                case "ITEMCORRECTION":
                    message.MessageType = MessageType.TRANSACTION;
                    transactions.Add(Tuple.Create(TransactionType.ITEM_CORRECTION, message));
                    break;
                case "NOSALE":
                    message.MessageType = MessageType.TRANSACTION;
                    transactions.Add(Tuple.Create(TransactionType.NOSALE, message));
                    break;
                // Four waste and bread-credit element names, including their adjustment variants,
                // share the WASTE transaction type.
                case "ORDERWASTEBYITEM":
                case "ORDERWASTEBYITEMADJUSTMENT":
                case "ORDERBREADCREDIT":
                case "ORDERBREADCREDITADJUSTMENT":
                    message.MessageType = MessageType.TRANSACTION;
                    transactions.Add(Tuple.Create(TransactionType.WASTE, message));
                    break;
                case "USERCLOCKINGNEW":
                case "USERCLOCKINGADJUSTMENTNEW":
                case "USERCLOCKINGADJUSTMENTUPDATE":
                case "USERCLOCKINGADJUSTMENTDELETE":
                    message.MessageType = MessageType.TIME_CLOCK;
                    timeClocks.Add(message);
                    break;
                case "CONTROLSHEETDAILYREPORTDATA":
                case "CONTROLSHEETREPORTDATA":
                case "STOREWIDECASHREPORTDATA":
                case "WISRREPORTDATA":
                case "WEEKLYCLOCKINGSREPORTDATA":
                    message.MessageType = MessageType.REPORT;
                    reports.Add(message);
                    break;
                case "DRAWERCOUNTADJUSTMENTUPDATE":
                case "DRAWERCOUNTNEW":
                case "CASHDROPADJUSTMENTUPDATE":
                case "CASHDROPNEW":
                case "PAIDOUTNEW":
                case "PAIDOUTADJUSTMENTUPDATE":
                    message.MessageType = MessageType.CASH_OPERATION;
                    cashOperations.Add(message);
                    break;
                // Any name not listed falls through to DATA and is later forwarded as unsupported
                // raw data.
                default:
                    message.MessageType = MessageType.DATA;
                    unknownData.Add(message);
                    break;
            }
        }

        /// <summary>
        /// Checks each message in turn and stops at the first check that fails, setting an error
        /// status that keeps the message out of all later steps. Only messages that pass every
        /// check are classified into a list.
        /// </summary>
        private void PrepareMessages(IEnumerable<Message> messages)
        {
            foreach (var message in messages)
            {
                XElement body = null;

                try
                {
                    // A body that cannot be parsed, including a null body (XElement.Parse throws
                    // ArgumentNullException for null), is caught and reported as invalid XML.
                    body = XElement.Parse(message.Body);
                }
                catch (Exception)
                {
                    message.Status = MessageStatus.PREPARSER_ERROR_INVALID_XML;
                    logger.Error($"Invalid xml (MessageID={message.ID}).");
                    continue;
                }

                // The root's local name is compared case-insensitively and without its namespace;
                // any other root is rejected as not being output data.
                if (body.Name.LocalName.ToUpperInvariant() != "SUBWAYPOSTRANSACTION")
                {
                    message.Status = MessageStatus.PREPARSER_ERROR_NOT_OUTPUT_DATA;
                    logger.Warning($"Not output data <{body.Name}> (MessageID={message.ID}).");
                    continue;
                }

                // The first child element is null when the root has no child elements. Only that
                // case is reported here.
                var content = body.Elements().FirstOrDefault();
                if (content == null)
                {
                    message.Status = MessageStatus.PREPARSER_ERROR_NOT_SUPPORTED_DATA;
                    logger.Warning($"Not supported data (element is null) (MessageID={message.ID}).");
                    continue;
                }

                // if everything is OK, recognize transaction type
                this.RecognizeTransactionType(content, message);
            }

            // Cash operation and report counts are not included in this summary line.
            logger.Information($"transactions={transactions.Count}, time clocks={timeClocks.Count}, " +
                               $"unknown data={unknownData.Count}");
        }

        /// <summary>
        /// Messages already set to a duplicate, invalid-input or not-supported status keep that
        /// status; only those still PROCESSING change.
        /// </summary>
        private void UpdateMessageStatuses(IEnumerable<Message> messages)
        {
            // set Waiting status for all transactions with New status
            messages
                .Where(m => m.Status == MessageStatus.PROCESSING)
                .ForEach(m => m.Status = MessageStatus.WAITING);
        }

        /// <summary>
        /// Parses only the transactions of one type that are still PROCESSING. A failure in one
        /// message is logged and the loop moves on to the next.
        /// </summary>
        private void ParseTransactionsByType(TransactionType transactionType)
        {
            try
            {
                // The Any check only prevents an empty loop; the Where below re-reads each Status
                // lazily while iterating.
                if (transactions.Any(t => t.Item1 == transactionType && t.Item2.Status == MessageStatus.PROCESSING))
                {
                    var filteredTransactions = transactions
                        .Where(t => t.Item1 == transactionType && t.Item2.Status == MessageStatus.PROCESSING);

                    foreach (var transaction in filteredTransactions)
                    {
                        try
                        {
                            // If this throws, the message's status is not changed, so it stays
                            // PROCESSING and ends up WAITING in UpdateMessageStatuses.
                            ParseTransaction(transactionType, transaction.Item2);
                        }
                        catch (Exception e)
                        {
                            logger.Warning($"Error during parsing single transaction of type {transactionType} : {e.Message}");
                        }
                    }
                }
            }
            catch (Exception e)
            {
                logger.Warning($"Error during parsing transaction set of type {transactionType}: {e.Message}");
            }
        }

        /// <summary>
        /// Follows the same pattern as ParseTransactionsByType: an outer catch for the whole set
        /// and a per-message catch that leaves a failing message's status unchanged.
        /// </summary>
        private void ParseTimeClocks()
        {
            try
            {
                if (timeClocks.Any(m => m.Status == MessageStatus.PROCESSING))
                {
                    foreach (var timeClock in timeClocks.Where(m => m.Status == MessageStatus.PROCESSING))
                    {
                        try
                        {
                            ParseTimeClock(timeClock);
                        }
                        catch (Exception e)
                        {
                            logger.Warning($"Error during parsing single time clock : {e.Message}");
                        }
                    }
                }
            }
            catch (Exception e)
            {
                logger.Warning($"Error during parsing time clock set: {e.Message}");
            }
        }

        /// <summary>
        /// Forwards each PROCESSING unrecognized message. The overload it calls sets the status
        /// first, so these messages never end up WAITING.
        /// </summary>
        private void ParseUnknownData()
        {
            try
            {
                if (unknownData.Any(m => m.Status == MessageStatus.PROCESSING))
                {
                    foreach (var data in unknownData.Where(m => m.Status == MessageStatus.PROCESSING))
                    {
                        try
                        {
                            ParseUnknownData(data);
                        }
                        catch (Exception e)
                        {
                            logger.Warning($"Error during parsing single unknown data : {e.Message}");
                        }
                    }
                }
            }
            catch (Exception e)
            {
                logger.Warning($"Error during parsing unknow data : {e.Message}");
            }
        }

        /// <summary>
        /// Sends each PROCESSING report through ParseReport; a failure is logged and does not stop
        /// the rest.
        /// </summary>
        private void ParseReports()
        {
            try
            {
                if (reports.Any(m => m.Status == MessageStatus.PROCESSING))
                {
                    foreach (var report in reports.Where(m => m.Status == MessageStatus.PROCESSING))
                    {
                        try
                        {
                            ParseReport(report);
                        }
                        catch (Exception e)
                        {
                            logger.Warning($"Error during parsing single report : {e.Message}");
                        }
                    }
                }
            }
            catch (Exception e)
            {
                logger.Warning($"Error during parsing reports : {e.Message}");
            }
        }

        /// <summary>
        /// Sends each PROCESSING cash operation through ParseCashOperation; a failure is logged and
        /// does not stop the rest.
        /// </summary>
        private void ParseCashOperations()
        {
            try
            {
                if (cashOperations.Any(m => m.Status == MessageStatus.PROCESSING))
                {
                    foreach (var cashOperation in cashOperations.Where(m => m.Status == MessageStatus.PROCESSING))
                    {
                        try
                        {
                            ParseCashOperation(cashOperation);
                        }
                        catch (Exception e)
                        {
                            logger.Warning($"Error during parsing single cash operation : {e.Message}");
                        }
                    }
                }
            }
            catch (Exception e)
            {
                logger.Warning($"Error during parsing cash operations : {e.Message}");
            }
        }

        /// <summary>
        /// Runs the transaction types in a fixed order, then cash operations, time clocks, reports
        /// and unknown data. Each call catches its own errors, so one category failing does not
        /// stop the others.
        /// </summary>
        private void ParseMessages()
        {
            try
            {
                // all transactions => parse and send to server
                ParseTransactionsByType(TransactionType.ITEM_CORRECTION); // should be parsed before LineItemSales
                ParseTransactionsByType(TransactionType.SALE);

                ParseTransactionsByType(TransactionType.NOSALE);
                ParseTransactionsByType(TransactionType.WASTE);
                ParseTransactionsByType(TransactionType.VOID);
                ParseTransactionsByType(TransactionType.REFUND);

                ParseCashOperations();

                ParseTimeClocks();

                ParseReports();

                ParseUnknownData();
            }
            catch (Exception e)
            {
                logger.Warning($"Error during parsing messages : {e.Message}");
            }
        }

        #endregion

        #region Parse message objects

        /// <summary>
        /// Builds a TimeClock of type UNDEFINED from the message's timestamps and the preparser's
        /// Location. It is only sent when a TransactionId is found.
        /// </summary>
        private void ParseTimeClock(Message m)
        {
            var xmlBody = XElement.Parse(m.Body);
            var timeClock = new TimeClock
            {
                Type = TimeClockType.UNDEFINED,
                Checksum = m.Checksum,
                RawData = m.Body,
                // base properties
                Utc = m.Utc,
                UtcTime = m.UtcTime,
                LocalTime = m.LocalTime,
                Location = Location,
                RawDataID = m.ID
            };

            // On failure SetTimeClockNumber has already set an error status and logged a warning,
            // so nothing is sent.
            if (!SetTimeClockNumber(timeClock, m, xmlBody))
            {
                return;
            }

            // The XML handed to the event is parsed again from RawData, which holds the same text
            // as the message body.
            var xmlRawBody = XElement.Parse(timeClock.RawData);

            parserEventModule.OnSendTimeClock(ParserType, timeClock, xmlRawBody, new long[] { timeClock.RawDataID });
        }

        /// <summary>
        /// Forwards the whole message and its parsed body as raw data under the preparser's
        /// Location.
        /// </summary>
        private void ParseUnknownData(Message m)
        {
            // mark as inner raw data
            m.Status = MessageStatus.PREPARSER_ERROR_NOT_SUPPORTED_DATA;

            var xmlContent = XElement.Parse(m.Body);

            parserEventModule.OnSendData(Location, ParserType, m, xmlContent, new long[] { m.ID });
        }

        /// <summary>
        /// Sends the original message and its parsed body for the report. The Report object built
        /// here is not passed to the event.
        /// </summary>
        private void ParseReport(Message message)
        {
            var xmlBody = XElement.Parse(message.Body);
            var report = new Report
            {
                Checksum = message.Checksum,
                RawData = message.Body,
                // base properties
                Utc = message.Utc,
                UtcTime = message.UtcTime,
                LocalTime = message.LocalTime,
                Location = Location,
                RawDataID = message.ID
            };

            XElement xmlRawBody = XElement.Parse(message.Body);

            parserEventModule.OnSendReport(Location, ParserType, message, xmlRawBody, new long[] { message.ID });
        }

        /// <summary>
        /// Builds a CashOperation from the message's checksum, body and timestamps, then sends it
        /// with XML that has the checksum appended.
        /// </summary>
        private void ParseCashOperation(Message message)
        {
            var xmlBody = XElement.Parse(message.Body);
            var cashOperation = new CashOperation
            {
                Checksum = message.Checksum,
                RawData = message.Body,
                // base properties
                Utc = message.Utc,
                UtcTime = message.UtcTime,
                LocalTime = message.LocalTime,
                Location = Location,
                RawDataID = message.ID
            };

            parserEventModule.OnSendCashOperation(ParserType, cashOperation, GenerateCashOperationXML(cashOperation), new long[] { cashOperation.RawDataID });
        }

        /// <summary>
        /// Builds a Transaction of the given type from the message's checksum, body and timestamps.
        /// It is sent only when SetTransactionNumber finds a number; otherwise that method has
        /// already marked the message as invalid input.
        /// </summary>
        private void ParseTransaction(TransactionType transactionType, Message message)
        {
            var xmlBody = XElement.Parse(message.Body);
            var transaction = new Transaction
            {
                Type = transactionType,
                Checksum = message.Checksum,
                RawData = message.Body,
                // base properties
                Utc = message.Utc,
                UtcTime = message.UtcTime,
                LocalTime = message.LocalTime,
                Location = Location,
                RawDataID = message.ID
            };

            if (!SetTransactionNumber(transaction, message, xmlBody))
            {
                return;
            }

            var xmlRawBody = XElement.Parse(transaction.RawData);

            parserEventModule.OnSendTransaction(ParserType, transaction, xmlRawBody, new long[] { transaction.RawDataID });
        }

        /// <summary>
        /// Looks for the known transaction elements as direct children of the root in the NS
        /// namespace and reads their number attribute. The first element found whose attribute
        /// exists decides the result; OrderVoid reads TransactionId and NoSale reads NoSaleNumber
        /// instead of OrderNumber.
        /// </summary>
        private bool SetTransactionNumber(Transaction transaction, Message message, XElement xmlBody)
        {
            var result = false;
            var number =
                xmlBody.Element(NS + "OrderSale")?.Attribute("OrderNumber")?.Value.Trim()
                ?? xmlBody.Element(NS + "ItemCorrection")?.Attribute("OrderNumber")?.Value.Trim()
                ?? xmlBody.Element(NS + "OrderVoid")?.Attribute("TransactionId")?.Value.Trim()
                ?? xmlBody.Element(NS + "OrderRefundByItem")?.Attribute("OrderNumber")?.Value.Trim()
                ?? xmlBody.Element(NS + "OrderWasteByItem")?.Attribute("OrderNumber")?.Value.Trim()
                ?? xmlBody.Element(NS + "OrderBreadCredit")?.Attribute("OrderNumber")?.Value.Trim()
                ?? xmlBody.Element(NS + "OrderWasteByItemAdjustment")?.Attribute("OrderNumber")?.Value.Trim()
                ?? xmlBody.Element(NS + "OrderBreadCreditAdjustment")?.Attribute("OrderNumber")?.Value.Trim()
                ?? xmlBody.Element(NS + "NoSale")?.Attribute("NoSaleNumber")?.Value.Trim();

            // A whitespace-only attribute trims to an empty string, which is not null, so the ??
            // chain stops there. For example, OrderNumber="  " gives "", and the message is marked
            // PREPARSER_ERROR_INVAILD_INPUT_DATA.
            if (!string.IsNullOrEmpty(number))
            {
                transaction.NumberRaw = number;
                result = true;
            }
            else
            {
                // status - parse error
                message.Status = MessageStatus.PREPARSER_ERROR_INVAILD_INPUT_DATA;
                logger.Warning(
                    $"{this.ParserType} Transaction [OrderNumber] attribute is null or empty (MessageID={message.ID}).");
            }

            return result;
        }

        /// <summary>
        /// Reads the TransactionId attribute from the first of the four user-clocking elements
        /// found under the root. As with transaction numbers, an attribute that is present but
        /// blank ends the chain and fails the check.
        /// </summary>
        private bool SetTimeClockNumber(TimeClock timeClock, Message message, XElement xmlBody)
        {
            var result = false;
            var number =
                xmlBody.Element(NS + "UserClockingNew")?.Attribute("TransactionId")?.Value.Trim()
                ?? xmlBody.Element(NS + "UserClockingAdjustmentNew")?.Attribute("TransactionId")?.Value.Trim()
                ?? xmlBody.Element(NS + "UserClockingAdjustmentUpdate")?.Attribute("TransactionId")?.Value.Trim()
                ?? xmlBody.Element(NS + "UserClockingAdjustmentDelete")?.Attribute("TransactionId")?.Value.Trim();

            if (!string.IsNullOrEmpty(number))
            {
                timeClock.NumberRaw = number;
                result = true;
            }
            else
            {
                // status - parse error
                message.Status = MessageStatus.PREPARSER_ERROR_INVAILD_INPUT_DATA;
                logger.Warning(
                    $"{this.ParserType} TimeClock [TransactionId] attribute is null or empty (MessageID={message.ID}).");
            }

            return result;
        }

        /// <summary>
        /// Returns a new tree parsed from RawData with a trailing Checksum child added, leaving the
        /// stored RawData string unchanged.
        /// </summary>
        private XElement GenerateCashOperationXML(CashOperation cashOperation)
        {
            var xmlBody = XElement.Parse(cashOperation.RawData);
            // The element has no namespace. For checksum abc the result ends with <Checksum
            // value="abc" /> after the original children.
            var xmlAddChecksum = new XElement("Checksum", new XAttribute("value", cashOperation.Checksum));
            xmlBody.Add(xmlAddChecksum);
            return xmlBody;
        }

        #endregion
    }
}
