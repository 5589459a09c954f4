namespace PrisaZa.BriteFen.Objects.Formatters
{
    using System;
    using System.Globalization;

    /// <summary>
    /// Class for spanish formatter.
    /// </summary>
    public class ESFormatter : Formatter
    {
        /// <summary>
        /// culture to use.
        /// </summary>
        private readonly CultureInfo culture = CultureInfo.GetCultureInfo("es-ES");

        /// <summary>
        /// Initializes a new instance of the <see cref="ESFormatter"/> class.
        /// </summary>
        public ESFormatter()
            : this(50, false)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ESFormatter"/> class.
        /// </summary>
        /// <param name="lineLength">line length.</param>
        public ESFormatter(int lineLength)
            : this(lineLength, false)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ESFormatter"/> class.
        /// </summary>
        /// <param name="lineLength">LineLength of a receipt line.</param>
        /// <param name="useBrackets">use brackets (used for calulation values).</param>
        public ESFormatter(int lineLength, bool useBrackets)
        {
            // A line length below 1 is rejected, so every formatter holds a positive line length;
            // the default is 50.
            if (lineLength < 1)
            {
                // The message holds the parameter name and value, not just the parameter name.
                throw new ArgumentOutOfRangeException(string.Format("parameter: {0}, value: {1}", nameof(lineLength), lineLength));
            }

            this.LineLength = lineLength;
            this.UseBrackets = useBrackets;
        }

        /// <summary>
        /// Gets the line length.
        /// </summary>
        public int LineLength { get; }

        /// <summary>
        /// Gets a value indicating whether [use brackets].
        /// </summary>
        public bool UseBrackets { get; }

        /// <summary>
        /// Get the format.
        /// </summary>
        /// <param name="formatType">the type of format teo use.</param>
        /// <returns>The format.</returns>
        public override object GetFormat(Type formatType)
        {
            // Only requests for ICustomFormatter get this instance; any other type yields null so
            // the caller falls back to its default.
            if (formatType != typeof(ICustomFormatter))
            {
                return null;
            }

            return this;
        }

        /// <summary>
        /// Format a narrative.
        /// </summary>
        /// <param name="format">The format to use.</param>
        /// <param name="arg">the argument to format.</param>
        /// <param name="formatProvider">The format provider.</param>
        /// <returns>The formatted string.</returns>
        public override string Format(string format, object arg, IFormatProvider formatProvider)
        {
            // IFormattable values are formatted with the es-ES culture, whatever provider was
            // passed in.
            if (arg is IFormattable)
            {
                return ((IFormattable)arg).ToString(format, this.culture);
            }

            // Non-formattable values use their own ToString; a null arg yields an empty string.
            return arg?.ToString() ?? string.Empty;
        }
    }
}
