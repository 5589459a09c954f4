/*
 * Takes one RadiantOverlay per call and returns a RadiantOverlayPacket from each call.
 */
using PrisaZa.EZ360Parser.PreParser.PreParsers.RadiantDTT.Overlay.Models;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.RadiantDTT.Overlay.Collectors.Interfaces
{
    interface IRadiantOverlayCollector
    {
        RadiantOverlayPacket AddOverlay(RadiantOverlay radiantOverlay);
    }
}
