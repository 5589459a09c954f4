/*
 * Pre-parses batches of Comtrex XML messages in ID order: each body is parsed, and every child
 * element of its root goes to a strategy chosen by the element's name, which builds and sends the
 * matching object. Parse failures never stop the batch; they only set the message's status and are
 * logged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using PrisaZa.BriteFen.Objects;
using PrisaZa.BriteFen.Objects.Logging;
using PrisaZa.BriteFen.Objects.Logging.Abstraction;
using PrisaZa.BriteFen.Objects.Messages;
using PrisaZa.BriteFen.Objects.Parsers;
using PrisaZa.EZ360Parser.PreParser.PreParsers.Comtrex.Strategies;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Comtrex
{
    /// <summary>
    /// Pre-parser for Comtrex XML messages. Each child element of the root is handed to the
    /// IObjectPreParser chosen by its name: Transaction, TimeClock or CashOperation.
    /// </summary>
    internal class ComtrexPreParser : PreParser
    {
        private readonly ILogging _logger = MainLogger.GetLogger;

        public ComtrexPreParser(Repository repository, long processId) : base(repository, processId)
        {
        }

        public override ParserType ParserType => ParserType.COMTREX;

        protected override MessageType SupportedMessageTypes => MessageType.TRANSACTION | MessageType.TIME_CLOCK | MessageType.CASH_OPERATION;

        /// <summary>
        /// Messages still PROCESSING after their elements were sent become PARSED; invalid XML and
        /// unknown elements get an error status instead.
        /// </summary>
        public override void Parse(IEnumerable<Message> messages)
        {
            // The materialised list lets the final pass revisit the same messages without
            // enumerating the input again.
            var orderedMessages = messages.OrderBy(m => m.ID).ToList();

            foreach (var message in orderedMessages)
            {
                XElement xmlBody;
                try
                {
                    xmlBody = XElement.Parse(message.Body);
                }
                catch (Exception)
                {
                    // None of its elements is sent, and with its status no longer PROCESSING the
                    // final pass skips it.
                    message.Status = MessageStatus.PREPARSER_ERROR_INVALID_XML;
                    _logger.Error($"Invalid xml (MessageID={message.ID}).");
                    continue;
                }

                foreach (var body in xmlBody.Elements())
                {
                    var parser = GetParsingStrategy(body.Name.LocalName);
                    if (parser == null)
                    {
                        // This marks the whole message, yet its other elements are still tried and
                        // may be sent.
                        message.Status = MessageStatus.PREPARSER_ERROR_NOT_SUPPORTED_DATA;
                        _logger.Warning($"Not supported data <{body.Name}> (MessageID={message.ID}).");
                        continue;
                    }

                    try
                    {
                        parser.Parse(body, message);
                    }
                    catch (Exception e)
                    {
                        // With several failures the last one decides: an unknown element followed
                        // by a throwing one leaves PREPARSER_ERROR_INVAILD_INPUT_DATA.
                        message.Status = MessageStatus.PREPARSER_ERROR_INVAILD_INPUT_DATA;
                        _logger.Error($"Error during parsing <{body.Name}> (MessageID={message.ID}).", e);
                    }
                }
            }

            // A root with no child elements sets no status, so such a message, if it came in as
            // PROCESSING, is marked PARSED too.
            orderedMessages.Where(m => m.Status == MessageStatus.PROCESSING).ForEach(m => m.Status = MessageStatus.PARSED);
        }

        private IObjectPreParser GetParsingStrategy(string elementName)
        {
            // Matches the local name case-sensitively, so a namespace on the element does not
            // change the choice; each element gets a fresh strategy.
            switch (elementName)
            {
                case "Transaction":
                    return new TransactionPreParser(this);
                case "TimeClock":
                    return new TimeClockPreParser(this);
                case "CashOperation":
                    return new CashOperationsPreParser(this);
                default:
                    return null;
            }
        }
    }
}
