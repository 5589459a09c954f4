/*
 * String helpers for event parameters: fixed-format date parsing, and generic conversion through
 * the TypeDescriptor converter registered for the target type, which RegisterTypeConverter can
 * replace.
 */
using PrisaZa.EZ360Parser.PreParser.PreParsers.RadiantDTT.Parsing.Models;
using PrisaZa.EZ360Parser.PreParser.PreParsers.RadiantDTT.Utilities.Enums;
using System;
using System.ComponentModel;
using System.Globalization;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.RadiantDTT.Utilities.Extensions
{
    internal static class RadiantEventParamExtension
    {
        /// <summary>
        /// The accepted exact formats have a one- or two-digit month and day, a four-digit year,
        /// 24-hour time and an optional fraction of up to three digits.
        /// </summary>
        private static readonly string[] DateFormats =
        {
            "M-dd-yyyy HH:mm:ss.FFF",
            "M-d-yyyy HH:mm:ss.FFF",
            "MM-dd-yyyy HH:mm:ss.FFF",
            "MM-d-yyyy HH:mm:ss.FFF",
            "M-dd-yyyy HH:mm:ss",
            "M-d-yyyy HH:mm:ss",
            "MM-dd-yyyy HH:mm:ss",
            "MM-d-yyyy HH:mm:ss",
        };

        /// <summary>
        /// Returns date in format "M-dd-yyyy HH:mm:ss.FFF" 
        /// </summary>
        /// <returns></returns>
        public static DateTime GetDateTime(this string date)
        {
            // A failed parse leaves newDate at DateTime.MinValue, which is returned without any
            // error. The null provider means the current culture's rules apply.
            DateTime.TryParseExact(date, DateFormats, null, DateTimeStyles.None, out var newDate);
            return newDate;
        }

        /// <summary>
        /// Returns param of selected type.
        /// </summary>
        /// <returns></returns>
        public static T GetParameter<T>(this string value)
        {
            var defValue = default(T);
            // Null or empty text yields default(T) without touching a converter.
            if (!string.IsNullOrEmpty(value))
            {
                defValue = ChangeType<T>(value);
            }
            return defValue;
        }

        public static T ChangeType<T>(object value)
        {
            var defValue = default(T);
            if (value != null)
            {
                defValue = (T)ChangeType(typeof(T), value);
            }
            return defValue;
        }

        public static object ChangeType(Type t, object value)
        {
            var tc = TypeDescriptor.GetConverter(t);
            // ConvertFrom throws when the text cannot be converted, for example 'abc' to int, so
            // callers get an exception rather than a default.
            return tc.ConvertFrom(value);
        }

        public static void RegisterTypeConverter<T, TC>() where TC : TypeConverter
        {
            // Call this before converting to T with TC, because GetConverter looks up the
            // attribute at call time.
            TypeDescriptor.AddAttributes(typeof(T), new TypeConverterAttribute(typeof(TC)));
        }
    }
}
