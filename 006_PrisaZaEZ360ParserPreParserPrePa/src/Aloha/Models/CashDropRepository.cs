/*
 * Builds a CashDropAction for each incoming cash-drop message and appends it to an in-memory list.
 * The transaction date takes its calendar day from the message UTC time shifted by the offset and
 * its clock time from the body's EventTime, through ModelHelper.ExtractTime. When ReceivedOn
 * parses, the date is then moved by whole days onto that day.
 */
using System;
using System.Collections.Generic;
using PrisaZa.BriteFen.Objects.Locations;
using PrisaZa.BriteFen.Objects.Logging;
using PrisaZa.BriteFen.Objects.Logging.Abstraction;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Aloha.Models
{
    /// <summary>
    /// A repository responsible for storing incoming CashDrops.
    /// </summary>
    internal class CashDropRepository
    {
        private readonly ILogging logger = MainLogger.GetLogger;

        /// <summary>
        /// Public constructor for the class.
        /// </summary>
        public CashDropRepository()
        {
            CashDropCollection = new List<CashDropAction>();
        }

        /// <summary>
        /// Holds stored CashDropActions.
        /// </summary>
        public List<CashDropAction> CashDropCollection { get; }

        /// <summary>
        /// The utc argument is an offset in minutes. For example, UtcTime 02:00 with utc -300 gives
        /// localTime 21:00 on the previous day, so that previous day becomes the base date.
        /// </summary>
        public void AddNewCashDrop(SpyMessage message, ulong checksum, long utc, Location location, Controller controller, Register register)
        {
            var cashDropAction = new CashDropAction
            {
                CheckID = message.CheckID,
                IsProcessed = false,
                RawData = message.Body,
                RawDataID = message.RawDataID,
                Register = register,
                Location = location,
                Controller = controller
            };
            // Despite its name, eTime holds ReceivedOn. A missing body or attribute gives an empty
            // string, which fails the parse below and skips the day alignment.
            var eTime = message.Body?.Attribute("ReceivedOn")?.Value ?? string.Empty;
            var eventTime = message.Body?.Attribute("EventTime")?.Value ?? string.Empty;
            bool workedCash = false;

            var localTime = message.UtcTime.AddMinutes(utc);
            DateTime parsedETime;
            bool dateParseSucc = DateTime.TryParse(eTime, out parsedETime);
            if (dateParseSucc)
            {
                parsedETime = parsedETime.AddMinutes(utc);
            }

            cashDropAction.TransactionDate = Models.Helpers.ModelHelper.ExtractTime(cashDropAction.CheckID, localTime, eventTime, out workedCash);
            if (!workedCash)
            {
                // The action is still stored. Its TransactionDate is then the midnight fallback
                // date from ExtractTime, moved to the ReceivedOn day if that value parsed.
                logger.Warning("Error while parsing event time in transaction date generation method: " + cashDropAction.CheckID.ToString() + ".");
            }

            if (dateParseSucc)
            {
                // The date is aligned to ReceivedOn, by adding the whole-day difference between
                // the two dates.
                if (parsedETime.Date != cashDropAction.TransactionDate.Date)
                {
                    cashDropAction.TransactionDate = cashDropAction.TransactionDate.AddDays((parsedETime.Date - cashDropAction.TransactionDate.Date).Days);
                }
            }

            cashDropAction.UtcTime = message.UtcTime;
            // LocalTime is the adjusted TransactionDate, not the raw localTime computed above.
            cashDropAction.LocalTime = cashDropAction.TransactionDate;

            cashDropAction.Checksum = checksum;
            cashDropAction.Utc = utc;

            CashDropCollection.Add(cashDropAction);
        }
    }
}
