/*
 * Turns an Attendance into a TimeClock by copying its times, checksum, location and raw-data ID.
 * RawData holds the attendance's own XML serialized to a string, which MicrosPreParser parses back
 * when publishing.
 */
using PrisaZa.EZ360Parser.PreParser.PreParsers.Micros.Models;
using PrisaZa.BriteFen.Objects;
using PrisaZa.BriteFen.Objects.TimeClocks;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Micros.PreParsers
{
    internal class TimeClockPreParser
    {
        public TimeClock PreParseTimeClock(Attendance attendance)
        {
            var timeClock = new TimeClock()
            {
                Utc = attendance.Utc,
                UtcTime = attendance.UtcTime,
                LocalTime = attendance.LocalTime,
                Checksum = attendance.Checksum,
                Location = attendance.Location,
                RawData = attendance.ConvertIntoXml().ToString(),
                RawDataID = attendance.RawDataID
            };
            return timeClock;
        }
    }
}
