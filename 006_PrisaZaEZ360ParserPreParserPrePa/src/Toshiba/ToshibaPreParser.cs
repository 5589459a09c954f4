/*
 * Toshiba pre-parser that wires its sender and processor together and runs each batch of messages
 * through them.
 */
using System.Collections.Generic;
using System.Linq;
using PrisaZa.BriteFen.Objects;
using PrisaZa.BriteFen.Objects.Messages;
using PrisaZa.BriteFen.Objects.Parsers;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Toshiba
{
    class ToshibaPreParser : PreParser
    {
        private readonly IMessageProcessor _messageProcessor;

        public ToshibaPreParser(Repository repository, long processId)
            : base(repository, processId)
        {
            // The sender needs this instance for Location, ParserType and ProcessID, and the
            // processor needs the sender, so they are built in this order.
            var messageSender = new MessageSender(this);
            _messageProcessor = new MessageProcessor(messageSender);
        }
        public override ParserType ParserType => ParserType.TOSHIBA;

        protected override MessageType SupportedMessageTypes => MessageType.TRANSACTION | MessageType.TIME_CLOCK | MessageType.CASH_OPERATION;

        public override void Parse(IEnumerable<Message> messages)
        {
            // The messages are materialized once so both passes below work on the same message
            // objects. UpdateMessages must follow ProcessMessages so that it only promotes
            // messages left in PROCESSING.
            var messageList = messages.ToList();
            _messageProcessor.ProcessMessages(messageList);
            _messageProcessor.UpdateMessages(messageList);
        }
    }
}
