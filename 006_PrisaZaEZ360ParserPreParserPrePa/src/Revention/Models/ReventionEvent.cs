/*
 * Holds one buffered Revention message: its source prefix, message ID, Utc number, non-empty body,
 * both timestamps and the register resolved for that source.
 */
using System;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Revention.Models
{
    internal class ReventionEvent
    {
        public string Source { get; set; }
        public long ID { get; set; }
        public long Utc { get; set; }
        public string Body { get; set; }
        public DateTime LocalTime { get; set; }
        public DateTime UtcTime { get; set; }
        public ReventionPos Register { get; set; }
    }
}
