/*
 * Pre-parser for POSiTouch journal messages, accepting transaction, cash-operation and time-clock
 * types. Its constructor shares one TransactionRepository and one TransactionDispositor between
 * EventProcessor and MessageProcessor, so both see the same open transactions.
 */
using System.Collections.Generic;
using PrisaZa.BriteFen.Objects;
using PrisaZa.BriteFen.Objects.Messages;
using PrisaZa.BriteFen.Objects.Parsers;
using PrisaZa.EZ360Parser.PreParser.PreParsers.POSiTouch.Repositories;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.POSiTouch
{
    internal class PositouchPreParser : PreParser
    {
        private readonly IMessageProcessor _messageProcessor;

        public PositouchPreParser(Repository repository, long processId) : base(repository, processId)
        {
            // MessageSender gets this instance so it can read Location and ParserType when
            // building outputs.
            var messageSender = new MessageSender(this);
            var transactionRepository = new TransactionRepository();
            var transactionDispositor = new TransactionDispositor(messageSender);
            var eventProcessor = new EventProcessor(transactionRepository, transactionDispositor);
            _messageProcessor = new MessageProcessor(transactionDispositor, transactionRepository, eventProcessor);
        }

        public override ParserType ParserType => ParserType.POSITOUCH;

        protected override MessageType SupportedMessageTypes => 
            MessageType.TRANSACTION 
            | MessageType.CASH_OPERATION
            | MessageType.TIME_CLOCK;

        public override void Parse(IEnumerable<Message> messages)
        {
            // Statuses are promoted only after the whole ordered batch is processed.
            var orderedMessages = _messageProcessor.OrderMessages(messages);
            _messageProcessor.ProcessMessages(orderedMessages);
            _messageProcessor.UpdateMessages(orderedMessages);
            // Ages and flushes transactions left open, as Gilbarco does after each batch.
            _messageProcessor.SendRemainingTransactions();
        }
    }
}
