/*
 * SoftPOS entry point: it logs the start and end of a run, and its Parse drives MessageListHandler
 * over the incoming batch.
 */
using System.Collections.Generic;

using PrisaZa.BriteFen.Objects.Locations;
using PrisaZa.BriteFen.Objects.Parsers;
using PrisaZa.BriteFen.Objects.Messages;
using PrisaZa.BriteFen.Objects.CashOperations;
using PrisaZa.BriteFen.Objects.Logging;
using PrisaZa.BriteFen.Objects.Logging.Abstraction;
using PrisaZa.EZ360DataInterface.Objects;
using PrisaZa.BriteFen.Objects;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.SoftPOS
{
    internal class SoftPOSPreParser : PrisaZa.EZ360Parser.PreParser.PreParser
    {
        private readonly MessageListHandler _messageListHandler;
        private readonly ILogging _logger;

        public SoftPOSPreParser(BriteFen.Objects.Repository repository, long processId) : base(repository, processId)
        {
            _logger = MainLogger.GetLogger;
            _messageListHandler = new MessageListHandler(this);
        }

        public override ParserType ParserType => ParserType.SOFTPOS;

        /// <summary>
        /// Lists transactions, cash operations, heartbeats and time clocks as a bitwise
        /// combination.
        /// </summary>
        protected override MessageType SupportedMessageTypes => MessageType.TRANSACTION | MessageType.CASH_OPERATION | MessageType.HEARTBEAT | MessageType.TIME_CLOCK;

        public override void AfterParse(IEnumerable<Message> messages)
        {
            _logger.Information($"End of parsing messages.", ParserType, ProcessID);
        }

        public override void BeforeParse(IEnumerable<Message> messages)
        {
            _logger.Information($"Begin of parsing messages.", ParserType, ProcessID);
        }
        
        public override void Parse(IEnumerable<Message> messages)
        {
            // Ordering first also materializes the list, so the checksum, duplicate and status
            // passes all work on the same objects; checksums must exist before RemoveDuplicates
            // groups by them.
            messages = _messageListHandler.OrderMessages(messages);            
            _messageListHandler.CalculateChecksum(messages);
            var uniqueMessages = _messageListHandler.RemoveDuplicates(messages);
            _messageListHandler.ParseMessages(uniqueMessages);
            // Runs on the full list, not uniqueMessages, so every message still PROCESSING after
            // parsing becomes PARSED while duplicates and failures keep their error status.
            _messageListHandler.UpdateMessageStatus(messages);
        }
    }
}
