namespace PrisaZa.EZ360Parser.PreParser
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Extension methods shared by the engine and the pre-parsers.
    /// </summary>
    public static class Extensions
    {
        /// <summary>
        /// Runs the action on every element, in enumeration order.
        /// </summary>
        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            foreach (var item in source)
            {
                action(item);
            }
        }

        /// <summary>
        /// Converts the text to the enum member of that name (case ignored); default(T) when no
        /// member matches.
        /// </summary>
        public static T ToEnum<T>(this string value) where T : struct
        {
            T result;
            return Enum.TryParse(value, true, out result) ? result : default(T);
        }
    }
}
