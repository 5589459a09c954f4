/*
 * Converts one TimeClockAction into a TimeClock by copying its timing, checksum, location and
 * raw-data ID, with NumberRaw taken from the OrderNumber text that TimeClockRepository stored.
 * RevelPreParser.SendChecks calls it for each unsent action before raising the time-clock event.
 */
using PrisaZa.BriteFen.Objects.TimeClocks;
using PrisaZa.EZ360Parser.PreParser.PreParsers.Revel.Models;
using PrisaZa.BriteFen.Objects.Transactions;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Revel.ActionPreParsers
{
    // ReSharper disable once InconsistentNaming
    class TimeClockPreParser
    {
        public TimeClock PreParseTimeClock(TimeClockAction timeClockAction)
        {
            return new TimeClock
            {
                Utc = timeClockAction.Utc,
                UtcTime = timeClockAction.UtcTime,
                LocalTime = timeClockAction.LocalTime,
                Checksum = timeClockAction.Checksum,
                Location = timeClockAction.Location,
                NumberRaw = timeClockAction.Number,
                RawData = timeClockAction.GenerateOutputRawData(),
                RawDataID = timeClockAction.RawDataID,
            };
        }

    }
}
