using System;
using System.Collections.Generic;
using PrisaZa.BriteFen.Objects.Locations;
using PrisaZa.BriteFen.Objects.Logging;
using PrisaZa.BriteFen.Objects.Logging.Abstraction;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Aloha.Models
{
    /// <summary>
    /// A repository responsible for storing incoming NoSales.
    /// </summary>
    internal class NoSaleRepository
    {
        private readonly ILogging logger = MainLogger.GetLogger;

        /// <summary>
        /// Public constructor for the class.
        /// </summary>
        public NoSaleRepository()
        {
            NoSaleCollection = new List<NoSaleAction>();
        }

        /// <summary>
        /// Holds stored NoSaleActions.
        /// </summary>
        public List<NoSaleAction> NoSaleCollection { get; }

        /// <summary>
        /// Extracts essential data from the message and adds them to the repository.
        /// </summary>
        /// <param name="message">Incoming message.</param>
        /// <param name="checksum"></param>
        /// <param name="utc"></param>
        /// <param name="location"></param>
        /// <param name="controller"></param>
        /// <param name="register"></param>
        public void AddNewNoSale(SpyMessage message, ulong checksum, long utc, Location location, Controller controller, Register register)
        {
            // Builds a no-sale with a normalized transaction date and appends it. Repeated
            // messages are not de-duplicated.
            var noSaleAction = new NoSaleAction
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
            var eTime = message.Body?.Attribute("ReceivedOn")?.Value ?? string.Empty;
            bool workedNoSale = false;

            // Local time is the message's UTC time plus utc minutes.
            var localTime = message.UtcTime.AddMinutes(utc);
            DateTime parsedETime;
            bool dateParseSucc = DateTime.TryParse(eTime, out parsedETime);
            if (dateParseSucc)
            {
                parsedETime = parsedETime.AddMinutes(utc);
            }

            // If EventTime is unreadable, the result falls back to 2000-01-01, which is then
            // date-aligned below.
            noSaleAction.TransactionDate = Models.Helpers.ModelHelper.ExtractTime(noSaleAction.CheckID, localTime, eventTime, out workedNoSale);
            if (!workedNoSale)
            {
                logger.Warning("Error while parsing event time in transaction date generation method: " + noSaleAction.CheckID.ToString() + ".");
            }

            if (dateParseSucc)
            {
                // The date is aligned to ReceivedOn; the time of day is kept
                // as it was.
                if (parsedETime.Date != noSaleAction.TransactionDate.Date)
                {
                    noSaleAction.TransactionDate = parsedETime.Date.Add(noSaleAction.TransactionDate.TimeOfDay);
                }
            }

            noSaleAction.UtcTime = message.UtcTime;
            noSaleAction.LocalTime = noSaleAction.TransactionDate;

            NoSaleCollection.Add(noSaleAction);
        }
    }
}
