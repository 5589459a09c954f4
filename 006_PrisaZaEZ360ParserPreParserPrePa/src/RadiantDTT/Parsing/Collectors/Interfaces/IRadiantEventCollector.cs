/*
 * Declares a holder of RadiantEventPacket objects. Packets can be collected from single events,
 * added, counted, removed and handed out once ready.
 */
using PrisaZa.EZ360Parser.PreParser.PreParsers.RadiantDTT.Parsing.Models;
using System.Collections.Generic;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.RadiantDTT.Parsing.Collectors.Interfaces
{
    internal interface IRadiantEventCollector
    {
        int RadiantEventPacketsCount
        {
            get;
        }

        int OriginRadiantEventPacketsCount
        {
            get;
        }

        void AddRadiantEventPacket(RadiantEventPacket radiantEventPacket);

        void RemoveRadiantEventPackets();

        /// <summary>
        /// Takes the text overlay display time span as an int and returns the packets that are
        /// ready for it.
        /// </summary>
        IList<RadiantEventPacket> GetReadyRadiantEventPackets(int textOverlayDisplayTimeSpan);

        RadiantEventPacket Collect(RadiantEvent radiantEvent);
    }
}
