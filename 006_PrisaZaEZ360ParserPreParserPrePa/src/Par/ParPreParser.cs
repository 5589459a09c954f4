/*
 * Prepares PAR point-of-sale messages for downstream handling: it normalizes their line breaks,
 * classifies each one against message token definitions, flags duplicates, and raises one event
 * per surviving message through the parser event module. Parse drives the flow, first setting
 * every message's MessageType, then grouping by that type and checksum to mark repeats, then
 * calling the PreParse method for each category in a fixed order. Transactions are built from
 * line-level token matches via ParUtils and sent only when a date and number can be set. Time
 * clocks are sent directly, and unmatched messages are reported as raw data with an error status.
 */
using PrisaZa.EZ360Parser.PreParser.Common.Extensions;
using PrisaZa.EZ360Parser.PreParser.Modules;
using PrisaZa.BriteFen.Objects;
using PrisaZa.BriteFen.Objects.Logging;
using PrisaZa.BriteFen.Objects.Logging.Abstraction;
using PrisaZa.BriteFen.Objects.Messages;
using PrisaZa.BriteFen.Objects.Parsers;
using PrisaZa.BriteFen.Objects.TimeClocks;
using PrisaZa.BriteFen.Objects.Tokens;
using PrisaZa.BriteFen.Objects.Transactions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Par
{
    internal class ParPreParser : PreParser
    {
        #region Variable Declarations
        private readonly ILogging logger = MainLogger.GetLogger;
        /// <summary>
        /// Obtained from ParserEventModule.GetInstance in the constructor and used by every
        /// PreParse method to emit time clock, transaction and data events.
        /// </summary>
        private readonly ParserEventModule parserEventModule;
        /// <summary>
        /// Holds the helpers that split a message into matched lines, fill transaction fields, and
        /// build the XML payloads that are passed along with each event.
        /// </summary>
        public readonly ParUtils ParUtils;
        public readonly static string WHITE_CHARS = @"";
        #endregion

        #region Constructors
        /// <summary>
        /// Stores the message-level and line-level token definitions; MessageDefinitions classifies
        /// whole bodies in Parse, while LineDefinitions is only consulted when building
        /// transactions.
        /// </summary>
        internal ParPreParser(Repository repository, long processId, IEnumerable<TokenDefinition> messageDefinitions, IEnumerable<TokenDefinition> lineDefinitions)
            : base(repository, processId)
        {
            MessageDefinitions = messageDefinitions;
            LineDefinitions = lineDefinitions;
            ParUtils = new ParUtils();
            parserEventModule = ParserEventModule.GetInstance();
        }
        #endregion

        #region Properties
        public IEnumerable<TokenDefinition> LineDefinitions { get; }
        public IEnumerable<TokenDefinition> MessageDefinitions { get; }
        public override ParserType ParserType { get { return ParserType.PAR; } }
        /// <summary>
        /// The flag combination matches exactly the three MessageType values that Parse assigns:
        /// TRANSACTION, TIME_CLOCK and DATA for unmatched bodies.
        /// </summary>
        protected override MessageType SupportedMessageTypes { get { return MessageType.TRANSACTION | MessageType.DATA | MessageType.TIME_CLOCK; } }

        #endregion

        #region BeforeParse
        /// <summary>
        /// Normalizes each body in place so that token definitions see consistent CRLF line breaks;
        /// the steps run in this order and later ones depend on earlier results.
        /// </summary>
        public override void BeforeParse(IEnumerable<Message> messages)
        {
            foreach (var message in messages)
            {
                string strBody = message.Body;
                strBody = Regex.Replace(strBody, ParPreParser.WHITE_CHARS, string.Empty);
                // Removes every CRLF immediately followed by "di", joining that text onto the
                // previous line; this runs before bare LFs are converted, so an LF-only break
                // before "di" is not removed.
                strBody = Regex.Replace(strBody, "\r\ndi", string.Empty);
                // The negative lookbehind turns only bare LF characters into Environment.NewLine
                // and leaves existing CRLF pairs untouched, so "A\nB\r\nC" becomes "A\r\nB\r\nC"
                // when NewLine is CRLF.
                strBody = Regex.Replace(strBody, "(?<!\r)\n", System.Environment.NewLine);
                // Collapses runs of two or more CRLF pairs into one break, e.g. "A\r\n\r\n\r\nB"
                // becomes "A\r\nB"; the pattern matches a literal CRLF, so this depends on the
                // previous step having produced CRLF.
                strBody = Regex.Replace(strBody, @"(\r\n){2,}", System.Environment.NewLine);
                message.Body = strBody.Trim();
            }
        }
        #endregion
        
        public override void Parse(IEnumerable<Message> messages)
        {
            var transActionMessage = new List<Tuple<TransactionType, Message>>();
            var timeClockMessage = new List<Tuple<TimeClockType, Message>>();
            var unknownMessages = new List<Message>();

            foreach (var message in messages)
            {
                // If no definition matches, tokenType stays at default(TokenType) and reaches the
                // default branch below unless that enum value is one of the listed cases.
                var tokenType = default(TokenType);

                // The first matching definition wins, so the order of MessageDefinitions decides
                // the outcome when more than one pattern fits a body.
                foreach (var messageDefinition in MessageDefinitions)
                {
                    if (messageDefinition.IsMatch(message.Body))
                    {
                        tokenType = messageDefinition.Type;
                        break;
                    }
                }

                switch (tokenType)
                {
                    case TokenType.PAR_MESSAGE_ORDER_SALE:
                        message.MessageType = MessageType.TRANSACTION;
                        transActionMessage.Add(new Tuple<TransactionType, Message>(TransactionType.SALE, message));
                        break;

                    case TokenType.PAR_MESSAGE_ORDER_VOID:
                        message.MessageType = MessageType.TRANSACTION;
                        transActionMessage.Add(new Tuple<TransactionType, Message>(TransactionType.VOID, message));
                        break;

                    case TokenType.PAR_MESSAGE_CLOCK_IN:
                        message.MessageType = MessageType.TIME_CLOCK;
                        timeClockMessage.Add(new Tuple<TimeClockType, Message>(TimeClockType.CLOCK_IN, message));
                        break;

                    case TokenType.PAR_MESSAGE_ITEM_CORRECTION:
                        message.MessageType = MessageType.TRANSACTION;
                        transActionMessage.Add(new Tuple<TransactionType, Message>(TransactionType.ITEM_CORRECTION, message));
                        break;

                    // Order time clock messages are handled in the clock-in path, the same as
                    // PAR_MESSAGE_CLOCK_IN.
                    case TokenType.PAR_MESSAGE_ORDER_TIMECLOCK:
                        message.MessageType = MessageType.TIME_CLOCK;
                        timeClockMessage.Add(new Tuple<TimeClockType, Message>(TimeClockType.CLOCK_IN, message));
                        break;

                    case TokenType.PAR_MESSAGE_CLOCK_OUT:
                        message.MessageType = MessageType.TIME_CLOCK;
                        timeClockMessage.Add(new Tuple<TimeClockType, Message>(TimeClockType.CLOCK_OUT, message));
                        break;

                    case TokenType.PAR_MESSAGE_BREAK_IN:
                        message.MessageType = MessageType.TIME_CLOCK;
                        timeClockMessage.Add(new Tuple<TimeClockType, Message>(TimeClockType.BREAK_IN, message));
                        break;

                    case TokenType.PAR_MESSAGE_BREAK_OUT:
                        message.MessageType = MessageType.TIME_CLOCK;
                        timeClockMessage.Add(new Tuple<TimeClockType, Message>(TimeClockType.BREAK_OUT, message));
                        break;

                    default:
                        // Unmatched messages are marked DATA so that they take part in duplicate
                        // grouping, and are later reported by PreParseUnknownData.
                        message.MessageType = MessageType.DATA;
                        unknownMessages.Add(message);
                        break;
                }
            }
            logger.Information(string.Format("transactions={0}, time clocks={1}, unknown data={2}",
                transActionMessage.Count, timeClockMessage.Count, unknownMessages.Count));

            #region Duplicates
            // This runs after classification because MessageType, which is part of the grouping
            // key, is only set in the loop above; only messages still PROCESSING are counted.
            var duplicates = from x in messages.Where(x => x.Status == MessageStatus.PROCESSING)
                             group x by new { x.MessageType, x.Checksum } into y
                             where y.Count() > 1
                             select new
                             {
                                 Key = new { MessageType = y.Key.MessageType, Checksum = y.Key.Checksum },
                                 Count = y.Count()
                             };

            if (duplicates.Any())
            {
                foreach (var duplicate in duplicates)
                {
                    // Taking Count - 1 flags all but the last match in enumeration order. For
                    // example, with three matching messages that are all PROCESSING, Count is 3,
                    // the first two are flagged as duplicates, and the third goes on to be
                    // pre-parsed.
                    messages.Where(x => x.MessageType == duplicate.Key.MessageType && x.Checksum == duplicate.Key.Checksum).
                        Take(duplicate.Count - 1).
                        ForEach(message =>
                        {
                            message.Status = MessageStatus.PREPARSER_ERROR_DUPLICATE_DATA;
                            logger.Trace(string.Format("Duplicate message (MessageID={0})", message.ID));
                        });
                }
            }
            #endregion

            // Each category is handled in turn: item corrections, sales, voids, clock-ins,
            // clock-outs, break-ins, break-outs, then unknown data. The PROCESSING filter skips
            // messages that were just flagged as duplicates.
            if (transActionMessage.Any(t => t.Item1 == TransactionType.ITEM_CORRECTION && t.Item2.Status == MessageStatus.PROCESSING))
            {
                foreach (var transaction in transActionMessage.Where(t => t.Item1 == TransactionType.ITEM_CORRECTION && t.Item2.Status == MessageStatus.PROCESSING))
                {
                    PreParseItemCorrection(transaction.Item2);
                }
            }

            if (transActionMessage.Any(t => t.Item1 == TransactionType.SALE && t.Item2.Status == MessageStatus.PROCESSING))
            {
                foreach (var transaction in transActionMessage.Where(t => t.Item1 == TransactionType.SALE && t.Item2.Status == MessageStatus.PROCESSING))
                {
                    PreParseOrderSales(transaction.Item2);
                }
            }

            if (transActionMessage.Any(t => t.Item1 == TransactionType.VOID && t.Item2.Status == MessageStatus.PROCESSING))
            {
                foreach (var transaction in transActionMessage.Where(t => t.Item1 == TransactionType.VOID && t.Item2.Status == MessageStatus.PROCESSING))
                {
                    PreParseOrderVoid(transaction.Item2);
                }
            }

            if (timeClockMessage.Any(t => t.Item1 == TimeClockType.CLOCK_IN && t.Item2.Status == MessageStatus.PROCESSING))
            {
                foreach (var timeClock in timeClockMessage.Where(t => t.Item1 == TimeClockType.CLOCK_IN && t.Item2.Status == MessageStatus.PROCESSING))
                {
                    PreParseClockIn(timeClock.Item2);
                }
            }

            if (timeClockMessage.Any(t => t.Item1 == TimeClockType.CLOCK_OUT && t.Item2.Status == MessageStatus.PROCESSING))
            {
                foreach (var timeClock in timeClockMessage.Where(t => t.Item1 == TimeClockType.CLOCK_OUT && t.Item2.Status == MessageStatus.PROCESSING))
                {
                    PreParseClockOut(timeClock.Item2);
                }
            }

            if (timeClockMessage.Any(t => t.Item1 == TimeClockType.BREAK_IN && t.Item2.Status == MessageStatus.PROCESSING))
            {
                foreach (var timeClock in timeClockMessage.Where(t => t.Item1 == TimeClockType.BREAK_IN && t.Item2.Status == MessageStatus.PROCESSING))
                {
                    PreParseBreakIn(timeClock.Item2);
                }
            }

            if (timeClockMessage.Any(t => t.Item1 == TimeClockType.BREAK_OUT && t.Item2.Status == MessageStatus.PROCESSING))
            {
                foreach (var timeClock in timeClockMessage.Where(t => t.Item1 == TimeClockType.BREAK_OUT && t.Item2.Status == MessageStatus.PROCESSING))
                {
                    PreParseBreakOut(timeClock.Item2);
                }
            }

            if (unknownMessages.Any(message => message.Status == MessageStatus.PROCESSING))
            {
                foreach (var message in unknownMessages.Where(message => message.Status == MessageStatus.PROCESSING))
                {
                    PreParseUnknownData(message);
                }
            }

            // Whatever is still PROCESSING is marked PARSED. Unknown data does not reach this
            // state, because PreParseUnknownData has already set an error status on it.
            messages.Where(message => message.Status == MessageStatus.PROCESSING).
                ForEach(message => message.Status = MessageStatus.PARSED);
        }

        

        #region PreParse Methods
        /// <summary>
        /// Copies the message's checksum, body, time fields and ID into a BREAK_OUT time clock,
        /// then sends it with its generated XML. The single-element ID array links the event to its
        /// source message.
        /// </summary>
        public void PreParseBreakOut(Message message)
        {
            var timeClock = new TimeClock
            {
                Type = TimeClockType.BREAK_OUT,
                Checksum = message.Checksum,
                RawData = message.Body,
                Utc = message.Utc,
                UtcTime = message.UtcTime,
                LocalTime = message.LocalTime,
                Location = Location,
                RawDataID = message.ID
            };

            parserEventModule.OnSendTimeClock(ParserType, timeClock, ParUtils.GenerateTimeClockXML(timeClock, ParserType.PAR),new[] { timeClock.RawDataID });

        }

        /// <summary>
        /// Builds the same kind of time clock record as PreParseBreakOut, but with the type set to
        /// BREAK_IN. It is sent without any line parsing or validation.
        /// </summary>
        public void PreParseBreakIn(Message message)
        {
            var timeClock = new TimeClock
            {
                Type = TimeClockType.BREAK_IN,
                Checksum = message.Checksum,
                RawData = message.Body,
                Utc = message.Utc,
                UtcTime = message.UtcTime,
                LocalTime = message.LocalTime,
                Location = Location,
                RawDataID = message.ID
            };

            parserEventModule.OnSendTimeClock(ParserType, timeClock, ParUtils.GenerateTimeClockXML(timeClock, ParserType.PAR), new[] { timeClock.RawDataID });
        }

        /// <summary>
        /// Handles both PAR_MESSAGE_CLOCK_IN and PAR_MESSAGE_ORDER_TIMECLOCK messages, emitting a
        /// CLOCK_IN time clock with the message's metadata and the base class Location.
        /// </summary>
        public void PreParseClockIn(Message message)
        {
            var timeClock = new TimeClock
            {
                Type = TimeClockType.CLOCK_IN,
                Checksum = message.Checksum,
                RawData = message.Body,
                Utc = message.Utc,
                UtcTime = message.UtcTime,
                LocalTime = message.LocalTime,
                Location = Location,
                RawDataID = message.ID
            };

            parserEventModule.OnSendTimeClock(ParserType, timeClock, ParUtils.GenerateTimeClockXML(timeClock, ParserType.PAR), new[] { timeClock.RawDataID });
        }

        /// <summary>
        /// Emits a CLOCK_OUT time clock built from the message metadata in the same way as the
        /// other time clock methods.
        /// </summary>
        public void PreParseClockOut(Message message)
        {
            var timeClock = new TimeClock
            {
                Type = TimeClockType.CLOCK_OUT,
                Checksum = message.Checksum,
                RawData = message.Body,
                Utc = message.Utc,
                UtcTime = message.UtcTime,
                LocalTime = message.LocalTime,
                Location = Location,
                RawDataID = message.ID
            };

            parserEventModule.OnSendTimeClock(ParserType, timeClock, ParUtils.GenerateTimeClockXML(timeClock, ParserType.PAR), new[] { timeClock.RawDataID });
        }

        /// <summary>
        /// Builds an ITEM_CORRECTION transaction and sends it only if both the date and the
        /// transaction number can be set from the matched lines. Gross is not computed for this
        /// type.
        /// </summary>
        public void PreParseItemCorrection(Message message)
        {
            var transaction = new Transaction
            {
                Type = TransactionType.ITEM_CORRECTION,
                Checksum = message.Checksum,
                RawData = message.Body,
                Utc = message.Utc,
                UtcTime = message.UtcTime,
                LocalTime = message.LocalTime,
                Location = Location,
                RawDataID = message.ID
            };

            // The lines are produced once and shared by every ParUtils setter that follows, so the
            // date, number and, for sales, the gross all come from the same matched lines.
            var lines = ParUtils.PrepareTransactionLines(message, LineDefinitions);

            // The date is checked first; on failure the method returns before the number is
            // examined, and no transaction event is sent.
            if (!ParUtils.SetTransactionDate(transaction, lines))
            {
                return;
            }

            if (!ParUtils.SetTransactionNumber(transaction, lines))
            {
                return;
            }

            parserEventModule.OnSendTransaction(ParserType, transaction, ParUtils.GenerateTransactionXML(transaction, ParserType.PAR), new[] { transaction.RawDataID });
        }

        /// <summary>
        /// Builds a SALE transaction through the same date and number checks as the other
        /// transaction types, then also reads the gross amount, which can turn the sale into a
        /// refund.
        /// </summary>
        public void PreParseOrderSales(Message message)
        {
            var transaction = new Transaction
            {
                Type = TransactionType.SALE,
                Checksum = message.Checksum,
                RawData = message.Body,
                Utc = message.Utc,
                UtcTime = message.UtcTime,
                LocalTime = message.LocalTime,
                Location = Location,
                RawDataID = message.ID
            };

            var lines = ParUtils.PrepareTransactionLines(message, LineDefinitions);

            if (!ParUtils.SetTransactionDate(transaction, lines))
            {
                return;
            }

            if (!ParUtils.SetTransactionNumber(transaction, lines))
            {
                return;
            }

            ParUtils.SetTransactionGross(transaction, lines);

            // A negative gross reclassifies the sale, e.g. a gross of -5.00 is sent as REFUND. A
            // gross of zero stays SALE, because the test is strictly less than zero.
            if (transaction.Gross < 0)
                transaction.Type = TransactionType.REFUND;

            parserEventModule.OnSendTransaction(ParserType, transaction, ParUtils.GenerateTransactionXML(transaction, ParserType.PAR), new[] { transaction.RawDataID });
        }

        /// <summary>
        /// Builds a VOID transaction; like item corrections it needs a date and a transaction
        /// number, and no gross is read.
        /// </summary>
        public void PreParseOrderVoid(Message message)
        {
            var transaction = new Transaction
            {
                Type = TransactionType.VOID,
                Checksum = message.Checksum,
                RawData = message.Body,
                Utc = message.Utc,
                UtcTime = message.UtcTime,
                LocalTime = message.LocalTime,
                Location = Location,
                RawDataID = message.ID
            };

            var lines = ParUtils.PrepareTransactionLines(message, LineDefinitions);

            if (!ParUtils.SetTransactionDate(transaction, lines))
            {
                return;
            }

            if (!ParUtils.SetTransactionNumber(transaction, lines))
            {
                return;
            }

            parserEventModule.OnSendTransaction(ParserType, transaction, ParUtils.GenerateTransactionXML(transaction, ParserType.PAR), new[] { transaction.RawDataID });
        }

        /// <summary>
        /// Reports a body that matched no message definition. Its status is set to the unknown-type
        /// error first, so the final pass in Parse does not mark it PARSED.
        /// </summary>
        public void PreParseUnknownData(Message message)
        {
            message.Status = MessageStatus.PREPARSER_ERROR_UNKNOWN_MESSAGE_TYPE;

            // Enum.GetName puts the parser type's name, "PAR" here, into the vendor attribute. The
            // resulting payload is <POSOutput vendor="PAR"><RawData>body</RawData></POSOutput>,
            // with the body text escaped by XElement.
            var xmlData = new XElement("POSOutput", new XAttribute("vendor", System.Enum.GetName(typeof(ParserType), ParserType)));
            xmlData.Add(new XElement("RawData", message.Body));

            // Unlike the time clock and transaction events, this call also passes Location
            // explicitly, together with the message itself and its ID.
            parserEventModule.OnSendData(Location, ParserType, message, xmlData, new[] { message.ID });
        }
        #endregion
    }
}
