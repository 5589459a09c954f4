/*
 * Pairs a source message with the register number it belongs to.
 */
using PrisaZa.BriteFen.Objects.Messages;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Verifone.Tools
{
    public class VerifoneEvent
    {
        public Message Message { get; set; }

        public int Register { get; set; }
    }
}
