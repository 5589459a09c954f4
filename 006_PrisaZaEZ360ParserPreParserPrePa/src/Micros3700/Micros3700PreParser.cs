/*
 * Plugs the Micros 3700 format into the pre-parser framework: the constructor wires a sender to
 * this parser and a processor to that sender, and Parse runs ordering, processing and status
 * updates in that order for each batch. Processor and repository state live as long as this
 * parser.
 */
using System.Collections.Generic;
using PrisaZa.BriteFen.Objects;
using PrisaZa.BriteFen.Objects.Messages;
using PrisaZa.BriteFen.Objects.Parsers;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Micros3700
{
    internal class Micros3700PreParser : PreParser
    {
        private readonly MessageSender _messageSender;
        private readonly MessageProcessor _messageProcessor;

        public Micros3700PreParser(Repository repository, long processId) : base(repository, processId)
        {
            _messageSender = new MessageSender(this);
            _messageProcessor = new MessageProcessor(_messageSender);
        }

        public override ParserType ParserType => ParserType.MICROS3700;

        /// <summary>
        /// Combined flags accepted by the framework; events of other types are handled later by the
        /// dispositor, which marks UNKNOWN ones as unsupported.
        /// </summary>
        protected override MessageType SupportedMessageTypes => MessageType.TRANSACTION | MessageType.TIME_CLOCK | MessageType.CASH_OPERATION;

        public override void Parse(IEnumerable<Message> messages)
        {
            // Sorting by id precedes processing, and UpdateMessages runs last so statuses set
            // during processing are kept.
            IList<Message> orderdedMessages = _messageProcessor.OrderMessages(messages);
            _messageProcessor.ProcessMessages(orderdedMessages);
            _messageProcessor.UpdateMessages(orderdedMessages);
        }
    }
}
