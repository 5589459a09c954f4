/*
 * Drives one batch of messages through the parse engine in three steps that must run in order.
 * OrderMessages sorts the sequence and materialises it. ParseMessages feeds each message to the
 * engine and then settles the engine's stored transactions. UpdateMessageStatus promotes messages
 * left in PROCESSING to PARSED, so messages the engine rejected keep their error status.
 */
using System.Collections.Generic;
using System.Linq;
using PrisaZa.BriteFen.Objects.Logging;
using PrisaZa.BriteFen.Objects.Logging.Abstraction;
using PrisaZa.BriteFen.Objects.Messages;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Capri
{
    internal class MessageProcessor
    {
        private CapriPreParser baseParser;
        private IEnumerable<Message> Messages;
        private static ILogging logger;

        private ParseEngine parseEngine;

        internal MessageProcessor(CapriPreParser preParser, ParseEngine parserEngine, IEnumerable<Message> messages)
        {
            baseParser = preParser;
            Messages = messages;
            parseEngine = parserEngine;

            logger = MainLogger.GetLogger;
        }

        internal void OrderMessages(OrderPattern pattern)
        {
            switch (pattern)
            {
                case OrderPattern.ASCENDING:
                    // ToList materialises the sorted sequence once, so later enumerations reuse
                    // this list instead of re-sorting the caller's sequence.
                    Messages = Messages.OrderBy(m => m.UtcTime).ToList();
                    break;
                case OrderPattern.DESCENDING:
                    Messages = Messages.OrderByDescending(m => m.UtcTime).ToList();
                    break;
                // Any other pattern value falls back to descending order, the same as DESCENDING.
                default:
                    Messages = Messages.OrderByDescending(m => m.UtcTime).ToList();
                    break;
            }
        }

        internal void ParseMessages()
        {
            foreach (var message in Messages)
            {
                //Parse message
                parseEngine.ParseMessage(message);
            }

            //Check final state of every transaction
            parseEngine.SendMarkedTransactions();
            // This runs after SendMarkedTransactions, which turns TO_SEND items into FORCE_SENT.
            // Those force-sent items are marked here and dropped by the next call.
            parseEngine.MarkTransactionsToRemove();
            parseEngine.RemoveMarkedTransactions();
        }

        internal void UpdateMessageStatus()
        {
            Messages.Where(m => m.Status == MessageStatus.PROCESSING).ForEach(m => { m.Status = MessageStatus.PARSED; });
        }
    }
}
