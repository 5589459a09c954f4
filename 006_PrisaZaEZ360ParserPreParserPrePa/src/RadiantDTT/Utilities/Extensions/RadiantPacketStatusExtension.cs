/*
 * Status tests on events and packets: one lists the event types treated as ending data, and two
 * decide from packet timestamps whether a packet should be sent or deleted.
 */
using PrisaZa.EZ360Parser.PreParser.PreParsers.RadiantDTT.Parsing.Models;
using PrisaZa.EZ360Parser.PreParser.PreParsers.RadiantDTT.Utilities.Enums;
using System;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.RadiantDTT.Utilities.Extensions
{
    internal static class RadiantPacketStatusExtension
    {
        public static bool IsEndOfData(this RadiantEvent radiantEvent)
        {
            return radiantEvent.EventType == EventType.Sod ||
                   radiantEvent.EventType == EventType.RegisterOpen ||
                   radiantEvent.EventType == EventType.RegisterClosed ||
                   radiantEvent.EventType == EventType.CashDrawerClosed ||
                   radiantEvent.EventType == EventType.ClockIn ||
                   radiantEvent.EventType == EventType.ClockOut ||
                   radiantEvent.EventType == EventType.BreakInfo ||
                   radiantEvent.EventType == EventType.StoreTran ||
                   radiantEvent.EventType == EventType.RePrintReceipt ||
                   radiantEvent.EventType == EventType.CancelTran ||
                   radiantEvent.EventType == EventType.TenderTran;
        }

        public static bool IsReadyToBeSent(this RadiantEventPacket radiantEventPacket, int textOverlayDisplayTimeSpan)
        {
            // A packet with no CreationTime is never ready. A packet marked ToSend is ready once
            // it has changed since its last send and is older than the span in seconds. With a
            // span of 10, a packet created 15 seconds ago whose ModifiedOn differs from SentOn is
            // ready, while a packet just sent is not. Other packets become ready after two hours.
            if (radiantEventPacket.CreationTime != default(DateTime))
            {
                var diff = DateTime.Now - radiantEventPacket.CreationTime;

                if (radiantEventPacket.ToSend)
                {
                    if (radiantEventPacket.ModifiedOn != radiantEventPacket.SentOn && diff.TotalSeconds > textOverlayDisplayTimeSpan)
                    {
                        return true;
                    }
                }
                else if(diff.TotalHours > 2)
                {
                    return true;
                }
            }

            return false;
        }

        public static bool IsReadyToBeDeleted(this RadiantEventPacket radiantEventPacket)
        {
            // An unset CreationTime is not checked here: the default value makes the age huge, so
            // such a packet counts as deletable.
            var diff = DateTime.Now - radiantEventPacket.CreationTime;
            return diff.TotalHours > 2;
        }
    }
}
