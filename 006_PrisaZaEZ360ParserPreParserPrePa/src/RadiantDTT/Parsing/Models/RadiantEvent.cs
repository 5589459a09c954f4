/*
 * Holds one parsed Radiant event: its transaction key and number, register, type, dates and source
 * message, with CreationTime set to local time at construction.
 */
using System;
using PrisaZa.EZ360Parser.PreParser.PreParsers.RadiantDTT.Utilities.Enums;
using PrisaZa.BriteFen.Objects.Messages;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.RadiantDTT.Parsing.Models
{
    internal class RadiantEvent
    {
        #region Constructors

        public RadiantEvent()
        {
            CreationTime = DateTime.Now;
        }

        #endregion

        #region Properties

        public string Key { get; set; }

        /// <summary>
        /// Number 0 marks an event without its own transaction number, and the collector fills in
        /// Key and Number from the packet it joins.
        /// </summary>
        public long Number { get; set; }

        public int EventId { get; set; }

        public int Register { get; set; }

        public string Description { get; set; }

        public EventType EventType { get; set; }

        public DateTime Date { get; set; }

        public DateTime CreationTime { get; set; }

        public Message Message { get; set; }

        #endregion
    }
}
