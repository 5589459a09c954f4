using System;
using System.Collections.Generic;
using PrisaZa.EZ360Parser.PreParser.PreParsers.Aloha.Helpers;
using PrisaZa.BriteFen.Objects.Locations;
using PrisaZa.BriteFen.Objects.Messages;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Aloha.Models.Repositories
{
    /// <summary>
    /// Defines the <see cref="TimeClockRepository" />.
    /// </summary>
    internal class TimeClockRepository
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TimeClockRepository"/> class.
        /// </summary>
        public TimeClockRepository()
        {
            TimeClockCollection = new List<TimeClockAction>();
        }

        /// <summary>
        /// Gets the TimeClockCollection.
        /// </summary>
        public List<TimeClockAction> TimeClockCollection { get; }

        /// <summary>
        /// The AddNewTimeClock.
        /// </summary>
        /// <param name="message">Defines the message<see cref="SpyMessage"/>.</param>
        /// <param name="checksum">Defines the checksum<see cref="ulong"/>.</param>
        /// <param name="utc">Defines the utc<see cref="long"/>.</param>
        /// <param name="location">Defines the location<see cref="Location"/>.</param>
        /// <param name="controller">Defines the controller<see cref="Controller"/>.</param>
        /// <param name="register">Defines the register<see cref="Register"/>.</param>
        public void AddNewTimeClock(SpyMessage message, ulong checksum, long utc, Location location, Controller controller, Register register)
        {
            // The check ID field of the message is stored as the time-clock Number string.
            var timeClockInstance = new TimeClockAction
            {
                IsProcessed = false,
                RawData = message.Body,
                RawDataID = message.RawDataID,
                Checksum = checksum,
                Controller = controller,
                Location = location,
                Number = message.CheckID.ToString(),
                Register = register,
                Utc = utc,
            };

            var eventTime = message.Body?.Attribute("EventTime")?.Value ?? string.Empty;
            var receivedOn = message.Body?.Attribute("ReceivedOn")?.Value ?? string.Empty;

            var messageDate = message.UtcTime.AddMinutes(utc);
            var isMessageReceivedOnParsed = DateTime.TryParse(receivedOn, out var messageReceivedOn);

            if (isMessageReceivedOnParsed)
            {
                messageReceivedOn = messageReceivedOn.AddMinutes(utc);
            }

            // A failed event-time parse is not logged here, so the result of ExtractTime is used
            // as returned.
            var transactionTime = ModelHelper.ExtractTime(messageDate, eventTime, out var isSuccessfullyParsed);

            // When the local ReceivedOn day differs, the time is shifted by the whole-day gap and
            // keeps its time of day.
            if (isMessageReceivedOnParsed && messageReceivedOn.Day != transactionTime.Day)
            {
                transactionTime = transactionTime.AddDays((messageReceivedOn.Date - transactionTime.Date).Days);
            }

            timeClockInstance.LocalTime = transactionTime;
            timeClockInstance.UtcTime = message.UtcTime;

            TimeClockCollection.Add(timeClockInstance);
        }
    }
}
