/*
 * Copies a collected time clock action onto a TimeClock domain object field by field. The action's
 * Number becomes NumberRaw, and its raw XML is wrapped and serialized into RawData.
 */
using PrisaZa.BriteFen.Objects.TimeClocks;
using PrisaZa.EZ360Parser.PreParser.PreParsers.Speedline.Models;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Speedline.ActionPreParsers
{
    internal class TimeClockPreParser
    {
        public TimeClock PreParseTimeClock(TimeClockAction timeClockAction)
        {
            TimeClock timeClock = new TimeClock();
            timeClock.Utc = timeClockAction.Utc;
            timeClock.UtcTime = timeClockAction.UtcTime;
            timeClock.LocalTime = timeClockAction.LocalTime;
            timeClock.Checksum = timeClockAction.Checksum;
            timeClock.Location = timeClockAction.Location;
            timeClock.NumberRaw = timeClockAction.Number;
            timeClock.RawData = timeClockAction.GenerateOutputRawData();
            timeClock.RawDataID = timeClockAction.RawDataID;
            return timeClock;
        }
    }
}
