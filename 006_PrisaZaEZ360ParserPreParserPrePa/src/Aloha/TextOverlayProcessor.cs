/*
 * Turns spy messages into text overlays and pushes them to the overlay event channel, one camera
 * at a time. Configuration maps each register to a camera, and a register with no mapping falls
 * back to the default camera. _camerasPackets records when each camera last received an overlay.
 * An overlay that arrives within five seconds of the previous one for the same camera is appended;
 * otherwise it replaces what is shown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PrisaZa.EZ360Parser.PreParser.Modules;
using PrisaZa.EZ360Parser.PreParser.PreParsers.Aloha.Models;
using PrisaZa.BriteFen.Objects.Configurations;
using PrisaZa.BriteFen.Objects.Logging;
using PrisaZa.BriteFen.Objects.Logging.Abstraction;
using PrisaZa.BriteFen.Objects.Communication;
using PrisaZa.EZ360Parser.PreParser.PreParsers.Aloha.Creators;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Aloha
{
    internal class TextOverlayProcessor : ITextOverlayProcessor
    {
        private readonly PreParserConfiguration _configuration;
        private readonly ParserEventModule _parserEventModule;
        private readonly IOverlayCreator _overlayCreator;
        /// <summary>
        /// Maps each camera number to the UTC time of its last pushed overlay; seeded with
        /// DateTime.MinValue, so a camera's first overlay always uses Replace.
        /// </summary>
        private readonly IDictionary<short, DateTime> _camerasPackets;
        private readonly ILogging _logger = MainLogger.GetLogger;

        public TextOverlayProcessor(PreParserConfiguration configuration)
        {
            _configuration = configuration;
            _overlayCreator = new OverlayCreator();
            _parserEventModule = ParserEventModule.GetInstance();
            _camerasPackets = LoadCameraOverlayPackets();
        }

        public void ProcessTextOverlay(SpyMessage spyMessage, bool isReopened)
        {
            try
            {
                var message = _overlayCreator.CreateOverlay(spyMessage, isReopened);
                // Null or empty overlays are dropped without touching the camera timestamp.
                if (message == null || string.IsNullOrEmpty(message.Body))
                    return;

                var lastOverlayDateTime = GetDateTime(message, out var cameraId);

                PushMessageToTextOverlay(message, lastOverlayDateTime);

                // The timestamp is set after the push, so the next overlay for this camera
                // measures its gap from now; a push that throws leaves the old time in place.
                _camerasPackets[cameraId] = DateTime.UtcNow;
            }
            catch (Exception exception)
            {
                _logger.Error($"Error creating text overlay for message (checkID: {spyMessage.CheckID}, rawDataID: {spyMessage.RawDataID}): {exception.Message}");
            }
        }

        private void PushMessageToTextOverlay(AlohaOverlay message, DateTime lastOverlayDateTime)
        {
            // For example, a last push 3 s ago gives 3 < 5 and Append, while 7 s ago or
            // DateTime.MinValue gives Replace.
            var mode = (DateTime.UtcNow - lastOverlayDateTime).TotalSeconds < 5 ? TextOverlayMode.Append : TextOverlayMode.Replace;
            _parserEventModule.OnPushDataToTextOverlay(message.Body, message.RegisterId, message.LocalDateTime, mode, false);
            _logger.Trace($"Text overlay message: {message.Body} | RegisterID: {message.RegisterId} | LocalDateTime: {message.LocalDateTime} | Mode: {mode.ToString()}");
        }

        private IDictionary<short, DateTime> LoadCameraOverlayPackets()
        {
            // Distinct is needed because several registers may share one camera; the default
            // camera is added separately so that fallback lookups in GetDateTime find a key.
            var cameraOverlayPackets = _configuration.RegisterIdCameraNumberMatching.Values
                                            .Distinct()
                                            .ToDictionary(x => x, x => DateTime.MinValue);

            if (!cameraOverlayPackets.ContainsKey(_configuration.DefaultCameraNumber))
            {
                cameraOverlayPackets.Add(_configuration.DefaultCameraNumber, DateTime.MinValue);
            }
            return cameraOverlayPackets;
        }

        private DateTime GetDateTime(AlohaOverlay alohaOverlay, out short cameraId)
        {
            if (!_configuration.RegisterIdCameraNumberMatching.TryGetValue(alohaOverlay.RegisterId, out cameraId))
            {
                cameraId = _configuration.DefaultCameraNumber;
                return _camerasPackets[cameraId];
            }

            return _camerasPackets[cameraId];
        }
    }
}
