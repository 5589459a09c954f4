/*
 * Maps a time clock action onto a new TimeClock, copying its UTC and local times, checksum,
 * location and raw data ID, and storing the action's Number as NumberRaw.
 */
using PrisaZa.EZ360Parser.PreParser.PreParsers.Aloha.Models;
using PrisaZa.BriteFen.Objects.TimeClocks;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Aloha.ActionPreParsers
{
    class TimeClockPreParser
    {
        public TimeClock PreParseTimeClock(TimeClockAction timeClockAction)
        {
            // No register or transaction date is set here; RawData comes from the action's
            // GenerateOutputRawData call.
            var timeClockReturnItem = new TimeClock
            {
                Utc = timeClockAction.Utc,
                UtcTime = timeClockAction.UtcTime,
                LocalTime = timeClockAction.LocalTime,
                Checksum = timeClockAction.Checksum,
                Location = timeClockAction.Location,
                NumberRaw = timeClockAction.Number,
                RawData = timeClockAction.GenerateOutputRawData(),
                RawDataID = timeClockAction.RawDataID
            };
            return timeClockReturnItem;

        }
    }
}
