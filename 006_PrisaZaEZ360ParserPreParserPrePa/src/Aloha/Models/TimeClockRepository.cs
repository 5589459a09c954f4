using System;
using System.Collections.Generic;
using PrisaZa.BriteFen.Objects.Locations;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Aloha.Models
{
    /// <summary>
    /// A repository responsible for storing incoming TimeClocks.
    /// </summary>
    internal class TimeClockRepository
    {
        /// <summary>
        /// Public constructor for the class.
        /// </summary>
        public TimeClockRepository()
        {
            TimeClockCollection = new List<TimeClockAction>();
        }

        /// <summary>
        /// Holds stored TimeClockActions.
        /// </summary>
        public List<TimeClockAction> TimeClockCollection { get; }

        /// <summary>
        /// Extracts essential data from the message and adds them to the repository.
        /// </summary>
        /// <param name="message">Incoming message.</param>
        /// <param name="checksum"></param>
        /// <param name="utc"></param>
        /// <param name="location"></param>
        /// <param name="controller"></param>
        /// <param name="register"></param>
        public void AddNewTimeClock(SpyMessage message, ulong checksum, long utc, Location location, Controller controller, Register register)
        {
            // The check ID is stored as text in Number; time clocks have no CheckID.
            var timeClockAction = new TimeClockAction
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
            var eventTime = message.Body?.Attribute("EventTime")?.Value ?? string.Empty;
            var eTime = message.Body?.Attribute("ReceivedOn")?.Value ?? string.Empty;
            bool workedTimeClock = false;

            var localTime = message.UtcTime.AddMinutes(utc);
            DateTime parsedETime;
            bool dateParseSucc = DateTime.TryParse(eTime, out parsedETime);
            if (dateParseSucc)
            {
                parsedETime = parsedETime.AddMinutes(utc);
            }

            // Check ID 0 is passed only for the signature. A failed EventTime parse is not logged
            // here and gives 2000-01-01.
            var transactionDate = Models.Helpers.ModelHelper.ExtractTime(0, localTime, eventTime, out workedTimeClock);
            if (dateParseSucc)
            {
                // When the received day differs, the date is moved by the whole-day gap between
                // the two dates, so across a month end it moves by one day.
                if (parsedETime.Day != transactionDate.Day)
                {
                    transactionDate = transactionDate.AddDays((parsedETime.Date - transactionDate.Date).Days);
                }
            }

            timeClockAction.LocalTime = transactionDate;
            timeClockAction.UtcTime = message.UtcTime;
            
            TimeClockCollection.Add(timeClockAction);
        }
    }
}
