/*
 * Makes each subclass act as both the format provider and the custom formatter it hands out.
 */
using System;

namespace PrisaZa.BriteFen.Objects.Formatters
{
    public abstract class Formatter : IFormatProvider, ICustomFormatter
    {
        public abstract string Format(string format, object arg, IFormatProvider formatProvider);
        public abstract object GetFormat(Type formatType);
    }
}
