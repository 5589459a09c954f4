/*
 * Turns a batch of raw XML messages into transaction, cash operation, time clock and report
 * events, raised through the shared ParserEventModule. Parse first marks messages with repeated
 * checksums as duplicates. It then rejects bodies that are not XML, that lack a first child
 * element, or that lack a numeric TransID attribute on the root. A message whose first child is of
 * a known type, and whose TransID has no open package, is sent at once; any other is merged into
 * an EventPackage keyed by TransID. The eventPackages dictionary lives on the instance, so
 * packages persist across Parse calls until they close and are sent.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using PrisaZa.EZ360Parser.PreParser.Modules;
using PrisaZa.EZ360Parser.PreParser.PreParsers.DATAEXCHANGEAPI.Models;
using PrisaZa.BriteFen.Objects;
using PrisaZa.BriteFen.Objects.CashOperations;
using PrisaZa.BriteFen.Objects.Logging.Abstraction;
using PrisaZa.BriteFen.Objects.Messages;
using PrisaZa.BriteFen.Objects.Parsers;
using PrisaZa.BriteFen.Objects.Reports;
using PrisaZa.BriteFen.Objects.Transactions;
using PrisaZa.BriteFen.Objects.TimeClocks;
using System.Diagnostics;
using System.Linq;
using PrisaZa.BriteFen.Objects.Logging;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.DATAEXCHANGEAPI
{
    internal class DATAEXCHANGEAPIPreParser : PreParser
    {
        private readonly ParserEventModule parserEventModule;

        /// <summary>
        /// Open packages keyed by TransID; entries survive between Parse calls and are removed only
        /// after their package has been sent.
        /// </summary>
        private readonly IDictionary<long, EventPackage> eventPackages;

        private readonly ILogging logger = MainLogger.GetLogger;

        internal DATAEXCHANGEAPIPreParser(Repository repository, long processId)
            : base(repository, processId)
        {
            // Get instance event module
            parserEventModule = ParserEventModule.GetInstance();

            // Init
            eventPackages = new Dictionary<long, EventPackage>();
        }

        public override void BeforeParse(IEnumerable<Message> messages)
        {
        }

        public override void AfterParse(IEnumerable<Message> messages)
        {
        }

        public override ParserType ParserType => ParserType.DATAEXCHANGEAPI;

        /// <summary>
        /// Flag set of the four kinds this pre-parser emits, one for each Send method below.
        /// </summary>
        protected override MessageType SupportedMessageTypes => MessageType.TRANSACTION | MessageType.CASH_OPERATION | MessageType.TIME_CLOCK | MessageType.REPORT;

        public override void Parse(IEnumerable<Message> messages)
        {
            logger.Trace("Parser - started parsing messages");

            // Materialised once so the status changes below act on the same Message objects across
            // the several queries; an array passed in is reused as is.
            var localMessages = messages as Message[] ?? messages.ToArray();

            // Check for duplicates
            var duplicates = localMessages
                .Where(x => x.Status == MessageStatus.PROCESSING)
                .GroupBy(y => y.Checksum)
                .Where(z => z.Count() > 1)
                .Select(k => new
                {
                    Key = k.Key,
                    Count = k.Count()
                });

            // Look for duplicates
            if (duplicates.Any())
            {
                // Only PROCESSING messages are grouped, so messages already in an error or parsed
                // state neither form nor join a duplicate group.
                foreach (var i in duplicates)
                {
                    // All but the last message of each group are marked, keeping one copy: with
                    // three PROCESSING messages sharing a checksum, the first two become
                    // PREPARSER_ERROR_DUPLICATE_DATA and the third goes on to be parsed.
                    localMessages.Where(m => m.Checksum == i.Key && m.Status == MessageStatus.PROCESSING).Take(i.Count - 1).ForEach(m =>
                    {
                        m.Status = MessageStatus.PREPARSER_ERROR_DUPLICATE_DATA;
                        logger.Trace($"Duplicate found (MessageID={m.ID}) and resolved.");
                    });
                }
            }

            // Enumerate all unparsed messages
            foreach (var msg in localMessages.Where(m => m.Status == MessageStatus.PROCESSING))
            {
                // Init new posMessage package
                var posMessage = new DATAEXCHANGEAPIMessage
                {
                    Location = Location,
                    LocalTime = msg.LocalTime,
                    UtcTime = msg.UtcTime,
                    Utc = msg.Utc,
                    RawDataIDs = new List<long> {msg.ID}
                };

                // Check if body is valid xml
                try
                {
                    // Load message body in xml structure
                    posMessage.Body = XElement.Parse(msg.Body);
                }
                catch (Exception ex)
                {
                    // Log error
                    msg.Status = MessageStatus.PREPARSER_ERROR_INVALID_XML;
                    logger.Error($"Invalid xml (MessageID={msg.ID}).", ex);
                    // A skipped message keeps its error status, so the final PARSED update passes
                    // over it.
                    continue;
                }

                // Get inner type element
                var firstNode = posMessage.Body.FirstNode as XElement;

                // Check if type element exist
                if (firstNode == null)
                {
                    // Log error
                    msg.Status = MessageStatus.PREPARSER_ERROR_NOT_SUPPORTED_DATA;
                    logger.Warning($"Not supported data (element is null) (MessageID={msg.ID}).");
                    continue;
                }

                // Try get transID attribute as long
                if (!long.TryParse(posMessage.Body.Attribute("TransID")?.Value, out var transID))
                {
                    // Log warning
                    msg.Status = MessageStatus.PREPARSER_ERROR_INVALID_XML;
                    // TransID is read from the root element, not from the first child; a missing
                    // attribute gives null, which TryParse rejects the same way as non-numeric
                    // text.
                    logger.Warning($"Cannot parse TransID value to long (MessageID={msg.ID}).");
                    continue;
                }

                // Check element type and process
                ParseType(posMessage, firstNode, transID);
            }

            // Process
            var closedEventPackages = new Dictionary<long, EventPackage>();

            // Only packages that have seen their end marker are sent; open ones wait for later
            // messages, possibly in a later Parse call.
            foreach (var events in eventPackages.Where(x => x.Value.IsClosed))
            {
                // Type is derived from the merged body; a closed package whose type matches none
                // of these cases is neither sent nor removed, and stays in eventPackages.
                switch (events.Value.Type)
                {
                    case MessageType.TRANSACTION:
                        // The number is taken from the package base, which is the first message's
                        // first element.
                        SetNumber(events.Value.Package);
                        SendTransaction(events.Value.Package);
                        closedEventPackages.Add(events.Key, events.Value);

                        break;
                    case MessageType.CASH_OPERATION:
                        SetNumber(events.Value.Package);
                        SendCashDrop(events.Value.Package);
                        closedEventPackages.Add(events.Key, events.Value);

                        break;
                    case MessageType.TIME_CLOCK:
                        SetNumber(events.Value.Package);
                        SendTimeClock(events.Value.Package);
                        closedEventPackages.Add(events.Key, events.Value);

                        break;
                    case MessageType.REPORT:
                        SetNumber(events.Value.Package);
                        SendReport(events.Value.Package);
                        closedEventPackages.Add(events.Key, events.Value);

                        break;
                }
            }

            // Cleanup
            closedEventPackages.ForEach(e => { eventPackages.Remove(e); });
            closedEventPackages.Clear();

            // Update message status
            localMessages.Where(m => m.Status == MessageStatus.PROCESSING).ForEach(m => { m.Status = MessageStatus.PARSED; });
        }

        /// <summary>
        /// Once a package exists for a TransID, every later message with that ID is merged into it,
        /// even one whose first child is a known type.
        /// </summary>
        private void ParseType(DATAEXCHANGEAPIMessage posMessage, XElement typeElement, long transID)
        {
            if (!eventPackages.ContainsKey(transID))
            {
                // The name is upper-cased before matching, so "transaction" and "Transaction" both
                // select the first case.
                switch (typeElement.Name.ToString().ToUpperInvariant())
                {
                    case "TRANSACTION":
                        SetNumber(posMessage);
                        SendTransaction(posMessage);
                        break;
                    case "CASHOPERATION":
                        SetNumber(posMessage);
                        SendCashDrop(posMessage);
                        break;
                    case "ATTENDANCE":
                        SetNumber(posMessage);
                        SendTimeClock(posMessage);
                        break;
                    case "REPORT":
                        SetNumber(posMessage);
                        SendReport(posMessage);
                        break;
                    // Any unknown first element starts or extends a package; its type is taken
                    // from the package's elements of a known type when it closes.
                    default:
                        // Process
                        ProcessData(posMessage, transID);
                        break;
                }
            }
            else
            {
                // Process
                ProcessData(posMessage, transID);
            }
        }

        /// <summary>
        /// Copies the numeric Number child of the body's first element into posMessage.Number; when
        /// that child is missing or not a long, Number keeps its current value, which for a new
        /// message is 0 and is sent as "0".
        /// </summary>
        private void SetNumber(DATAEXCHANGEAPIMessage posMessage)
        {
            var number = posMessage?.Body?.FirstNode;

            if (long.TryParse(((XElement) number)?.Element("Number")?.Value, out var num))
            {
                posMessage.Number = num;
            }
        }

        /// <summary>
        /// Either starts a package with this message as its base or merges it into the open package
        /// for transID.
        /// </summary>
        private void ProcessData(DATAEXCHANGEAPIMessage posMessage, long transID)
        {
            // Check and add or update package
            if (eventPackages.ContainsKey(transID))
            {
                eventPackages[transID].AddEvent(posMessage);
            }
            else
            {
                // The initializer replaces the empty message the EventPackage constructor creates,
                // so this first message's body and RawDataIDs become the package's, and later
                // messages are merged into them.
                eventPackages.Add(transID, new EventPackage
                {
                    TransID = transID,
                    Package = posMessage
                });
            }
        }

        /// <summary>
        /// Builds a Transaction carrying the message times, location and number as text, then
        /// raises it with the XML body and every raw message ID, so a merged package reports all
        /// the messages it absorbed.
        /// </summary>
        private void SendTransaction(DATAEXCHANGEAPIMessage posMessage)
        {
            var transaction = new Transaction
            {
                Utc = posMessage.Utc,
                UtcTime = posMessage.UtcTime,
                LocalTime = posMessage.LocalTime,
                Location = posMessage.Location,
                NumberRaw = posMessage.Number.ToString()
            };

            // Event instANCE
            parserEventModule.OnSendTransaction(this.ParserType, transaction, posMessage.Body, posMessage.RawDataIDs.ToArray());
        }

        /// <summary>
        /// Same shape as SendTransaction, used for ATTENDANCE bodies and time clock packages.
        /// </summary>
        private void SendTimeClock(DATAEXCHANGEAPIMessage posMessage)
        {
            var timeClock = new TimeClock
            {
                Utc = posMessage.Utc,
                UtcTime = posMessage.UtcTime,
                LocalTime = posMessage.LocalTime,
                Location = posMessage.Location,
                NumberRaw = posMessage.Number.ToString()
            };

            // Event instANCE
            parserEventModule.OnSendTimeClock(this.ParserType, timeClock, posMessage.Body, posMessage.RawDataIDs.ToArray());
        }

        /// <summary>
        /// Same shape as SendTransaction, used for CASHOPERATION bodies and cash operation
        /// packages.
        /// </summary>
        private void SendCashDrop(DATAEXCHANGEAPIMessage posMessage)
        {
            var cashOperation = new CashOperation
            {
                Utc = posMessage.Utc,
                UtcTime = posMessage.UtcTime,
                LocalTime = posMessage.LocalTime,
                Location = posMessage.Location,
                NumberRaw = posMessage.Number.ToString()
            };

            // Event instANCE
            parserEventModule.OnSendCashOperation(this.ParserType, cashOperation, posMessage.Body, posMessage.RawDataIDs.ToArray());
        }

        /// <summary>
        /// Same shape as SendTransaction, used for REPORT bodies and report packages.
        /// </summary>
        private void SendReport(DATAEXCHANGEAPIMessage posMessage)
        {
            var report = new Report
            {
                Utc = posMessage.Utc,
                UtcTime = posMessage.UtcTime,
                LocalTime = posMessage.LocalTime,
                Location = posMessage.Location,
                NumberRaw = posMessage.Number.ToString()
            };

            // Event instANCE
            parserEventModule.OnSendReport(this.ParserType, report, posMessage.Body, posMessage.RawDataIDs.ToArray());
        }
    }
}
