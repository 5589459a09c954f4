/*
 * Carries one text-overlay entry to MessageSender; DoNotBreak forces append mode and leaves the
 * remembered transaction id unchanged.
 */
using System;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.MicrosSimphony.Entities
{
    internal class SimphonyOverlay
    {
        public string RegisterId { get; set; }
        public string TransactionId { get; set; }
        public DateTime LocalDateTime { get; set; }
        public string Body { get; set; }
        public bool DoNotBreak { get; set; }
    }
}
