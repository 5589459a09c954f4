/*
 * Turns batches of raw messages into events and publishes completed event groups on a timer.
 * Parsing runs on the caller's thread: each body is scanned for key=value pairs, turned into an
 * event, added to a collector that groups events into packets, and passed to the overlay step with
 * that packet. A background loop started in the constructor shares the same collector, sending the
 * packets it reports ready and then asking it to remove packets. Both sides run until the shared
 * cancellation token is signalled.
 */
using PrisaZa.EZ360Parser.PreParser.PreParsers.RadiantDTT.Overlay;
using PrisaZa.EZ360Parser.PreParser.PreParsers.RadiantDTT.Parsing.Collectors;
using PrisaZa.EZ360Parser.PreParser.PreParsers.RadiantDTT.Parsing.Collectors.Interfaces;
using PrisaZa.EZ360Parser.PreParser.PreParsers.RadiantDTT.Parsing.Creators;
using PrisaZa.EZ360Parser.PreParser.PreParsers.RadiantDTT.Parsing.Creators.Interfaces;
using PrisaZa.EZ360Parser.PreParser.PreParsers.RadiantDTT.Parsing.Models.Parameters.Interfaces;
using PrisaZa.EZ360Parser.PreParser.PreParsers.RadiantDTT.Parsing.Senders;
using PrisaZa.EZ360Parser.PreParser.PreParsers.RadiantDTT.Parsing.Senders.Interfaces;
using PrisaZa.BriteFen.Objects.Logging;
using PrisaZa.BriteFen.Objects.Logging.Abstraction;
using PrisaZa.BriteFen.Objects.Messages;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.RadiantDTT.Parsing
{
    /// <summary>
    /// Parses radiant message.
    /// Supported KEY=VALUE pairs. KEY is case insensitive.
    /// </summary>
    internal class MessageParser : IMessageParser
    {
        #region Variables

        private readonly IMessageParserParameters _messageParserParameters;
        private readonly IRadiantEventCreator _radiantEventCreator;
        private readonly IRadiantEventCollector _messageCollector;
        private readonly IMessageOverlay _messageOverlay;
        private readonly IRadiantEventSender _radiantEventSender;
        private readonly ILogging _logger;
        #endregion

        #region Constructor

        /// <summary>
        /// All collaborators are built here from the parameters. The configuration feeds the
        /// overlay and the send-timing check, and the location goes to the collector.
        /// </summary>
        public MessageParser(IMessageParserParameters messageParserParameters)
        {
            _messageParserParameters = messageParserParameters;

            _messageOverlay = new MessageOverlay(messageParserParameters.Configuration);
            _messageCollector = new RadiantEventCollector(messageParserParameters.Location);
            _radiantEventCreator = new RadiantEventCreator();
            _radiantEventSender = new RadiantEventSender();
            _logger = MainLogger.GetLogger;

            // The polling loop starts as soon as the parser is constructed, before any message
            // arrives; if the token is already cancelled, the task does not start.
            Task.Factory.StartNew(() => ProcessReadyPackets(), messageParserParameters.CancellationTokenSource.Token);
        }
        #endregion

        #region Public Methods
        public void Parse(IEnumerable<Message> messages)
        {
            ParseMessages(messages);
        }
        #endregion

        #region Private Methods
        private void ParseMessages(IEnumerable<Message> messages)
        {
            // Messages are handled in ascending ID order, so events reach the collector in
            // sequence even when the batch arrives unordered.
            foreach (var message in messages.OrderBy(msg => msg.ID))
            {
                try
                {
                    // First every ',, ' is removed, then each of the five keys is matched
                    // case-insensitively with its value. Spaces after '=' are skipped, and the
                    // value runs over characters from '0' to 'z' plus slash, hyphen, space, dot
                    // and colon, stopping at anything else such as a comma. For example, 'EventId=
                    // 12, TerminalNumber=3' gives ('EventId','12') and ('TerminalNumber','3').
                    var matchCollection = Regex.Matches(message.Body.Replace(",, ", ""), @"(EventId|EventDesc|EventTime|TerminalNumber|TransactionNumber)=[ ]*([0-z/\- .:]+)", RegexOptions.IgnoreCase);
                    var radiantEvent = _radiantEventCreator.Create(message, matchCollection);
                    var radiantEventPacket = _messageCollector.Collect(radiantEvent);

                    _messageOverlay.ProcessTextOverlay(radiantEvent, radiantEventPacket);

                    message.Status = MessageStatus.PARSED;
                }
                catch (Exception ex)
                {
                    // A failure marks only this message as invalid input and logs it; the loop
                    // continues with the next message.
                    message.Status = MessageStatus.PREPARSER_ERROR_INVAILD_INPUT_DATA;
                    _logger.Error("Message event contains incorrect data.", ex);
                }
            }
        }

        /// <summary>
        /// Each pass logs the collector sizes, sends ready packets, removes packets and waits five
        /// seconds, until cancellation.
        /// </summary>
        private async void ProcessReadyPackets()
        {
            while (!_messageParserParameters.CancellationTokenSource.IsCancellationRequested)
            {
                _logger.Warning($"Event packages in the memory: {_messageCollector.RadiantEventPacketsCount}");
                _logger.Warning($"Origin event packages in the memory: {_messageCollector.OriginRadiantEventPacketsCount}");

                try
                {
                    var readyPackets = _messageCollector.GetReadyRadiantEventPackets(_messageParserParameters.Configuration.TextOverlayDisplayTimeSpan);

                    foreach (var readyPacket in readyPackets)
                    {
                        _radiantEventSender.SendRadiantEventPacket(readyPacket);
                        // Both stamps get one shared timestamp, so ModifiedOn equals SentOn.
                        // IsReadyToBeSent then returns false for this packet until something
                        // changes ModifiedOn again.
                        readyPacket.ModifiedOn = readyPacket.SentOn = DateTime.Now;

                        // Cancellation stops sending the remaining packets in this pass, but
                        // removal still runs before the loop exits.
                        if (_messageParserParameters.CancellationTokenSource.IsCancellationRequested)
                        {
                            break;
                        }
                    }

                    _messageCollector.RemoveRadiantEventPackets();

                    // The empty continuation absorbs the cancellation of the delay. A signalled
                    // token ends the wait early without throwing, and the while condition then
                    // ends the loop.
                    await Task.Delay(TimeSpan.FromSeconds(5), _messageParserParameters.CancellationTokenSource.Token)
                        .ContinueWith(task => { });
                }
                catch (Exception)
                {
                    // Any failure in a pass is logged and the next pass starts at once, because
                    // the delay is skipped on this path.
                    _logger.Warning("Cannot publish radiant packets.");
                }
            }
        }
        #endregion
    }
}
