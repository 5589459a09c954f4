/*
 * Pre-parses batches of WinRest messages in ascending ID order. Each message becomes a WinRest
 * object, and action events are stored per process. Each transaction collects and removes the
 * stored events of its process, then is sent as a Transaction through the parser event module with
 * its XML and all source message IDs. At the start of each batch, old stored events are purged if
 * the cleanup cooldown has expired. Data messages get an unknown-message-type status, messages
 * that failed to parse keep the status the creator set, and all others are marked parsed.
 */
using System.Collections.Generic;
using System.Linq;
using PrisaZa.EZ360Parser.PreParser.Modules;
using PrisaZa.EZ360Parser.PreParser.PreParsers.WinRest.Creators;
using PrisaZa.EZ360Parser.PreParser.PreParsers.WinRest.Models;
using PrisaZa.EZ360Parser.PreParser.PreParsers.WinRest.Repositories;
using PrisaZa.BriteFen.Objects;
using PrisaZa.BriteFen.Objects.Logging;
using PrisaZa.BriteFen.Objects.Messages;
using PrisaZa.BriteFen.Objects.Parsers;
using PrisaZa.BriteFen.Objects.Transactions;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.WinRest
{
    internal class WinRestPreParser : PreParser
    {
        private readonly MainLogger _logger;
        private readonly ParserEventModule _parserEventModule;
        private readonly IWinRestObjectCreator _winRestObjectCreator;
        private readonly IPreParserObjectCreator _preParserObjectCreator;
        private readonly IEventRepository _eventRepository;

        public WinRestPreParser(Repository repository, long processId)
            : base(repository, processId)
        {
            _logger = MainLogger.GetLogger;
            _parserEventModule = ParserEventModule.GetInstance();
            _winRestObjectCreator = new WinRestObjectCreator();
            _preParserObjectCreator = new PreParserObjectCreator(Location);
            _eventRepository = new EventRepository();
        }

        public override ParserType ParserType => ParserType.WINREST;

        protected override MessageType SupportedMessageTypes => MessageType.TRANSACTION;


        public override void Parse(IEnumerable<Message> messages)
        {
            try
            {
                if (_eventRepository.CleanupCooldownExpired)
                {
                    _eventRepository.RemoveOldMessages();
                }

                // Ordering by ID means actions with lower IDs are already in the repository when a
                // later transaction from the same process is handled.
                foreach (var message in OrderMessages(messages))
                {
                    var winRestObject = _winRestObjectCreator.Create(message);
                    if (winRestObject == null)
                    {
                        continue;
                    }
                    switch (winRestObject.MessageType)
                    {
                        case MessageType.TRANSACTION:
                        {
                            var events = _eventRepository.GetEventsByProcess(winRestObject.Process);
                            winRestObject.AttachEvents(events);
                            SendTransaction(winRestObject);
                            break;
                        }
                        case MessageType.ACTION:
                            _eventRepository.AddEvent(winRestObject);
                            break;
                        // continue skips the PARSED assignment below, so data messages keep this
                        // error status.
                        default:
                            message.Status = MessageStatus.PREPARSER_ERROR_UNKNOWN_MESSAGE_TYPE;
                            continue;
                    }
                    message.Status = MessageStatus.PARSED;
                }
            }
            catch (System.Exception exception)
            {
                // An exception here ends the whole batch, and messages not yet reached keep their
                // previous status.
                _logger.Error("Parser encountered an error.", exception);
            }
        }

        private void SendTransaction(IWinRestObject winRestObject)
        {
            // Send errors are only logged, so the caller still marks the message parsed.
            try
            {
                var pt = _preParserObjectCreator.Create<Transaction>(winRestObject);
                _parserEventModule.OnSendTransaction(ParserType, pt, winRestObject.XElement, winRestObject.SourceIds.ToArray());
            }
            catch (System.Exception exception)
            {
                _logger.Error("Error while sending message: ", exception);
            }
        }

        private static IEnumerable<Message> OrderMessages(IEnumerable<Message> messages)
        {
            return messages.OrderBy(m => m.ID).ToList();
        }
    }
}
