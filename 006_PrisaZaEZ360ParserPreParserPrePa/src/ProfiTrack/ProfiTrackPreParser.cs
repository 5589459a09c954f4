/*
 * Pre-parser for ProfiTrack messages that hands the whole batch to a MessageProcessor and drives
 * it in a fixed order: sort ascending, parse, then update message status. It accepts transaction,
 * report, cash operation and time clock messages, which are combined as bit flags.
 */
using System.Collections.Generic;
using PrisaZa.EZ360Parser.PreParser.PreParsers.ProfiTrack.SubParsers;
using PrisaZa.BriteFen.Objects;
using PrisaZa.BriteFen.Objects.Messages;
using PrisaZa.BriteFen.Objects.Parsers;
using PrisaZa.BriteFen.Objects.Logging.Abstraction;
using PrisaZa.BriteFen.Objects.Logging;
using PrisaZa.EZ360Parser.PreParser.PreParsers.ProfiTrack.Enums;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.ProfiTrack
{
    internal class ProfiTrackPreParser : PreParser
    {
        #region Constructors

        public ProfiTrackPreParser(Repository repository, long processId) : base(repository, processId) { }

        #endregion

        #region Base Class Overrides

        public override ParserType ParserType => ParserType.PROFITRACK;

        protected override MessageType SupportedMessageTypes =>
            MessageType.TRANSACTION | MessageType.REPORT | MessageType.CASH_OPERATION | MessageType.TIME_CLOCK;

        public override void Parse(IEnumerable<Message> messages)
        {
            MessageProcessor messageProcessor = new MessageProcessor(this, messages);
            // Ordering comes first so that parsing sees the messages in ascending order.
            messageProcessor.OrderMessages(OrderPattern.ASCENDING);
            messageProcessor.ParseMessages();
            messageProcessor.UpdateMessageStatus();
        }

        #endregion

        #region Fields

        private readonly ILogging logger = MainLogger.GetLogger;

        #endregion
    }
}
