using System;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Aloha.Models.Helpers
{
    /// <summary>
    /// Helper class that has functions for cross-parser and cross-model manipulation.
    /// </summary>
    public static class ModelHelper
    {
        /// <summary>
        /// function used for time generation for each model
        /// returns transaction date with primarily date from utc and time from eventTime.
        /// </summary>
        /// <param name="checkID">ID of the check - for debuging only.</param>
        /// <param name="localTime">UTC + utcOffsetRegister.</param>
        /// <param name="eventTime">event time from xml element [for example CheckOpened].</param>
        /// <param name="result">output if it worked or not.</param>
        /// <returns>Transaction date.</returns>
        public static DateTime ExtractTime(long checkID, DateTime localTime, string eventTime, out bool result)
        {
            // Parsing uses the current culture. A time such as "14:05:30" parses with today's
            // date, and only its hour, minute and second are used.
            bool worked = DateTime.TryParse(eventTime, out DateTime eTime);
            if (!worked)
            {
                result = false;
                // This fixed sentinel date marks a failed parse, so callers must check result.
                return new DateTime(2000, 1, 1);
            }

            // Milliseconds are dropped. For example, local time 2019-02-09 23:10 with event time
            // 22:55:07 gives 2019-02-09 22:55:07.
            var toReturn = new DateTime(localTime.Year, localTime.Month, localTime.Day, eTime.Hour, eTime.Minute, eTime.Second);
            result = true;
            return toReturn;
        }
    }
}
