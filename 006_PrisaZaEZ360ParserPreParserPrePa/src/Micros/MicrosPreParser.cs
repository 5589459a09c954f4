/*
 * Takes a batch of raw Micros XML messages, drops duplicates by checksum, splits out embedded
 * messages with MessageExtractor, and classifies each message as a transaction, time clock or cash
 * operation from the shape of its XML. Each message that survives is wrapped in a SpyMessage,
 * matched to a register by GetRegister and stored in one of four repositories: checks,
 * attendances, no-sales or cash drops. Once every message has been stored, the Send methods turn
 * the repository contents into parser objects through the sub pre-parsers, publish them through
 * ParserEventModule, and empty the repositories. Messages still in PROCESSING at the end are
 * marked PARSED, while rejected ones keep their error status.
 */
using PrisaZa.EZ360Parser.PreParser.Modules;
using PrisaZa.EZ360Parser.PreParser.PreParsers.Micros.Models;
using PrisaZa.EZ360Parser.PreParser.PreParsers.Micros.Models.Helpers;
using PrisaZa.EZ360Parser.PreParser.PreParsers.Micros.PreParsers;
using PrisaZa.BriteFen.Objects;
using PrisaZa.BriteFen.Objects.Locations;
using PrisaZa.BriteFen.Objects.Logging;
using PrisaZa.BriteFen.Objects.Logging.Abstraction;
using PrisaZa.BriteFen.Objects.Messages;
using PrisaZa.BriteFen.Objects.Parsers;
using PrisaZa.BriteFen.Objects.TimeClocks;
using PrisaZa.BriteFen.Objects.Transactions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Location = PrisaZa.BriteFen.Objects.Locations.Location;
using PrisaZa.BriteFen.Objects.CashOperations;
using CashDrop = PrisaZa.EZ360Parser.PreParser.PreParsers.Micros.Models.CashDrop;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Micros
{
    /// <summary>
    /// The repositories and sub pre-parsers belong to the instance and live across Parse calls. The
    /// Send methods clear the repositories at the end of each Parse, so a completed call leaves
    /// nothing behind for the next one.
    /// </summary>
    internal class MicrosPreParser : PreParser
    {
        private readonly ILogging logger = MainLogger.GetLogger;
        private readonly ParserEventModule parserEventModule;

        internal MicrosPreParser(Repository repository, long processId) : base(repository, processId)
        {
            this.TransactionPreParser = new TransactionPreParser();
            this.TimeClockPreParser = new TimeClockPreParser();
            this.CashDropPreParser = new CashDropPreParser();

            this.CheckRepository = new CheckRepository();
            this.AttendanceRepository = new AttendanceRepository();
            this.NoSaleRepository = new NoSaleRepository();
            this.CashDropRepository = new CashDropRepository();           

            this.parserEventModule = ParserEventModule.GetInstance();
        }

        private TransactionPreParser TransactionPreParser { get; }
        private TimeClockPreParser TimeClockPreParser { get; }
        private CashDropPreParser CashDropPreParser { get; }

        public override ParserType ParserType => ParserType.MICROS;
        protected override MessageType SupportedMessageTypes => MessageType.ALL;

        private CheckRepository CheckRepository { get; }
        private AttendanceRepository AttendanceRepository { get; }
        private NoSaleRepository NoSaleRepository { get; }
        private CashDropRepository CashDropRepository { get; }

        /// <summary>
        /// Nothing is prepared here; all the work happens in Parse.
        /// </summary>
        public override void BeforeParse(IEnumerable<Message> messages)
        {
        }

        public override void Parse(IEnumerable<Message> messages)
        {
            logger.Trace("Parser - started parsing messages");

            // The messages are materialized into a list so statuses can be changed in place and
            // extracted messages can be appended to the same collection.
            var incomingMessages = messages.ToList();

            // PROCESSING messages are grouped by checksum, and only groups with more than one
            // member are kept. For example, three messages sharing a checksum give one entry with
            // Count 3.
            var duplicates = incomingMessages.Where(x => x.Status == MessageStatus.PROCESSING).GroupBy(y => y.Checksum)
                .Where(z => z.Count() > 1)
                .Select(k => new { Key = k.Key, Count = k.Count() });
            if (duplicates.Any())
            {
                // Take(Count - 1) marks all copies except the last in list order. Of three copies,
                // the first two become duplicates and the third is still processed.
                foreach (var i in duplicates)
                {
                    // This selects by checksum among messages still in PROCESSING status only.
                    incomingMessages.Where(m => m.Status == MessageStatus.PROCESSING && m.Checksum == i.Key).Take(i.Count - 1).ForEach(m =>
                    {
                        m.Status = MessageStatus.PREPARSER_ERROR_DUPLICATE_DATA;
                        logger.Trace($"Duplicate found (MessageID={m.ID}) and resolved.");
                    });
                }
            }
            logger.Trace("Finished checking for duplicates.");

            var newMessagesList = new List<Message>();
            // Extracted messages are collected separately and appended only after this loop, so
            // the loop never sees them and they are not passed through MessageExtractor again. The
            // duplicate check has already run, so extracted messages are never compared by
            // checksum.
            foreach (var message in incomingMessages.Where(m => m.Status == MessageStatus.PROCESSING))
            {
                XElement mainItem = null;
                try
                {
                    mainItem = XElement.Parse(message.Body);
                }
                catch (Exception)
                {
                    message.Status = MessageStatus.PREPARSER_ERROR_INVALID_XML;
                    logger.Error($"Invalid xml (MessageID={message.ID}).");
                    continue;
                }

                var returnList = MessageExtractor.Process(mainItem);
                // Body is rewritten from the parsed tree after Process runs, so whatever Process
                // leaves in mainItem is what the rest of Parse reads for this message.
                message.Body = mainItem.ToString();
                foreach (var messageItem in returnList)
                {
                    // Each extracted item becomes its own message with ID -1, and no checksum is
                    // set here. It inherits location, device and times from its parent, and the
                    // SpyMessage built from it later gets RawDataID -1.
                    var newMessage = new Message()
                    {
                        Body = messageItem.ToString(),
                        Status = MessageStatus.PROCESSING,
                        LocationID = message.LocationID,
                        DeviceID = message.DeviceID,
                        ID = -1,
                        UtcTime = message.UtcTime,
                        Utc = message.Utc,
                        LocalTime = message.LocalTime
                    };
                    newMessagesList.Add(newMessage);
                }
            }

            if (newMessagesList.Count != 0)
            {
                newMessagesList.ForEach(x => { incomingMessages.Add(x); });
            }
            // Every message in the list is classified, including ones that already have an error
            // status. The error branches below overwrite whatever status such a message had.
            foreach (var m in incomingMessages)
            {
                XElement element = null;
                try
                {
                    element = XElement.Parse(m.Body);
                }
                catch (Exception)
                {
                    m.Status = MessageStatus.PREPARSER_ERROR_INVALID_XML;
                    logger.Error($"Invalid xml (MessageID={m.ID}).");
                    continue;
                }
                // The kind of message is taken from the name of the grandchild reached through
                // first children: for <a><b><item/></b></a> it is item. Any missing level yields
                // null.
                var rootElementName = ((element?.FirstNode as XElement)?.FirstNode as XElement)?.Name.ToString();
                if (rootElementName == null)
                {
                    m.Status = MessageStatus.PREPARSER_ERROR_NOT_SUPPORTED_DATA;
                    logger.Warning($"Not supported data (element is null) (MessageID={m.ID}).");
                    continue;
                }

                // ToUpperInvariant makes the match ignore case, so Item and ITEM both select the
                // first case. Each case ends in continue, which moves on to the next message.
                switch (rootElementName.ToUpperInvariant())
                {
                    case "ITEM":
                    {
                        // Unlike the root name, the type is read from the last child of the last
                        // child. A type of P, in any case, marks a cash operation; any other
                        // value, including a missing type, marks a transaction.
                        var type = ((XElement)((XElement)element?.LastNode)?.LastNode)?.Elements()
                            ?.FirstOrDefault(y => y?.Name == "type")?.Value ?? string.Empty;
                        if (string.Equals(type, "P", StringComparison.OrdinalIgnoreCase))
                        {
                            m.MessageType = MessageType.CASH_OPERATION;
                            continue;
                        }
                        m.MessageType = MessageType.TRANSACTION;
                        continue;
                    }
                    case "ATTENDANCE":
                    {
                        m.MessageType = MessageType.TIME_CLOCK;
                        continue;
                    }
                    default:
                    {
                        m.MessageType = MessageType.UNKNOWN;
                        m.Status = MessageStatus.PREPARSER_ERROR_NOT_SUPPORTED_DATA;
                        break;
                    }
                }
            }
            // Only messages still PROCESSING after deduplication, XML checks and classification
            // are dispatched here.
            foreach (var m in incomingMessages.Where(m => m.Status == MessageStatus.PROCESSING))
            {
                var sm = new SpyMessage
                {
                    MessageType = m.MessageType,
                    RawDataID = m.ID,
                    Location = Location
                };
                try
                {
                    sm.Body = XElement.Parse(m.Body);
                    // The check number comes from chk_num under the first child of the first
                    // child, then from uws_trans_num, and finally defaults to -1. A value that is
                    // present but is not a whole number leaves CheckID unassigned.
                    var checkID = ((XElement)((XElement)sm?.Body?.FirstNode)?.FirstNode)?.Elements()?.FirstOrDefault(x => x?.Name == "chk_num")?.Value;
                    checkID ??= ((XElement)((XElement)sm?.Body?.FirstNode)?.FirstNode)?.Elements()?.FirstOrDefault(x => x?.Name == "uws_trans_num")?.Value;
                    checkID ??= "-1";
                    if (long.TryParse(checkID, out var parsedCheckId))
                    {
                        sm.CheckID = parsedCheckId;
                    }
                }
                catch (Exception)
                {
                    m.Status = MessageStatus.PREPARSER_ERROR_INVALID_XML;
                    logger.Error($"Invalid xml (MessageID={m.ID}).");
                    continue;
                }

                // When no register is found, the first known register is picked and put on sm.
                // With no registers known, the message is skipped and keeps Entry status, so it
                // is later marked Success.
                var register = GetRegister(sm);
                if (register == null)
                {
                    logger.Warning($"No register found for message: {sm.RawDataID}");
                    if (!Repository.Registers.Any())
                    {
                        continue;
                    }

                    register = Repository.Registers.Values.FirstOrDefault();
                    sm.Register = register;
                }
                else
                {
                    sm.Register = register;
                }

                // Routing follows the MessageType set during classification. Any other type throws
                // out of Parse before the Send calls run, so nothing collected so far is sent and
                // the repositories keep their contents.
                switch (sm.MessageType)
                {
                    case MessageType.TRANSACTION:
                        {
                            var type = ((XElement)((XElement)sm?.Body?.LastNode)?.LastNode)?.Elements()
                                ?.FirstOrDefault(y => y?.Name == "type")?.Value ?? string.Empty;
                            // Types S, C and X are compared without regard to case; every other
                            // type, including an empty one, goes to the no-sale repository.
                            if (string.Equals(type, "S", StringComparison.OrdinalIgnoreCase) ||
                                string.Equals(type, "C", StringComparison.OrdinalIgnoreCase) ||
                                string.Equals(type, "X", StringComparison.OrdinalIgnoreCase))
                            {
                                // It's a sales or void transaction
                                ParseTransaction(sm, m);
                            }
                            else
                            {
                                // It's a no sale transaction
                                ParseNoSaleTransaction(sm, m);
                            }

                            break;
                        }
                    case MessageType.TIME_CLOCK:
                        {
                            ParseTimeClock(sm, m);
                            break;
                        }
                    case MessageType.CASH_OPERATION:
                        {
                            ParseCashDrop(sm, m);
                            break;
                        }
                    default:
                        {
                            throw new NotSupportedException($"Not supported message type: {m.MessageType}.");
                        }
                }
            }
            // Sending starts only after every message has been stored, so each repository sees the
            // whole batch. The order is transactions (checks, then no-sales), then time clocks,
            // then cash drops.
            SendTransactions(CheckRepository.Checks);
            SendTimeClocks(AttendanceRepository.Attendances);
            SendCashDrops(CashDropRepository.CashDrops);
            // Any message still PROCESSING at this point becomes PARSED, whether or not it was
            // stored in a repository.
            incomingMessages.Where(m => m.Status == MessageStatus.PROCESSING).ForEach(m => { m.Status = MessageStatus.PARSED; });
            messages = incomingMessages;
        }

        public override void AfterParse(IEnumerable<Message> messages)
        {
        }

        /// <summary>
        /// Besides the checks passed in, this also drains NoSaleRepository, so the logged count
        /// covers both kinds. Entries already flagged IsProcessed are skipped, and both lists are
        /// cleared afterwards.
        /// </summary>
        private void SendTransactions(List<Check> checks)
        {
            var sentMessageCount = 0;
            foreach (var check in checks)
            {
                if (check.IsProcessed)
                {
                    continue;
                }
                var regularTransaction = TransactionPreParser.PreParseTransaction(check);
                // RawData must be well-formed XML. A parse failure here throws out of the loop,
                // which leaves the remaining checks unsent and the list uncleared.
                var transactionXML = XElement.Parse(regularTransaction.RawData);
                // The raw-data ID array holds only this transaction's RawDataID.
                parserEventModule.OnSendTransaction(this.ParserType, regularTransaction, transactionXML, new long[] { regularTransaction.RawDataID });
                sentMessageCount++;
                check.IsProcessed = true;
            }
            checks.Clear();
            foreach (var noSale in NoSaleRepository.NoSales)
            {
                if (noSale.IsProcessed)
                {
                    continue;
                }
                var noSaleTransaction = TransactionPreParser.PreParseNoSaleTransaction(noSale);
                var transactionXML = XElement.Parse(noSaleTransaction.RawData);
                parserEventModule.OnSendTransaction(this.ParserType, noSaleTransaction, transactionXML, new long[] { noSaleTransaction.RawDataID });
                sentMessageCount++;
                noSale.IsProcessed = true;
            }
            NoSaleRepository.NoSales.Clear();
            if (sentMessageCount != 0)
            {
                logger.Trace($"Sent {sentMessageCount} transactions.");
            }
        }

        /// <summary>
        /// Follows the same pattern as SendTransactions: each unprocessed attendance is converted,
        /// its RawData is parsed and published, and then the whole list is cleared.
        /// </summary>
        private void SendTimeClocks(List<Attendance> attendances)
        {
            var sentMessageCount = 0;
            foreach (var attendance in attendances)
            {
                if (attendance.IsProcessed)
                {
                    continue;
                }
                var timeClock = TimeClockPreParser.PreParseTimeClock(attendance);
                var timeClockXml = XElement.Parse(timeClock.RawData);

                parserEventModule.OnSendTimeClock(this.ParserType, timeClock, timeClockXml, new long[] { timeClock.RawDataID });
                sentMessageCount++;
                attendance.IsProcessed = true;
            }
            attendances.Clear();
            if (sentMessageCount != 0)
            {
                logger.Trace($"Sent {sentMessageCount} time clocks.");
            }
        }

        /// <summary>
        /// Unlike the other Send methods, the published XML comes from GenerateCashOperationXML and
        /// so carries an extra Checksum element.
        /// </summary>
        private void SendCashDrops(List<CashDrop> cashDrops)
        {
            var sentMessageCount = 0;
            foreach (var cashDrop in cashDrops)
            {
                if (cashDrop.IsProcessed)
                {
                    continue;
                }
                var cashOperation = CashDropPreParser.PreParseCashDrop(cashDrop);
                var cashOperationXML = GenerateCashOperationXML(cashOperation);
                parserEventModule.OnSendCashOperation(this.ParserType, cashOperation, cashOperationXML, new long[] { cashOperation.RawDataID });
                sentMessageCount++;
                cashDrop.IsProcessed = true;
            }
            cashDrops.Clear();
            if (sentMessageCount != 0)
            {
                logger.Trace($"Sent {sentMessageCount} cash drops.");
            }
        }

        /// <summary>
        /// This helper and the three below only store the message pair in the matching repository;
        /// conversion happens later in the Send methods.
        /// </summary>
        private void ParseTransaction(SpyMessage message, Message m)
        {
            CheckRepository.AddCheck(message, m);

        }

        private void ParseTimeClock(SpyMessage message, Message m)
        {
            AttendanceRepository.AddAttendace(message, m);
        }

        private void ParseNoSaleTransaction(SpyMessage message, Message m)
        {
            NoSaleRepository.AddNoSale(message, m);
        }

        private void ParseCashDrop(SpyMessage message, Message m)
        {
            CashDropRepository.AddCashDrop(message, m);
        }

        /// <summary>
        /// Looks up the register by number first and by terminal name second. If both fail, it
        /// returns a new Register holding that number and name, which is not added to
        /// Repository.Registers here; for example, uws_seq 12 with terminal_name Bar and no match
        /// gives Number 12, Name Bar. Null is returned only when the number is missing or is not an
        /// integer.
        /// </summary>
        private Register GetRegister(SpyMessage spyMessage)
        {
            Register register = null;

            // The terminal name and register number are read from the children of the last child
            // of the last child.
            var body = ((XElement)((XElement)spyMessage?.Body?.LastNode)?.LastNode)?.Elements();
            var terminalName = body?.FirstOrDefault(x => x?.Name == "terminal_name")?.Value ?? string.Empty;
            var registerNumberAsString = body?.FirstOrDefault(x => x?.Name == "uws_seq")?.Value ?? string.Empty;
            if (spyMessage.MessageType == MessageType.TIME_CLOCK)
            {
                // For time clocks, the number comes instead from the term_id attribute of the
                // root's last child, while the terminal name is still read from the place above.
                registerNumberAsString = ((XElement)spyMessage?.Body?.LastNode)?.Attribute("term_id")?.Value ?? string.Empty;
            }
            if (!string.IsNullOrEmpty(registerNumberAsString))
            {
                if (int.TryParse(registerNumberAsString, out var registerNumber))
                {
                    register = SearchEngine.SearchRegister(ParserType.MICROS, Repository.Registers.Values, registerNumber, SearchBy.NUMBER, Location);
                    if (register == null)
                    {
                        register = SearchEngine.SearchRegister(ParserType.MICROS, Repository.Registers.Values, terminalName, Location);
                        if (register == null)
                        {
                            register = new Register()
                            {
                                Number = registerNumber,
                                Name = terminalName,
                            };
                        }
                    }
                }
            }

            return register;
        }

        /// <summary>
        /// Parses RawData into a new tree and appends a Checksum element whose value attribute
        /// holds cd.Checksum. The RawData string itself is left unchanged.
        /// </summary>
        private XElement GenerateCashOperationXML(CashOperation cd)
        {
            var cdXml = XElement.Parse(cd.RawData);
            var cks = new XElement("Checksum", new XAttribute("value", cd.Checksum));
            cdXml.Add(cks);      
            return cdXml;
        }
    }
}
