/*
 * Builds a RadiantOverlay from a RadiantEvent together with a RadiantEventPacket;
 * IRadiantOverlayCollector accepts the resulting type.
 */
using PrisaZa.EZ360Parser.PreParser.PreParsers.RadiantDTT.Overlay.Models;
using PrisaZa.EZ360Parser.PreParser.PreParsers.RadiantDTT.Parsing.Models;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.RadiantDTT.Overlay.Creators.Interfaces
{
    interface IRadiantOverlayCreator
    {
        RadiantOverlay CreateOverlay(RadiantEvent radiantEvent, RadiantEventPacket radiantEventPacket);
    }
}
