/*
 * Connects the Xpient pre-parser to its sender and processor and runs each incoming batch through
 * them: order by ID, process, then mark messages still in PROCESSING as parsed.
 */
using PrisaZa.BriteFen.Objects.Messages;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Xpient
{
    using PrisaZa.EZ360Parser.PreParser.PreParsers.Xpient.Repositories;
    using PrisaZa.BriteFen.Objects.Parsers;

    /// <summary>
    /// PreParser supporting Xpient P.O.S transactions.
    /// </summary>
    internal class XpientPreParser : PreParser
    {
        private readonly IMessageSender _messageSender;

        private readonly IMessageProcessor _messageProcessor;

        public XpientPreParser(PrisaZa.BriteFen.Objects.Repository repository, long processId)
            : base(repository, processId)
        {
            // The sender is created first because the processor takes it; both keep their state
            // for the life of this parser.
            _messageSender = new MessageSender(this);
            _messageProcessor = new MessageProcessor(_messageSender);
        }

        #region Overrides of PreParser

        public override ParserType ParserType => ParserType.XPIENT;
        /// <summary>
        /// These three flags match the three kinds of output that MessageSender produces.
        /// </summary>
        protected override MessageType SupportedMessageTypes => MessageType.TRANSACTION | MessageType.TIME_CLOCK | MessageType.CASH_OPERATION;

        public override void Parse(System.Collections.Generic.IEnumerable<Message> messages)
        {
            var orderedMessages = _messageProcessor.OrderMessages(messages);
            _messageProcessor.ProcessMessages(orderedMessages);
            _messageProcessor.UpdateMessages(orderedMessages);
        }

        #endregion
    }
}
