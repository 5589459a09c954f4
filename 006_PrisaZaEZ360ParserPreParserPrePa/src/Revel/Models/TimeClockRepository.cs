/*
 * Collects clock-in and clock-out actions between Parse calls. Each message becomes a new
 * TimeClockAction, with no merging by number. Its local time is built the same way as a check's:
 * from UtcTime shifted by the minute offset, combined with the TransactionTime element.
 */
using System.Collections.Generic;
using PrisaZa.BriteFen.Objects.Messages;
using PrisaZa.BriteFen.Objects.Locations;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Revel.Models
{
    public class TimeClockRepository
    {
        public TimeClockRepository()
        {
            TimeClockCollection = new List<TimeClockAction>();
           
        }

        public List<TimeClockAction> TimeClockCollection { get; }

        public void AddNewTimeClock(SpyMessage message, ulong checksum, long utc, Location location, Controller controller, Register register)
        {
            var timeClockActionInstance = new TimeClockAction
            {
                IsProcessed = false,
                RawData = message.Body,
                RawDataID = message.RawDataID,
                Checksum = checksum,
                Controller = controller,
                Location = location,
                Number = message.CheckID.ToString(),
                Register = register,
                Utc = utc
            };

            var eventTime = message.Body?.Element("TransactionTime")?.Value ?? string.Empty;

            var result = false;

            var localTime = message.UtcTime.AddMinutes(utc);

            // When TransactionTime is missing or unparseable, LocalTime receives ExtractTime's
            // fixed fallback value rather than the shifted message time.
            var time = CheckRepository.ExtractTime(0, localTime, eventTime, out result);

            timeClockActionInstance.LocalTime = time;
            timeClockActionInstance.UtcTime = message.UtcTime;


            TimeClockCollection.Add(timeClockActionInstance);
        }
    }
}
