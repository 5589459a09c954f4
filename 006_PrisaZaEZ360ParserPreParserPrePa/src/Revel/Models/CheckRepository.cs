/*
 * Keeps checks between Parse calls and builds new ones from order messages. AddNewCheck derives
 * the check's local transaction time from the message's UTC time shifted by a minute offset plus
 * the TransactionTime element, then lets UpdateCheck record the first action and the closed state.
 * ExtractTime is shared with TimeClockRepository.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using PrisaZa.BriteFen.Objects.Messages;
using PrisaZa.BriteFen.Objects.Locations;
using PrisaZa.BriteFen.Objects.Logging;
using PrisaZa.BriteFen.Objects.Logging.Abstraction;
// ReSharper disable once UseNullPropagationWhenPossible

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Revel.Models
{
    public class CheckRepository
    {
        private readonly ILogging logger = MainLogger.GetLogger;

        public CheckRepository()
        {
            CheckCollection = new List<Check>();
        }

        public List<Check> CheckCollection { get; }
        // ReSharper disable once MemberCanBePrivate.Global
        public static DateTime ExtractTime(long checkID, DateTime localTime, string eventTime, out bool result)
        {
            DateTime newDate;
            // An empty or unparseable eventTime sets result to false and returns a fixed fallback
            // value instead of a derived time.
            if (!DateTime.TryParse(eventTime, out newDate))
            {
                result = false;
                return new DateTime(2000, 1, 1);
            }

            // The calendar day comes from localTime and the clock time from eventTime. For
            // example, eventTime "14:35:10" gives 14:35:10 on localTime's day; fractional seconds
            // are dropped.
            var time = new DateTime(localTime.Year, localTime.Month, localTime.Day, newDate.Hour, newDate.Minute, newDate.Second);

            result = true;
            return time;
        }

        public void AddNewCheck(SpyMessage message, ulong checksum, long utc, Location location, Controller controller, Register register)
        {
            var checkInstance = new Check
            {
                CheckID = message.CheckID,
                IsCheckClosed = message.FunctionName == "CLOSE_CHECK",
                IsProcessed = false,
                Actions = new List<SpyMessage>(),
                Utc = utc,
                Checksum = checksum,
                Location = location,
                Controller = controller,
                Register = register
            };

            //Transaction Time is in local time
            var eventTime = message.Body?.Element("TransactionTime")?.Value ?? string.Empty;

            var result = false;

            // utc is used as an offset in minutes, so the day can shift. A UtcTime of 02:00 with
            // utc -300 gives 21:00 on the previous day, and ExtractTime then uses that previous
            // day.
            var localTime = message.UtcTime.AddMinutes(utc);

            checkInstance.TransactionDate = ExtractTime(checkInstance.CheckID, localTime, eventTime, out result);

            if (!result)
                logger.Warning($"Error while parsing event time in transaction date generation method: {checkInstance.CheckID}.");

            checkInstance.UtcTime = message.UtcTime;
            checkInstance.LocalTime = checkInstance.TransactionDate;

            // UpdateCheck sets IsCheckClosed from this message's function name and stores the
            // message as the first action.
            UpdateCheck(checkInstance, message);

            // ReSharper disable once PossibleNullReferenceException
            if (!CheckCollection.Any(x => x.CheckID == checkInstance.CheckID && !x.IsCheckClosed))
            {
                // The new check is added only if no open check with the same ID exists;
                // RevelPreParser calls this only after finding none.
                CheckCollection.Add(checkInstance);
            }
        }

        public void UpdateCheck(Check check, SpyMessage message)
        {
            if (check != null)
            {
                // The comparison ignores case, so "Close Order" in any casing closes the check;
                // any other name sets it to false.
                check.IsCheckClosed = string.Equals(message.FunctionName, "Close Order", StringComparison.InvariantCultureIgnoreCase);
                
                check.Actions.Add(message);
            }
            else
            {
                logger.Warning($"Error while parsing CheckID in UpdateCheck method for checkID: {message.CheckID}.");
            }
        }
    }
}
