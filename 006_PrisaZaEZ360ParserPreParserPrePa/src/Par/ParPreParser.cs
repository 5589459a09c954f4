using PrisaZa.EZ360Parser.PreParser.Common.Extensions;
using PrisaZa.EZ360Parser.PreParser.Common.TypedKey;
using PrisaZa.EZ360Parser.PreParser.Constructs;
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
        private readonly ParserEventModule parserEventModule;
        public readonly ParUtils ParUtils;
        public readonly static string WHITE_CHARS = @"";
        #endregion

        #region Constructors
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
        public override ParserType ParserType { get { return ParserType.Future_POS; } }
        protected override MessageType SupportedMessageTypes { get { return MessageType.Text | MessageType.Undefined | MessageType.TimeClock; } }

        #endregion

        #region BeforeParse
        public override void BeforeParse(IEnumerable<Message> messages)
        {
            foreach (var message in messages)
            {
                string strBody = message.Body;
                strBody = Regex.Replace(strBody, ParPreParser.WHITE_CHARS, string.Empty);
                strBody = Regex.Replace(strBody, "\r\ndi", string.Empty);
                strBody = Regex.Replace(strBody, "(?<!\r)\n", System.Environment.NewLine);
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
                var tokenType = default(TokenType);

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
                    case TokenType.ORDER_SALES:
                        message.MessageType = MessageType.Text;
                        transActionMessage.Add(new Tuple<TransactionType, Message>(TransactionType.ORDER_SALE, message));
                        break;

                    case TokenType.ORDER_VOID:
                        message.MessageType = MessageType.Text;
                        transActionMessage.Add(new Tuple<TransactionType, Message>(TransactionType.ORDER_VOID, message));
                        break;

                    case TokenType.CLOCK_IN:
                        message.MessageType = MessageType.TimeClock;
                        timeClockMessage.Add(new Tuple<TimeClockType, Message>(TimeClockType.CLOCK_IN, message));
                        break;

                    case TokenType.ITEM_CORRECTION:
                        message.MessageType = MessageType.Text;
                        transActionMessage.Add(new Tuple<TransactionType, Message>(TransactionType.ITEM_CORRECTION, message));
                        break;

                    case TokenType.JOB_IN:
                        message.MessageType = MessageType.TimeClock;
                        timeClockMessage.Add(new Tuple<TimeClockType, Message>(TimeClockType.CLOCK_IN, message));
                        break;

                    case TokenType.CLOCK_OUT:
                        message.MessageType = MessageType.TimeClock;
                        timeClockMessage.Add(new Tuple<TimeClockType, Message>(TimeClockType.CLOCK_OUT, message));
                        break;

                    case TokenType.BREAK_IN:
                        message.MessageType = MessageType.TimeClock;
                        timeClockMessage.Add(new Tuple<TimeClockType, Message>(TimeClockType.BREAK_IN, message));
                        break;

                    case TokenType.BREAK_OUT:
                        message.MessageType = MessageType.TimeClock;
                        timeClockMessage.Add(new Tuple<TimeClockType, Message>(TimeClockType.BREAK_OUT, message));
                        break;

                    default:
                        message.MessageType = MessageType.Undefined;
                        unknownMessages.Add(message);
                        break;
                }
            }
            logger.Information(string.Format("transactions={0}, time clocks={1}, unknown data={2}",
                transActionMessage.Count, timeClockMessage.Count, unknownMessages.Count));

            #region Duplicates
            var duplicates = from x in messages.Where(x => x.Status == MessageStatus.Initial)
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
                    messages.Where(x => x.MessageType == duplicate.Key.MessageType && x.Checksum == duplicate.Key.Checksum).
                        Take(duplicate.Count - 1).
                        ForEach(message =>
                        {
                            message.Status = MessageStatus.Duplicate;
                            logger.Trace(string.Format("Duplicate message (MessageID={0})", message.ID));
                        });
                }
            }
            #endregion

            if (transActionMessage.Any(t => t.Item1 == TransactionType.ITEM_CORRECTION && t.Item2.Status == MessageStatus.Initial))
            {
                foreach (var transaction in transActionMessage.Where(t => t.Item1 == TransactionType.ITEM_CORRECTION && t.Item2.Status == MessageStatus.Initial))
                {
                    PreParseItemCorrection(transaction.Item2);
                }
            }

            if (transActionMessage.Any(t => t.Item1 == TransactionType.ORDER_SALE && t.Item2.Status == MessageStatus.Initial))
            {
                foreach (var transaction in transActionMessage.Where(t => t.Item1 == TransactionType.ORDER_SALE && t.Item2.Status == MessageStatus.Initial))
                {
                    PreParseOrderSales(transaction.Item2);
                }
            }

            if (transActionMessage.Any(t => t.Item1 == TransactionType.ORDER_VOID && t.Item2.Status == MessageStatus.Initial))
            {
                foreach (var transaction in transActionMessage.Where(t => t.Item1 == TransactionType.ORDER_VOID && t.Item2.Status == MessageStatus.Initial))
                {
                    PreParseOrderVoid(transaction.Item2);
                }
            }

            if (timeClockMessage.Any(t => t.Item1 == TimeClockType.CLOCK_IN && t.Item2.Status == MessageStatus.Initial))
            {
                foreach (var timeClock in timeClockMessage.Where(t => t.Item1 == TimeClockType.CLOCK_IN && t.Item2.Status == MessageStatus.Initial))
                {
                    PreParseClockIn(timeClock.Item2);
                }
            }

            if (timeClockMessage.Any(t => t.Item1 == TimeClockType.CLOCK_OUT && t.Item2.Status == MessageStatus.Initial))
            {
                foreach (var timeClock in timeClockMessage.Where(t => t.Item1 == TimeClockType.CLOCK_OUT && t.Item2.Status == MessageStatus.Initial))
                {
                    PreParseClockOut(timeClock.Item2);
                }
            }

            if (timeClockMessage.Any(t => t.Item1 == TimeClockType.BREAK_IN && t.Item2.Status == MessageStatus.Initial))
            {
                foreach (var timeClock in timeClockMessage.Where(t => t.Item1 == TimeClockType.BREAK_IN && t.Item2.Status == MessageStatus.Initial))
                {
                    PreParseBreakOut(timeClock.Item2);
                }
            }

            if (timeClockMessage.Any(t => t.Item1 == TimeClockType.BREAK_OUT && t.Item2.Status == MessageStatus.Initial))
            {
                foreach (var timeClock in timeClockMessage.Where(t => t.Item1 == TimeClockType.BREAK_OUT && t.Item2.Status == MessageStatus.Initial))
                {
                    PreParseBreakIn(timeClock.Item2);
                }
            }

            if (unknownMessages.Any(message => message.Status == MessageStatus.Initial))
            {
                foreach (var message in unknownMessages.Where(message => message.Status == MessageStatus.Initial))
                {
                    PreParseUnknownData(message);
                }
            }

            messages.Where(message => message.Status == MessageStatus.Initial).
                ForEach(message => message.Status = MessageStatus.Parsed);
        }

        

        #region PreParse Methods
        public void PreParseBreakIn(Message message)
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

            parserEventModule.OnSendTimeClock(ParserType, timeClock, ParUtils.GenerateTimeClockXML(timeClock, ParserType.Future_POS),new[] { timeClock.RawDataID });

        }

        public void PreParseBreakOut(Message message)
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

            parserEventModule.OnSendTimeClock(ParserType, timeClock, ParUtils.GenerateTimeClockXML(timeClock, ParserType.Future_POS), new[] { timeClock.RawDataID });
        }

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

            parserEventModule.OnSendTimeClock(ParserType, timeClock, ParUtils.GenerateTimeClockXML(timeClock, ParserType.Future_POS), new[] { timeClock.RawDataID });
        }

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

            parserEventModule.OnSendTimeClock(ParserType, timeClock, ParUtils.GenerateTimeClockXML(timeClock, ParserType.Future_POS), new[] { timeClock.RawDataID });
        }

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

            var lines = ParUtils.PrepareTransactionLines(message, LineDefinitions);

            if (!ParUtils.SetTransactionDate(transaction, lines))
            {
                return;
            }

            if (!ParUtils.SetTransactionNumber(transaction, lines))
            {
                return;
            }

            parserEventModule.OnSendTransaction(ParserType, transaction, ParUtils.GenerateTransactionXML(transaction, ParserType.Future_POS), new[] { transaction.RawDataID });
        }

        public void PreParseOrderSales(Message message)
        {
            var transaction = new Transaction
            {
                Type = TransactionType.ORDER_SALE,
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

            if (transaction.Gross < 0)
                transaction.Type = TransactionType.ORDER_REFUND;

            parserEventModule.OnSendTransaction(ParserType, transaction, ParUtils.GenerateTransactionXML(transaction, ParserType.Future_POS), new[] { transaction.RawDataID });
        }

        public void PreParseOrderVoid(Message message)
        {
            var transaction = new Transaction
            {
                Type = TransactionType.ORDER_VOID,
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

            parserEventModule.OnSendTransaction(ParserType, transaction, ParUtils.GenerateTransactionXML(transaction, ParserType.Future_POS), new[] { transaction.RawDataID });
        }

        public void PreParseUnknownData(Message message)
        {
            message.Status = MessageStatus.UnknownData;

            var xmlData = new XElement("POSOutput", new XAttribute("vendor", System.Enum.GetName(typeof(ParserType), ParserType)));
            xmlData.Add(new XElement("RawData", message.Body));

            parserEventModule.OnSendData(Location, ParserType, message, xmlData, new[] { message.ID });
        }
        #endregion
    }
}
