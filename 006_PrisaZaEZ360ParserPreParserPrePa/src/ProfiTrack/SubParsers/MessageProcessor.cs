/*
 * Drives the parsing of a batch of ProfiTrack messages and sends out the resulting objects. A
 * caller can first order the messages by UtcTime. ParseMessages then runs a fresh ParseEngine over
 * each message, turns every raw transaction it returns into a pre-parser object through
 * PreParserObjectGenerator, and raises the matching event on ParserEventModule.
 * UpdateMessageStatus afterwards marks messages still in PROCESSING as PARSED. The ids list is
 * shared across all messages, and each send passes its distinct contents along, while errors are
 * logged per message and per raw transaction so one failure does not stop the rest.
 */
using PrisaZa.DatabaseNotifications;
using PrisaZa.EZ360Parser.PreParser.PreParsers.ProfiTrack.DataGenerators;
using PrisaZa.EZ360Parser.PreParser.PreParsers.ProfiTrack.Enums;
using PrisaZa.EZ360Parser.PreParser.PreParsers.ProfiTrack.ParserEngines;
using PrisaZa.EZ360Parser.PreParser.Modules;
using PrisaZa.BriteFen.Objects;
using PrisaZa.BriteFen.Objects.CashOperations;
using PrisaZa.EZ360Parser.PreParser.PreParsers.ProfiTrack.Models;
using PrisaZa.BriteFen.Objects.Logging;
using PrisaZa.BriteFen.Objects.Logging.Abstraction;
using PrisaZa.BriteFen.Objects.Messages;
using PrisaZa.BriteFen.Objects.Reports;
using PrisaZa.BriteFen.Objects.Transactions;
using PrisaZa.BriteFen.Objects.Transactions.ProfiTrackTransactions;
using PrisaZa.BriteFen.Objects.TimeClocks;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.ProfiTrack.SubParsers
{
    class MessageProcessor
    {
        private ProfiTrackPreParser preParser;
        private PropertySetter propertySetter;
        private PreParserObjectGenerator parserObjectGenerator;

        private readonly ILogging logger = MainLogger.GetLogger;
        private IEnumerable<Message> Messages;
        private readonly ParserEventModule parserEventModule;

        /// <summary>
        /// This list grows over the processor's lifetime. It receives the ID of each message left
        /// in PROCESSING and the RawDataID of each object sent, including zeros.
        /// </summary>
        private List<long> ids;

        public MessageProcessor(ProfiTrackPreParser preParser, IEnumerable<Message> messages)
        {
            this.preParser = preParser;
            Messages = messages;
            ids = new List<long>();
            propertySetter = new PropertySetter(preParser);
            parserEventModule = ParserEventModule.GetInstance();
            parserObjectGenerator = new PreParserObjectGenerator(preParser, propertySetter);
        }

        /// <summary>
        /// OrderBy is deferred, so the new order applies when Messages is next enumerated. Any
        /// pattern other than ASCENDING sorts newest first.
        /// </summary>
        public void OrderMessages(OrderPattern pattern)
        {
            switch (pattern)
            {
                case OrderPattern.ASCENDING:
                    Messages = Messages.OrderBy(m => m.UtcTime);
                    break;
                case OrderPattern.DESCENDING:
                    Messages = Messages.OrderByDescending(m => m.UtcTime);
                    break;
                default:
                    Messages = Messages.OrderByDescending(m => m.UtcTime);
                    break;
            }
        }

        public void ParseMessages()
        {
            ResultContainer resultContainer = new ResultContainer();

            foreach (var message in Messages)
            {
                try
                {
                    // A new engine per message gives each message its own DataTable and result
                    // container.
                    var parseEngine = new ParseEngine(preParser);
                    resultContainer = parseEngine.ParseData(message);

                    SendMessages(resultContainer, message);

                    // Only messages still in PROCESSING after parsing and sending are recorded
                    // here. A status_info body is set to PARSED by the engine, so it is not added.
                    if (message.Status == MessageStatus.PROCESSING)
                    {
                        ids.Add(message.ID);
                    }
                }
                catch (Exception e)
                {
                    logger.Error($"Message parsing error: {e.Message}", null);
                }
            }
        }

        /// <summary>
        /// Sets each PROCESSING message to PARSED. Running this before ParseMessages would change
        /// which message IDs ParseMessages adds to ids.
        /// </summary>
        public void UpdateMessageStatus()
        {
            Messages
            .Where(m => m.Status == MessageStatus.PROCESSING)
            .ForEach(m => m.Status = MessageStatus.PARSED);
        }

        private void SendMessages(ResultContainer resultContainer, Message message)
        {
            // Only the last raw transaction of a message carries the message ID as its RawDataID.
            // For example, three records from message 42 get RawDataIDs 0, 0 and 42.
            var lastRawTransaction = resultContainer.RawTransactions.LastOrDefault();

            foreach (var rawTransaction in resultContainer.RawTransactions)
            {
                try
                {
                    var preParserObject = parserObjectGenerator.GeneratePreParserObject(rawTransaction);

                    if (preParserObject != null)
                    {
                        // The Stream element is tagged with the raw transaction type. It wraps the
                        // JSON RawData that PropertySetter stored while the object was generated.
                        var posoutput = new XElement("Stream", new XAttribute("type", rawTransaction.RawTransactionType));
                        posoutput.Add(new XElement("Contents", preParserObject.RawData));
                        preParserObject.RawDataID = UpdateRawDataID(message, rawTransaction, lastRawTransaction);

                        SendPreParserObject(preParserObject, posoutput);
                    }
                }
                catch (Exception e)
                {
                    logger.Error($"Message sending error: {e.Message}", null);
                }
            }
        }

        private void SendPreParserObject(IPreParserObject preParserObject, XElement posoutput)
        {
            // The ID is added before the event fires, so the array that is sent always includes
            // it. Distinct keeps a single copy of repeated zeros and repeated message IDs.
            ids.Add(preParserObject.RawDataID);

            // Dispatches on the runtime type. An object of any other type is still added to ids
            // but raises no event.
            switch (preParserObject)
            {
                case Transaction transaction:
                    parserEventModule.OnSendTransaction
                        (preParser.ParserType, transaction, posoutput, ids.Distinct().ToArray());
                    break;
                case Report report:
                    parserEventModule.OnSendReport
                        (preParser.ParserType, report, posoutput, ids.Distinct().ToArray());
                    break;
                case TimeClock timeClock:
                    parserEventModule.OnSendTimeClock
                        (preParser.ParserType, timeClock, posoutput, ids.Distinct().ToArray());
                    break;
                case CashOperation cashOperation:
                    parserEventModule.OnSendCashOperation
                        (preParser.ParserType, cashOperation, posoutput, ids.Distinct().ToArray());
                    break;
            }
        }

        private long UpdateRawDataID(Message message, RawTransaction rawTransaction, RawTransaction lastRawTransaction)
        {
            // Compares each entry with the last entry of the message's list, so only that final
            // entry returns the message ID.
            if (rawTransaction == lastRawTransaction)
            {
                return message.ID;
            }

            return 0;
        }
    }
}
