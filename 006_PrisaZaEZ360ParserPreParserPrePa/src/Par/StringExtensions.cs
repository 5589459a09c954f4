using System.Globalization;

namespace PrisaZa.EZ360Parser.PreParser.Common.Extensions
{
    /// <summary>
    /// Conversions of token values read from receipt lines. Text that does not convert gives 0.
    /// </summary>
    public static class StringExtensions
    {
        public static decimal AsDecimal(this string value)
        {
            decimal result;
            return decimal.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out result) ? result : 0m;
        }

        public static long AsLong(this string value)
        {
            long result;
            return long.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out result) ? result : 0L;
        }
    }
}
