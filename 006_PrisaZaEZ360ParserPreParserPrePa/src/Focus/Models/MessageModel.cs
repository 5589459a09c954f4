/*
 * Pairs a raw message with the event time and event ID parsed from its body.
 */
using System;
using PrisaZa.BriteFen.Objects.Messages;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Focus.Models
{
    internal class MessageModel
    {
        public Message Message { get; set; }

        public DateTime EventTime { get; set; }

        public int EventID { get; set; }
    }
}
