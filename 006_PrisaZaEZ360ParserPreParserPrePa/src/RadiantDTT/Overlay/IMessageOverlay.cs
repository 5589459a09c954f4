/*
 * Processes the text overlay for one RadiantEvent with its RadiantEventPacket, the same pair that
 * IRadiantOverlayCreator takes.
 */
using PrisaZa.EZ360Parser.PreParser.PreParsers.RadiantDTT.Parsing.Models;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.RadiantDTT.Overlay
{
    interface IMessageOverlay
    {
        void ProcessTextOverlay(RadiantEvent radiantEvent, RadiantEventPacket radiantEventPacket);
    }
}
