/*
 * Collects no-sale actions built from spy messages into an in-memory list. AddNewNoSale keeps the
 * raw message body and identifiers, and computes a local transaction date from the message time,
 * offset by utc minutes and the event time. When the local ReceivedOn falls on another day of the
 * month, it moves that date onto the received date. Unlike check creation, it does not step back a
 * day when receipt precedes the event time, and it appends every call without any duplicate check.
 */
using System;
using System.Collections.Generic;
using PrisaZa.EZ360Parser.PreParser.PreParsers.Aloha.Helpers;
using PrisaZa.BriteFen.Objects.Locations;
using PrisaZa.BriteFen.Objects.Logging;
using PrisaZa.BriteFen.Objects.Logging.Abstraction;
using PrisaZa.BriteFen.Objects.Messages;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Aloha.Models.Repositories
{
    /// <summary>
    /// Defines the <see cref="NoSaleRepository" />.
    /// </summary>
    internal class NoSaleRepository
    {
        /// <summary>
        /// Defines the logger.
        /// </summary>
        private readonly ILogging logger = MainLogger.GetLogger;

        /// <summary>
        /// Initializes a new instance of the <see cref="NoSaleRepository"/> class.
        /// </summary>
        public NoSaleRepository()
        {
            // The list starts empty and is only ever appended to here.
            NoSaleCollection = new List<NoSaleAction>();
        }

        /// <summary>
        /// Gets the NoSaleCollection.
        /// </summary>
        public List<NoSaleAction> NoSaleCollection { get; }

        /// <summary>
        /// The AddNewNoSale.
        /// </summary>
        /// <param name="message">Defines the message<see cref="SpyMessage"/>.</param>
        /// <param name="checksum">Defines the checksum <see cref="ulong"/>.</param>
        /// <param name="utc">Defines the utc <see cref="long"/>.</param>
        /// <param name="location">Defines the location<see cref="Location"/>.</param>
        /// <param name="controller">Defines the controller<see cref="Controller"/>.</param>
        /// <param name="register">Defines the register<see cref="Register"/>.</param>
        public void AddNewNoSale(SpyMessage message, ulong checksum, long utc, Location location, Controller controller, Register register )
        {
            // RawData keeps the message body as received, so later stages can read attributes not
            // copied into fields here.
            var noSaleInstance = new NoSaleAction
            {
                CheckID = message.CheckID,
                IsProcessed = false,
                RawData = message.Body,
                RawDataID = message.RawDataID,
                Utc = utc,
                Checksum = checksum,
                Location = location,
                Controller = controller,
                Register = register
            };

            var eventTime = message.Body?.Attribute("EventTime")?.Value ?? string.Empty;
            var receivedOn = message.Body?.Attribute("ReceivedOn")?.Value ?? string.Empty;

            // utc is a minute offset from UTC; e.g. 22:30 UTC with utc = 60 gives 23:30 local.
            var messageDate = message.UtcTime.AddMinutes(utc);
            // A failed parse leaves DateTime.MinValue and skips the day correction below.
            var isMessageReceivedOnParsed = DateTime.TryParse(receivedOn, out var messageReceivedOn);

            if (isMessageReceivedOnParsed)
            {
                messageReceivedOn = messageReceivedOn.AddMinutes(utc);
            }

            // The date is used even when event-time parsing fails; the failure is only logged.
            noSaleInstance.TransactionDate = ModelHelper.ExtractTime(messageDate, eventTime, out var isSuccessfullyParsed);
            if (!isSuccessfullyParsed)
            {
                logger.Warning($"Error while parsing event time in transaction date generation method: {noSaleInstance.CheckID}.");
            }

            if (isMessageReceivedOnParsed)
            {
                if (messageReceivedOn.Day != noSaleInstance.TransactionDate.Day)
                {
                    // The date is moved by whole days onto the received date while keeping its
                    // time; e.g. received on day 8 with event on day 7 gives +1 day.
                    noSaleInstance.TransactionDate = noSaleInstance.TransactionDate.AddDays((messageReceivedOn.Date - noSaleInstance.TransactionDate.Date).Days);
                }
            }
            noSaleInstance.UtcTime = message.UtcTime;
            noSaleInstance.LocalTime = noSaleInstance.TransactionDate;

            // Every call appends, so the same message passed twice yields two entries.
            NoSaleCollection.Add(noSaleInstance);
        }
    }
}
