/*
 * Builds a DateTime from the date of localTime and the hour, minute and second parsed from
 * eventTime; if parsing fails, result is false and a fixed fallback date is returned, so callers
 * must check the flag.
 */
using System;
using PrisaZa.EZ360Parser.PreParser.PreParsers.Aloha.Models;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Aloha.Helpers
{
    public static class ModelHelper
    {
        public static DateTime ExtractTime(DateTime localTime, string eventTime, out bool result)
        {
            if (!DateTime.TryParse(eventTime, out DateTime eventDateTime))
            {
                result = false;
                return new DateTime(2000,1,1);
            }

            // For example, "14:05:30.750" gives localTime's day at 14:05:30, and the milliseconds
            // and DateTimeKind are dropped.
            var newDateTime =
                new DateTime(localTime.Year, localTime.Month, localTime.Day, eventDateTime.Hour,
                    eventDateTime.Minute, eventDateTime.Second);
            result = true;
            return newDateTime;
        }
    }
}
