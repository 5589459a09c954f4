/*
 * Keeps one overlay packet per camera and routes each incoming overlay to the packet for its
 * register's camera. The constructor builds a packet for every camera in the register-to-camera
 * mapping, plus the default camera, all with the configured maximum line length. AddOverlay looks
 * up the camera and inserts the overlay, with or without the time-span clearing rule depending on
 * a live setting. It then returns that packet so the caller can read its combined text.
 */
using System.Collections.Generic;
using System.Linq;
using PrisaZa.EZ360Parser.PreParser.PreParsers.RadiantDTT.Overlay.Collectors.Interfaces;
using PrisaZa.EZ360Parser.PreParser.PreParsers.RadiantDTT.Overlay.Models;
using PrisaZa.BriteFen.Objects.Configurations;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.RadiantDTT.Overlay.Collectors
{
    internal class RadiantOverlayCollector : IRadiantOverlayCollector
    {
        private readonly IDictionary<int, RadiantOverlayPacket> _radiantOverlayPackets;
        private readonly PreParserConfiguration _configuration;

        public RadiantOverlayCollector(PreParserConfiguration configuration)
        {
            _configuration = configuration;
            _radiantOverlayPackets = LoadCameraOverlayPackets();
        }

        public RadiantOverlayPacket AddOverlay(RadiantOverlay radiantOverlay)
        {
            // Registers missing from the mapping fall back to the default camera.
            if (!_configuration.RegisterIdCameraNumberMatching.TryGetValue(radiantOverlay.RegisterId, out short value))
                value = _configuration.DefaultCameraNumber;

            // Every mapped camera and the default camera get a packet at construction, so this
            // lookup finds one as long as the configuration is unchanged.
            _radiantOverlayPackets.TryGetValue(value, out RadiantOverlayPacket radiantOverlayPacket);
            if (_configuration.LocalLiveTOSettings["ClearDataAfterTimeSpan"])
                radiantOverlayPacket?.InsertRadiantOverlay(radiantOverlay, _configuration.TextOverlayMaxLinesCount, _configuration.TextOverlayDisplayTimeSpan);
            else
                radiantOverlayPacket?.InsertRadiantOverlay(radiantOverlay, _configuration.TextOverlayMaxLinesCount);
            return radiantOverlayPacket;
        }

        private IDictionary<int, RadiantOverlayPacket> LoadCameraOverlayPackets()
        {
            // Distinct is needed because ToDictionary throws on duplicate keys. For example,
            // registers "1" and "3" both mapped to camera 2 yield one shared packet for camera 2.
            IDictionary<int, RadiantOverlayPacket> radiantOverlayPackets =
                _configuration.RegisterIdCameraNumberMatching.Values
                    .Distinct()
                    .ToDictionary(cameraId => (int)cameraId, cameraId => new RadiantOverlayPacket(_configuration.TextOverlayMaxLineLength));
            if (!radiantOverlayPackets.ContainsKey(_configuration.DefaultCameraNumber))
            {
                radiantOverlayPackets.Add(_configuration.DefaultCameraNumber, new RadiantOverlayPacket(_configuration.TextOverlayMaxLineLength));
            }

            return radiantOverlayPackets;
        }
    }
}
