/*
 * Converts a numeric string to an enum member. It returns default(T) when the text is not an int
 * or the number is not a defined member, so '99' with no member 99 gives default.
 */
using System;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.RadiantDTT.Utilities.Extensions
{
    internal static class EnumExtension
    {
        public static T ParseToEnum<T>(this string value)
        {
            var result = default(T);
            if (int.TryParse(value, out var enumValue))
            {
                var enumValueIsOk = Enum.IsDefined(typeof(T), enumValue);
                if (enumValueIsOk)
                {
                    result = (T)(object)enumValue;
                }
            }
            return result;
        }
    }
}
