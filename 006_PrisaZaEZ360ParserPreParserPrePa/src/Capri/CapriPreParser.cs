/*
 * Handles the Capri parser type. Each Parse call sorts the given messages by UTC time in ascending
 * order, feeds them through one ParseEngine, and then moves messages still in PROCESSING to
 * PARSED. The engine is created once in the constructor, so transactions it keeps pending carry
 * over from one Parse call to the next.
 */
using PrisaZa.BriteFen.Objects;
using PrisaZa.BriteFen.Objects.Messages;
using PrisaZa.BriteFen.Objects.Parsers;
using System.Collections.Generic;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Capri
{
    internal class CapriPreParser : PreParser
    {
        private ParseEngine parseEngine;

        public override ParserType ParserType => ParserType.CAPRI;
        protected override MessageType SupportedMessageTypes =>
            MessageType.TRANSACTION | MessageType.CASH_OPERATION | MessageType.TIME_CLOCK | MessageType.REPORT | MessageType.DATA;

        public CapriPreParser(Repository repository, long processId) : base(repository, processId)
        {
            parseEngine = new ParseEngine(this);
        }

        public override void Parse(IEnumerable<Message> messages)
        {
            var msgProcessor = new MessageProcessor(this, parseEngine, messages);
            msgProcessor.OrderMessages(OrderPattern.ASCENDING);
            msgProcessor.ParseMessages();
            msgProcessor.UpdateMessageStatus();
        }
    }
}
