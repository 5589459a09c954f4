using PrisaZa.EZ360Parser.PreParser.Modules;
using PrisaZa.EZ360Parser.PreParser.PreParsers.Verifone.Tools;
using PrisaZa.BriteFen.Objects;
using PrisaZa.BriteFen.Objects.CashOperations;
using PrisaZa.BriteFen.Objects.Logging;
using PrisaZa.BriteFen.Objects.Messages;
using PrisaZa.BriteFen.Objects.Parsers;
using PrisaZa.BriteFen.Objects.Reports;
using PrisaZa.BriteFen.Objects.Transactions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Verifone
{
    /// <summary>
    /// Verifone journal lines, one per message. The lines of one source (the part of Source before
    /// ':') in a batch form one group, which is closed at the end of the batch and sent by its
    /// type: a cash operation for pay-ins and paid-outs, a report, or else a transaction.
    /// </summary>
    internal class VerifonePreParser : PreParser
    {
        private readonly ParserEventModule _parserEventModule;

        private readonly MainLogger _logger;

        internal VerifonePreParser(Repository repository, long processId) : base(repository, processId)
        {
            _parserEventModule = ParserEventModule.GetInstance();
            _logger = MainLogger.GetLogger;
        }

        public override ParserType ParserType => ParserType.VERIFONE;

        protected override MessageType SupportedMessageTypes => MessageType.TRANSACTION | MessageType.CASH_OPERATION | MessageType.REPORT;

        public override void Parse(IEnumerable<Message> messages)
        {
            var groups = new Dictionary<string, VerifoneEventGroup>();

            foreach (var message in messages.OrderBy(m => m.ID))
            {
                if (string.IsNullOrEmpty(message.Body))
                {
                    message.Status = MessageStatus.PREPARSER_ERROR_INVAILD_INPUT_DATA;
                    continue;
                }

                var source = (message.Source ?? string.Empty).Split(':')[0];

                if (!groups.TryGetValue(source, out var group))
                {
                    group = new VerifoneEventGroup
                    {
                        Source = source,
                        CreatedOn = message.LocalTime.ToString("yyyy-MM-dd HH:mm:ss"),
                        Number = message.UtcTime.ToString("yyMMddHHmmssff"),
                        Register = (int)message.DeviceID
                    };
                    groups.Add(source, group);
                }

                group.Events.Add(new VerifoneEvent { Message = message, Register = (int)message.DeviceID });
            }

            foreach (var group in groups.Values)
            {
                group.IsClosed = true;

                try
                {
                    SendGroup(group);
                    group.IsSent = true;
                    group.Events.ForEach(e => e.Message.Status = MessageStatus.PARSED);
                }
                catch (Exception ex)
                {
                    _logger.Error("Message sending error.", ex);
                    group.Events.ForEach(e => e.Message.Status = MessageStatus.PREPARSER_ERROR_INVAILD_INPUT_DATA);
                }
            }
        }

        private void SendGroup(VerifoneEventGroup group)
        {
            var first = group.Events.First().Message;
            var ids = group.Events.Select(e => e.Message.ID).ToArray();
            var register = SearchEngine.SearchRegister(ParserType, Repository.Registers.Values, group.Register, SearchBy.ID, Location);
            var rawData = group.GetRawData();

            switch (group.Type)
            {
                case TransactionType.PAIDIN:
                case TransactionType.PAIDOUT:
                    var cashOperation = new CashOperation { Type = group.Type };
                    Fill(cashOperation, group, first, register, rawData);
                    _parserEventModule.OnSendCashOperation(ParserType, cashOperation, rawData, ids);
                    break;
                case TransactionType.REPORT:
                    var report = new Report();
                    Fill(report, group, first, register, rawData);
                    _parserEventModule.OnSendReport(ParserType, report, rawData, ids);
                    break;
                default:
                    var transaction = new Transaction { Type = group.Type };
                    Fill(transaction, group, first, register, rawData);
                    _parserEventModule.OnSendTransaction(ParserType, transaction, rawData, ids);
                    break;
            }
        }

        private void Fill(IPreParserObject preParserObject, VerifoneEventGroup group, Message first, BriteFen.Objects.Locations.Register register, XElement rawData)
        {
            preParserObject.NumberRaw = group.Number;
            preParserObject.Location = Location;
            preParserObject.Register = register;
            preParserObject.Utc = first.Utc;
            preParserObject.UtcTime = first.UtcTime;
            preParserObject.LocalTime = first.LocalTime;
            preParserObject.RawData = rawData.ToString();
            preParserObject.RawDataID = first.ID;
        }
    }
}
