/*
 * Wires the Gilbarco pipeline for each pre-parser instance and drives one parse pass over a batch.
 * The constructor creates one transaction repository and one dispositor shared by the event
 * processor and the message processor, so open, suspended and refund state persists across Parse
 * calls on the same instance. Parse orders the batch, processes it, marks still-processing
 * messages as parsed, then sends or ages leftover transactions.
 */
using System.Collections.Generic;
using PrisaZa.BriteFen.Objects;
using PrisaZa.BriteFen.Objects.Messages;
using PrisaZa.BriteFen.Objects.Parsers;
using PrisaZa.EZ360Parser.PreParser.PreParsers.Gilbarco.Entities;
using PrisaZa.EZ360Parser.PreParser.PreParsers.Gilbarco.Repositories;
using PrisaZa.BriteFen.Objects.Logging;
using PrisaZa.BriteFen.Objects.Logging.Abstraction;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Gilbarco
{
    internal class GilbarcoPreParser : global::PrisaZa.EZ360Parser.PreParser.PreParser
    {
        private readonly IMessageProcessor _messageProcessor;

        public GilbarcoPreParser(Repository repository, long processId) : base(repository, processId)
        {
            var messageSender = new MessageSender(this);
            var transactionRepository = new TransactionRepository();
            var transactionDispositor = new TransactionDispositor(messageSender);
            var eventProcessor = new EventProcessor(transactionRepository, transactionDispositor);
            _messageProcessor = new MessageProcessor(transactionDispositor, transactionRepository, eventProcessor);
        }

        public override ParserType ParserType => ParserType.GILBARCO;

        protected override MessageType SupportedMessageTypes { get; } = MessageType.TRANSACTION | MessageType.CASH_OPERATION | MessageType.REPORT;

        public override void Parse(IEnumerable<Message> messages)
        {
            var orderedMessages = _messageProcessor.OrderMessages(messages);
            _messageProcessor.ProcessMessages(orderedMessages);

            // Must come after ProcessMessages: only messages still PROCESSING become PARSED, so
            // the error statuses set during processing survive.
            _messageProcessor.UpdateMessages(orderedMessages);
            _messageProcessor.SendRemainingTransactions();
        }
    }
}
