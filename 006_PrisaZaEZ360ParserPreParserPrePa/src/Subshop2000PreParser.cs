/*
 * Turns each incoming message into parsed POS data. The message body is read as an XML
 * transmission, and each child data node is handled on its own. The first child of a data node is
 * the table element, which gets the node's received_on and the transmission's sent_on attributes.
 * The table's local name then picks a sub-parser. Each sub-parser is built fresh per table but
 * shares the stack of processed ids, the unfinished-transaction map, the detail and summary
 * holders, and one notifier and one result sender. Their result events go to ParserEventModule,
 * and their notices go to the log or to the start-of-day flush of unfinished transactions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using PrisaZa.EZ360Parser.PreParser.Modules;
using PrisaZa.EZ360Parser.PreParser.PreParsers.Subshop2000;
using PrisaZa.EZ360Parser.PreParser.PreParsers.Subshop2000.SubParsers;
using PrisaZa.EZ360Parser.PreParser.PreParsers.Subshop2000.Utils;
using PrisaZa.BriteFen.Objects;
using PrisaZa.BriteFen.Objects.Logging;
using PrisaZa.BriteFen.Objects.Logging.Abstraction;
using PrisaZa.BriteFen.Objects.Messages;
using PrisaZa.BriteFen.Objects.Parsers;
using PrisaZa.BriteFen.Objects.Parsers.Events;
using PrisaZa.BriteFen.Objects.Transactions;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers
{

    internal class Subshop2000PreParser : PreParser
    {

        private readonly ILogging logger = MainLogger.GetLogger;
        /// <summary>
        /// Passed to every sub-parser, so all tables parsed by this instance share one record of
        /// processed ids.
        /// </summary>
        private readonly Stack<long> processedIds;
        /// <summary>
        /// Shared by the cash-operation and summary parsers. It is cleared at each new day, after
        /// unfinished transactions have been flushed.
        /// </summary>
        private readonly TransactionDetailsHolder transactionDetailsHolder;
        /// <summary>
        /// Transactions still being assembled from separate header, item, payment and cash tables.
        /// The map is shared by the transaction, detail and summary parsers and is pruned at each
        /// new day.
        /// </summary>
        private readonly IDictionary<long, UnfinishedTransaction> unfinishedTransactions;
        private readonly TransactionSummaryHolder transactionSummaryHolder;
        private readonly INotifyPreParser preparserNotifier;
        private readonly IPreParserResultSender preparserResultSender;
        private readonly XmlHelper xmlHelper;
        private readonly ParserEventModule parserEventModule;

        /// <summary>
        /// Creates one notifier and one result sender and subscribes to them once. Every sub-parser
        /// built later gets these same instances, so all their events reach the handlers wired
        /// here.
        /// </summary>
        public Subshop2000PreParser(Repository repository, long processId) : base(repository, processId)
        {
            xmlHelper = new XmlHelper();
            processedIds = new Stack<long>();
            transactionSummaryHolder = new TransactionSummaryHolder();
            unfinishedTransactions = new Dictionary<long, UnfinishedTransaction>();
            preparserResultSender = new PreParserResultSender();
            preparserNotifier = new PreParserNotifier();
            transactionDetailsHolder = new TransactionDetailsHolder();
            parserEventModule = ParserEventModule.GetInstance();
            SubscribePreParserResultSender(preparserResultSender);
            SubscribePreParserNotifier(preparserNotifier);
        }

        public override ParserType ParserType => ParserType.SUBSHOP2000;

        /// <summary>
        /// Combined flag value: this parser claims all five message kinds.
        /// </summary>
        protected override MessageType SupportedMessageTypes => MessageType.TRANSACTION | MessageType.CASH_OPERATION
            | MessageType.TIME_CLOCK | MessageType.REPORT | MessageType.DATA;

        /// <summary>
        /// Only messages still in PROCESSING are promoted to PARSED. A message already carrying an
        /// error status keeps it.
        /// </summary>
        public override void AfterParse(IEnumerable<Message> messages)
        {
            messages.Where(x => x.Status == MessageStatus.PROCESSING).ForEach(x => x.Status = MessageStatus.PARSED);
        }

        /// <summary>
        /// A message may hold many data nodes. Each node is parsed in its own try block, so a
        /// failure in one node still lets the rest of that message's nodes run. If GetDataNodes
        /// failed, it returns no nodes and has already set an error status.
        /// </summary>
        public override void Parse(IEnumerable<Message> messages)
        {
            foreach (var message in messages)
            {
                foreach (var dataNode in GetDataNodes(message))
                {
                    try
                    {
                        var tableBody = GetTableBody(dataNode);

                        if (tableBody != null)
                            ResolveMessageType(tableBody, message);
                        else
                        {
                            message.Status = MessageStatus.PREPARSER_ERROR_INVAILD_INPUT_DATA;
                            logger.Warning(string.Format("{0} Couldn't take table xmls from message body (MessageID={1}).", ParserType, message.ID));
                        }
                    }
                    catch (Exception ex)
                    {
                        // Only PROCESSING or a duplicate-data status is overwritten with invalid
                        // input. Any other error status set earlier for this message is kept.
                        if (message.Status == MessageStatus.PROCESSING || message.Status == MessageStatus.PREPARSER_ERROR_DUPLICATE_DATA)
                            message.Status = MessageStatus.PREPARSER_ERROR_INVAILD_INPUT_DATA;

                        logger.Error(string.Format("{0} Error while parsing message: {1} (MessageID={2}).", ParserType, ex.Message, message.ID));
                    }
                }

                // A message ends as PARSED only when no node or sub-parser set another status
                // along the way.
                if (message.Status == MessageStatus.PROCESSING)
                    message.Status = MessageStatus.PARSED;
            }
        }

        /// <summary>
        /// received_on is read from the data node itself. sent_on is read from its parent, which is
        /// the transmission root returned by GetDataNodes.
        /// </summary>
        private void AddDateAttributesToTable(XElement tableBody, XElement dataNode)
        {
            if (tableBody != null)
            {
                var received_on = xmlHelper.GetAttributeFromXml(dataNode, "received_on");
                var sent_on = xmlHelper.GetAttributeFromXml(dataNode.Parent, "sent_on");

                xmlHelper.AddAttribute(tableBody, "received_on", received_on);
                xmlHelper.AddAttribute(tableBody, "sent_on", sent_on);
            }
        }

        private XElement GetTableBody(XElement dataNode)
        {
            // If the data node has no children, FirstNode is null and so is the result, and Parse
            // then marks the message as invalid input. If the first child is text or a comment
            // rather than an element, the cast throws, and the catch in Parse handles it.
            var tableBody = (XElement)(dataNode?.FirstNode);

            AddDateAttributesToTable(tableBody, dataNode);

            return tableBody;
        }

        /// <summary>
        /// Removes only these two exact spellings of the XML declaration before the text goes to
        /// XElement.Parse. A declaration written any other way, for example with an encoding
        /// attribute, is left in place.
        /// </summary>
        private string ValidateTransmissionXml(string stringXml)
        {
            return stringXml.Replace("<?xml version=\"1.0\"?>", string.Empty).Replace("<?xml version=\"1.0\" ?>", string.Empty);
        }

        /// <summary>
        /// On malformed XML or a root with no child elements, this returns an empty sequence and
        /// marks the message as invalid input. The caller's loop then does nothing for that
        /// message.
        /// </summary>
        private IEnumerable<XElement> GetDataNodes(Message message)
        {
            var result = Enumerable.Empty<XElement>();

            try
            {
                var transmission = XElement.Parse(ValidateTransmissionXml(message.Body));

                if (transmission != null && transmission.Elements().Any())
                {
                    result = transmission.Elements();
                }
                else
                {
                    message.Status = MessageStatus.PREPARSER_ERROR_INVAILD_INPUT_DATA;
                    logger.Warning(string.Format("{0} Transmission body doesn't have child nodes (MessageID={1}).", ParserType, message.ID));
                }
            }
            catch (Exception ex)
            {
                message.Status = MessageStatus.PREPARSER_ERROR_INVAILD_INPUT_DATA;
                logger.Warning(string.Format("{0} Transmission body couldn't have been parsed to XML (MessageID={1}), {2}", ParserType, message.ID, ex.Message));
            }

            return result;
        }


        /// <summary>
        /// Forwards each kind of sub-parser result to the shared ParserEventModule. Only the report
        /// and data forwards also pass Location.
        /// </summary>
        private void SubscribePreParserResultSender(IPreParserResultSender preparserResultSender)
        {
            preparserResultSender.SendCashDrop += (sender, e) =>
            {
                parserEventModule.OnSendCashOperation(ParserType, e.Result, e.Posoutput, e.Ids);
            };
            preparserResultSender.SendReport += (sender, e) =>
            {
                parserEventModule.OnSendReport(Location, ParserType, e.Result, e.Posoutput, e.Ids);
            };
            preparserResultSender.SendData += (sender, e) =>
            {
                parserEventModule.OnSendData(Location, ParserType, e.Result, e.Posoutput, e.Ids);
            };
            preparserResultSender.SendTimeClock += (sender, e) =>
            {
                parserEventModule.OnSendTimeClock(ParserType, e.Result, e.Posoutput, e.Ids);
            };
            preparserResultSender.SendTransaction += (sender, e) =>
            {
                parserEventModule.OnSendTransaction(ParserType, e.Result, e.Posoutput, e.Ids);
            };
        }

        private void SubscribePreParserNotifier(INotifyPreParser preparserNotifier)
        {
            preparserNotifier.NotifyPreParser += OnNotifyPreParser;
            preparserNotifier.BeginNewDay += OnBeginNewDay;
        }
        
        /// <summary>
        /// FATAL and ERROR both log as errors, and TRACE logs as information. A priority not listed
        /// here produces no log entry.
        /// </summary>
        private void OnNotifyPreParser(object sender, ParserInformationEventArgs e)
        {
            switch (e.Priority)
            {
                case InformationPriority.FATAL:
                case InformationPriority.ERROR:
                    logger.Error(e.Information);
                    break;
                case InformationPriority.INFORMATION:
                    logger.Information(e.Information);
                    break;
                case InformationPriority.TRACE:
                    logger.Information(e.Information);
                    break;
                case InformationPriority.WARNING:
                    logger.Warning(e.Information);
                    break;
            }
        }
        
        /// <summary>
        /// The largest key is treated as the current begin-day transaction and is left untouched.
        /// Every smaller key is handled in ascending order. Those that are minimally complete are
        /// sent if not yet sent and then removed, and incomplete ones stay for later. Example: keys
        /// {5, 9, 12} keep 12 and examine 5 then 9. The keys are copied into a queue first because
        /// entries are removed during the loop.
        /// </summary>
        private void HandleUnfinishedTransactons()
        {
            if (!unfinishedTransactions.Keys.Any())
                return;

            var beginDayTransactionKey = unfinishedTransactions.Keys.Max();
            
            var queue = new Queue<long>(unfinishedTransactions.Keys.Where(x => x < beginDayTransactionKey).OrderBy(x => x).ToList());

            foreach (var key in queue)
            {
                if (unfinishedTransactions[key].IsMinimallyCompleted())
                {
                    if (!unfinishedTransactions[key].IsSent)
                    {
                        Transaction transaction = unfinishedTransactions[key].Transaction;

                        if (Subshop2000.Utils.Utils.IsTransactionCashOperation(transaction))
                        {
                            // A cash-operation transaction is first parsed as a paid-out cash
                            // operation. It is then sent as a transaction as well, below.
                            var parser = new CashOperationParser(transaction, TransactionPart.PAIDOUT, preparserNotifier, preparserResultSender, ParserType, Repository, Location, processedIds);

                            parser.ParseTransactionAsCashOperation();
                        }

                        // RawData must be valid XML. A parse failure here is not caught in this
                        // method.
                        var xml = XElement.Parse(transaction.RawData, LoadOptions.None);

                        parserEventModule.OnSendTransaction(ParserType, transaction, xml, new long[] { transaction.RawDataID });
                    }

                    unfinishedTransactions.Remove(key);
                }
            }
        }

        /// <summary>
        /// The flush must come before the reset. The logged counts are therefore the entries still
        /// unfinished after the flush, and the cash-drop details left after the reset.
        /// </summary>
        private void OnBeginNewDay(object sender, ParserInformationEventArgs e)
        {
            HandleUnfinishedTransactons();

            transactionDetailsHolder.Reset();

            logger.Information($"END OF DAY PROCEDURE: UNFINISHED TRANSACTIONS = {unfinishedTransactions.Count}, TRANSACTION DETAILS = {transactionDetailsHolder.GetItemsCount(TransactionPart.CASHDROP)}");
        }

        /// <summary>
        /// Shared wrapper for every sub-parser, with the same status downgrade rule as Parse. The
        /// exception's message is not included in the log entry.
        /// </summary>
        public void RunSubParser(SubParser subParser, XElement tableBody, Message message)
        {
            try
            {

                subParser.Parse(message, tableBody);
            }
            catch (Exception)
            {
                if (message.Status == MessageStatus.PROCESSING || message.Status == MessageStatus.PREPARSER_ERROR_DUPLICATE_DATA)
                    message.Status = MessageStatus.PREPARSER_ERROR_INVAILD_INPUT_DATA;

                logger.Error(string.Format("{0} An error occured while parsing message (MessageID={1}).", ParserType, message.ID));
            }
        }

        /// <summary>
        /// Maps a table element name to its handler. dalesjr tables are parts of a single
        /// transaction, and the salesjrd and salesjrh tables are summary parts. Some tables are
        /// accepted as data of unknown kind. Any other name marks the message as an unknown message
        /// type. A null table body marks it as invalid input.
        /// </summary>
        public void ResolveMessageType(XElement tableBody, Message message)
        {
            var tableName = tableBody?.Name?.LocalName;

            if (tableName != null)
            {
                logger.Information(string.Format("Begin parsing of {0}", tableName));

                switch (tableName)
                {
                    case "dalesjrdTable":
                        ParseTransactionPart(tableBody, message, TransactionPart.ITEMS);
                        break;
                    case "dalesjrhTable":
                        ParseTransactionPart(tableBody, message, TransactionPart.HEADER);
                        break;
                    case "salesjrtTable":
                        // Payment tables can carry either transaction payments or a payment
                        // summary, and ParseTransactionPart decides which.
                        ParseTransactionPart(tableBody, message, TransactionPart.PAYMENTS);
                        break;
                    case "salesjrdTable":
                        ParseTransactionSummaryPart(TransactionPart.ITEMS, tableBody, message);
                        break;
                    case "salesjrhTable":
                        ParseTransactionSummaryPart(TransactionPart.HEADER, tableBody, message);
                        break;
                    case "timclockTable":
                        ParseTimeClock(tableBody, message);
                        break;
                    case "depositTable":
                        ParseCashOperations(tableBody, message, TransactionPart.CASHDROP, TransactionType.CASHDROP);
                        break;
                    case "cashincTable":
                    case "dstrcashTable":
                        ParseCashOperations(tableBody, message, TransactionPart.CASHIN, TransactionType.CASHIN);
                        break;
                    case "cashinrgTable":
                    case "dstrrecgTable":
                        // Cash-in item tables use TransactionType.UNDEFINED, unlike the other cash
                        // tables.
                        ParseCashOperations(tableBody, message, TransactionPart.CASHIN_ITEMS, TransactionType.UNDEFINED);
                        break;
                    case "paidoutTable":
                        ParseCashOperations(tableBody, message, TransactionPart.PAIDOUT, TransactionType.PAIDOUT);
                        break;
                    case "dlyctlTable":
                    case "weekctlTable":
                    case "deliveryTable":
                    case "usageadjTable":
                        ParseReport(tableBody, message);
                        break;
                    case "clerkTable":
                        ParseData(tableBody, message, DataTransmissionType.Employees);
                        break;
                    case "pluTable":
                        ParseData(tableBody, message, DataTransmissionType.Products);
                        break;
                    case "storectlTable":
                        ParseData(tableBody, message, DataTransmissionType.StoreInfo);
                        break;
                    case "deptTable":
                        ParseData(tableBody, message, DataTransmissionType.ProductCategories);
                        break;
                    case "pludeptTable":
                        ParseData(tableBody, message, DataTransmissionType.ProductsAndCategories);
                        break;
                    case "schempsTable":
                    case "oltpjrTable":
                    // These names are recognised and passed on as data of unknown kind, so they do
                    // not fall through to the unknown-message-type status.
                    case "TransactionLoggingOtherEntry":
                    case "TransactionLoggingEntry":
                    case "discountTable":
                    case "tendtypeTable":
                    case "saletypeTable":
                    case "regctlTable":
                    case "umTable":
                    case "pluingrTable":
                    case "recgroupTable":
                    case "ingredTable":
                    case "laborjrTable":
                    case "weekinvTable":
                        ParseData(tableBody, message, DataTransmissionType.Unknown);
                        break;
                    default:
                        message.Status = MessageStatus.PREPARSER_ERROR_UNKNOWN_MESSAGE_TYPE;
                        logger.Warning(string.Format("{0} Message type not recognized: {1} (MessageID={2}).", ParserType, tableBody.Name.LocalName, message.ID));
                        break;
                }
            }
            else
            {
                message.Status = MessageStatus.PREPARSER_ERROR_INVAILD_INPUT_DATA;
                logger.Warning(string.Format("{0} Couldn't get table name from message body (MessageID={1}).", ParserType, message.ID));
            }
        }
        
        public void ParseReport(XElement tableBody, Message message)
        {
            var subParser = new ReportParser(preparserNotifier, preparserResultSender, ParserType, Repository, Location, processedIds);

            RunSubParser(subParser, tableBody, message);
        }

        public void ParseData(XElement tableBody, Message message, DataTransmissionType type)
        {
            var subParser = new DataParser(type, preparserNotifier, preparserResultSender, ParserType, Repository, Location, processedIds);

            RunSubParser(subParser, tableBody, message);
        }
        
        public void ParseTimeClock(XElement tableBody, Message message)
        {
            var subParser = new TimeClockParser(preparserNotifier, preparserResultSender, ParserType, Repository, Location, processedIds);

            RunSubParser(subParser, tableBody, message);
        }

        /// <summary>
        /// The holder of details and the unfinished-transaction map passed here are the same
        /// instances the transaction and summary parsers see.
        /// </summary>
        public void ParseCashOperations(XElement tableBody, Message message, TransactionPart transactionItemType, TransactionType transactionType)
        {
            var subParser = new TransactionDetailsParser(transactionDetailsHolder, transactionItemType, unfinishedTransactions, preparserNotifier, preparserResultSender, ParserType, Repository, Location, processedIds);

            RunSubParser(subParser, tableBody, message);
        }

        public void ParseTransactionPart(XElement transactionPartTable, Message message, TransactionPart part)
        {
            var subParser = new TransactionParser(part, unfinishedTransactions, preparserNotifier, preparserResultSender, ParserType, Repository, Location, processedIds);

            // A payment table is checked first by the transaction parser. If it is a payment
            // summary, it goes to the summary parser with the PAYMENTS part instead.
            if (part == TransactionPart.PAYMENTS && subParser.IsTransactionPaymentSummary(transactionPartTable, message))
            {
                ParseTransactionSummaryPart(TransactionPart.PAYMENTS, transactionPartTable, message);
            }
            else
            {
                RunSubParser(subParser, transactionPartTable, message);
            }
        }

        /// <summary>
        /// The summary parser gets both holders and the unfinished-transaction map, so it can reach
        /// details and partial transactions collected from other tables.
        /// </summary>
        public void ParseTransactionSummaryPart(TransactionPart part, XElement transactionPartTable, Message message)
        {
            var subParser = new TransactionSummaryParser(
                transactionDetailsHolder, 
                part, 
                unfinishedTransactions, 
                transactionSummaryHolder, 
                preparserNotifier, 
                preparserResultSender, 
                ParserType, 
                Repository, 
                Location, 
                processedIds);

            RunSubParser(subParser, transactionPartTable, message);
        }
    }
}
