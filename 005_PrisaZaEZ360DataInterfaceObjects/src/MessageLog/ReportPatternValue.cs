/*
 * One captured value paired with its date and offset.
 */
using System;

namespace PrisaZa.EZ360DataInterface.Objects.MessageLog
{
    public class ReportPatternValue
    {
        public DateTimeOffset Date { get; set; }

        public string Value { get; set; }
    }
}
