/*
 * Groups journal messages by their Source string, in ascending message ID order, and sends each
 * group as one transaction through the ParserEventModule. Parse first builds all groups, then
 * closes and sends them one by one. A sending failure affects only the messages of that group,
 * which are marked as invalid input, while the other groups go on. The first message of a group
 * supplies its number, times and raw data id.
 */
using PrisaZa.EZ360Parser.PreParser.Modules;
using PrisaZa.EZ360Parser.PreParser.PreParsers.Verifone.Tools;
using PrisaZa.BriteFen.Objects;
using PrisaZa.BriteFen.Objects.Logging;
using PrisaZa.BriteFen.Objects.Messages;
using PrisaZa.BriteFen.Objects.Parsers;
using PrisaZa.BriteFen.Objects.Transactions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Verifone
{
    /// <summary>
    /// Verifone journal lines, one per message. The lines of one register (the whole Source; the
    /// register number follows ':') in a batch form one group, which is closed at the end of the
    /// batch and sent as a transaction.
    /// </summary>
    internal class VerifonePreParser : PreParser
    {
        private readonly ParserEventModule _parserEventModule;

        private readonly MainLogger _logger;

        internal VerifonePreParser(Repository repository, long processId) : base(repository, processId)
        {
            // Both come from static accessors, not from the constructor's arguments.
            _parserEventModule = ParserEventModule.GetInstance();
            _logger = MainLogger.GetLogger;
        }

        public override ParserType ParserType => ParserType.VERIFONE;

        protected override MessageType SupportedMessageTypes => MessageType.TRANSACTION | MessageType.CASH_OPERATION | MessageType.REPORT;

        public override void Parse(IEnumerable<Message> messages)
        {
            var groups = new Dictionary<string, VerifoneEventGroup>();

            // Ordering by ID makes the first event of each group its lowest-ID message, which
            // SendGroup uses for the times and RawDataID.
            foreach (var message in messages.OrderBy(m => m.ID))
            {
                // Messages with empty bodies are marked invalid and join no group.
                if (string.IsNullOrEmpty(message.Body))
                {
                    message.Status = MessageStatus.PREPARSER_ERROR_INVAILD_INPUT_DATA;
                    continue;
                }

                var source = message.Source ?? string.Empty;
                // The text after the last ':' is read as the register number, so a Source ending
                // in ':12' gives 12. With no ':' the whole Source is tried, and a failed parse
                // leaves 0.
                int.TryParse(source.Split(':').Last(), out var register);

                if (!groups.TryGetValue(source, out var group))
                {
                    // The group's Number and CreatedOn come from the first message seen for that
                    // Source; later messages only add events.
                    group = new VerifoneEventGroup
                    {
                        Source = source,
                        CreatedOn = message.LocalTime.ToString("yyyy-MM-dd HH:mm:ss"),
                        Number = message.UtcTime.ToString("yyMMddHHmmssff"),
                        Register = register
                    };
                    groups.Add(source, group);
                }

                group.Events.Add(new VerifoneEvent { Message = message, Register = register });
            }

            foreach (var group in groups.Values)
            {
                // The group is closed before sending, so it stays closed even when sending fails.
                group.IsClosed = true;

                try
                {
                    SendGroup(group);
                    group.IsSent = true;
                    // Statuses become PARSED only after SendGroup returns without an exception.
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
            // A group always holds at least one event, since it is created only while adding one.
            var first = group.Events.First().Message;
            var ids = group.Events.Select(e => e.Message.ID).ToArray();
            var register = SearchEngine.SearchRegister(ParserType, Repository.Registers.Values, group.Register, SearchBy.NUMBER, Location);
            var rawData = group.GetRawData();

            var transaction = new Transaction { Type = group.Type };
            Fill(transaction, group, first, register, rawData);
            _parserEventModule.OnSendTransaction(ParserType, transaction, rawData, ids);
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
