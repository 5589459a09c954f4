/*
 * Builds a space-separated output line piece by piece. Null or empty values add nothing, and
 * amounts are formatted with a dollar sign and a leading minus.
 */
using System;
using System.Linq;
using System.Text;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.RadiantDTT.Utilities.Extensions
{
    internal static class StringBuilderExtension
    {
        /// <summary>
        /// Appends the text, then one space unless the builder already ends with a space.
        /// </summary>
        public static void AddParamToLine(this StringBuilder stringBuilder, string text)
        {
            if (!string.IsNullOrEmpty(text))
            {
                stringBuilder.Append(text);
                AddWhitespace(stringBuilder);
            }
        }

        /// <summary>
        /// Here the space is added whenever separate is true, even if the text already ends with
        /// one.
        /// </summary>
        public static void AddParamToLine(this StringBuilder stringBuilder, string text, bool separate)
        {
            if (!string.IsNullOrEmpty(text))
            {
                stringBuilder.Append(text);
                if (separate)
                {
                    stringBuilder.Append(" ");
                }
            }
        }


        public static void AddWhitespace(this StringBuilder stringBuilder)
        {
            // An empty builder still receives a space.
            if (stringBuilder.Length > 0)
            {
                if (stringBuilder[stringBuilder.Length - 1].Equals(' '))
                {
                    return;
                }
            }
            stringBuilder.Append(" ");
        }

        public static void AddTotalAmountToLine(this StringBuilder stringBuilder, string text)
        {
            if (!string.IsNullOrEmpty(text))
            {
                text = FixValueSign(text);
            }
            AddParamToLine(stringBuilder, text);
        }


        /// <summary>
        /// Unlike AddTotalAmountToLine, '0.00' is dropped entirely here, while a total of '0.00'
        /// prints as '$0.00'.
        /// </summary>
        public static void AddAmountToLine(this StringBuilder stringBuilder, string text)
        {
            if (!string.IsNullOrEmpty(text))
            {
                if (text == "0.00")
                {
                    text = string.Empty;
                }
                else
                {
                    text = FixValueSign(text);
                }
            }
            AddParamToLine(stringBuilder, text);
        }


        public static void AddQuantityToLine(this StringBuilder stringBuilder, string text)
        {
            // Trailing zeros of a decimal quantity are removed, then a bare '0' becomes '1'. For
            // example, '2.500' gives '2.5', '3.000' gives '3' and '0.000' gives '1'. A null text
            // throws at Contains.
            var newText = text.Contains(".") ? text.TrimEnd('0').TrimEnd('.') : text;
            if (newText == "0")
            {
                newText = "1";
            }
            AddParamToLine(stringBuilder, newText);
        }

        /// <summary>
        /// Parentheses mark a negative: '(5.00)' and '($5.00)' both become '-$5.00'. '-5.00'
        /// becomes '-$5.00', '-$5.00' is kept as is, and '5.00' becomes '$5.00'.
        /// </summary>
        private static string FixValueSign(string value)
        {
            if (value.StartsWith("("))
            {
                var tempValue = value.TrimStart('(').TrimEnd(')');
                if (!tempValue.StartsWith("$"))
                {
                    tempValue = $"${tempValue}";
                }
                return $"-{tempValue}";
            }

            if (value.StartsWith("-"))
            {
                if (value.StartsWith("-$"))
                {
                    return value;
                }
                var tempValue = value.TrimStart('-');
                return $"-${tempValue}";
            }

            return $"${value}";
        }
    }
}
