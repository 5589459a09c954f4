/*
 * Declares one operation that sends a RadiantEventPacket onward. Where it goes depends on the
 * implementation.
 */
using PrisaZa.EZ360Parser.PreParser.PreParsers.RadiantDTT.Parsing.Models;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.RadiantDTT.Parsing.Senders.Interfaces
{
    internal interface IRadiantEventSender
    {
        void SendRadiantEventPacket(RadiantEventPacket radiantEventPacket);
    }
}
