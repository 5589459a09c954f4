/*
 * Entry point for Simphony message batches: builds one MessageSender around itself and one
 * MessageProcessor around that sender, and passes each batch through them.
 */
using System.Collections.Generic;
using PrisaZa.BriteFen.Objects;
using PrisaZa.BriteFen.Objects.Transactions;
using PrisaZa.BriteFen.Objects.Messages;
using PrisaZa.BriteFen.Objects.Parsers;
using PrisaZa.BriteFen.Objects.Configurations;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.MicrosSimphony
{
    internal class MicrosSimphonyPreParser : PreParser
    {
        private readonly IMessageSender _messageSender;
        private readonly IMessageProcessor _messageProcessor;

        public MicrosSimphonyPreParser(Repository repository, PreParserConfiguration configuration)
            : base(repository, configuration.ProcessID)
        {
            _messageSender = new MessageSender(this);
            _messageProcessor = new MessageProcessor(_messageSender, configuration);
        }

        public override ParserType ParserType => ParserType.MICROSSIMPHONY;
        /// <summary>
        /// Transactions, time clocks and cash operations, the three object kinds MessageSender
        /// produces.
        /// </summary>
        protected override MessageType SupportedMessageTypes => MessageType.TRANSACTION | MessageType.TIME_CLOCK | MessageType.CASH_OPERATION;

        public override void Parse(IEnumerable<Message> messages)
        {
            // Sorts, processes, then finalizes statuses; UpdateMessages runs last so it sees the
            // statuses set during processing.
            var orderedMessages = _messageProcessor.OrderMessages(messages);
            _messageProcessor.ProcessMessages(orderedMessages);
            _messageProcessor.UpdateMessages(orderedMessages);
        }
    }
}
