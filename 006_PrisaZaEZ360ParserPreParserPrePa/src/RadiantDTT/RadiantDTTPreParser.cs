/*
 * Plugs the RadiantDTT pre-parser into the base PreParser. It declares its parser type and the
 * message types it accepts, and hands every batch to one MessageParser created at construction.
 */
using PrisaZa.EZ360Parser.PreParser.PreParsers.RadiantDTT.Parsing;
using PrisaZa.EZ360Parser.PreParser.PreParsers.RadiantDTT.Parsing.Models.Parameters;
using PrisaZa.BriteFen.Objects;
using PrisaZa.BriteFen.Objects.Configurations;
using PrisaZa.BriteFen.Objects.Messages;
using PrisaZa.BriteFen.Objects.Parsers;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.RadiantDTT
{
    internal class RadiantDTTPreParser : PreParser
    {
        #region Variables

        private readonly IMessageParser _messageParser;

        #endregion

        #region Constructor

        /// <summary>
        /// Location comes from the base class and is captured once here. The token source is
        /// shared, so cancelling it also stops the parser's background send loop.
        /// </summary>
        public RadiantDTTPreParser(Repository repository, PreParserConfiguration configuration, long processId, CancellationTokenSource tokenSource) : base(repository, processId)
        {
            var messageParserParameters = new MessageParserParameters
            {
                Configuration = configuration,
                Location = Location,
                CancellationTokenSource = tokenSource
            };

            _messageParser = new MessageParser(messageParserParameters);
        }

        #endregion

        #region Override Methods

        public override ParserType ParserType => ParserType.RADIANTDTT;

        /// <summary>
        /// The flags combine, so a message of any of these four types is accepted.
        /// </summary>
        protected override MessageType SupportedMessageTypes => MessageType.TRANSACTION | MessageType.TIME_CLOCK | MessageType.CASH_OPERATION | MessageType.DATA;

        public override void Parse(IEnumerable<Message> messages)
        {
            // Sorting here is deferred: the ordered sequence is only evaluated when MessageParser
            // enumerates it.
            _messageParser.Parse(messages.OrderBy(message => message.ID));
        }
        #endregion
    }
}
