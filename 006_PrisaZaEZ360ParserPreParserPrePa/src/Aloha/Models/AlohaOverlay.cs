/*
 * Plain data holder that pairs register and transaction IDs with a local timestamp, a text body
 * and a DoNotBreak flag.
 */
using System;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Aloha.Models
{
    internal class AlohaOverlay
    {
        public string RegisterId { get; set; }
        public string TransactionId { get; set; }
        public DateTime LocalDateTime { get; set; }
        public string Body { get; set; }
        public bool DoNotBreak { get; set; }
    }
}
