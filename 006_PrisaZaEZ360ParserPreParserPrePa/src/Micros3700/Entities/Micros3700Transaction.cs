/*
 * Groups events that share a transaction number into one transaction whose start date, register,
 * type and language describe the whole group. Events only grows, and the last-modified date and
 * message ids are derived from it on demand.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PrisaZa.BriteFen.Objects.Messages;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Micros3700.Entities
{
    internal class Micros3700Transaction
    {
        public int Id { get; set; }

        public DateTime StartDate { get; set; }

        /// <summary>
        /// Computed on each read as the latest event date; Max needs at least one event and throws
        /// on an empty list.
        /// </summary>
        public DateTime LastModificationDate => this.Events.Max(e => e.Date);

        public Message StartingMessage { get; set; }

        public string RegisterName { get; set; }

        /// <summary>
        /// Uses the same yyyyMMdd-shaped packing as the event key, but taken from StartDate, so the
        /// two keys can be compared directly.
        /// </summary>
        public int BusinessDayKey => StartDate.Day + StartDate.Month * 100 + StartDate.Year * 10000;

        public MessageType Type { get; set; }

        public List<Micros3700Event> Events { get; }

        public string Language { get; set; }

        /// <summary>
        /// Set by the repository's delete call; the transaction stays stored until the age-based
        /// cleanup removes it.
        /// </summary>
        public bool MarkForDeletion { get; set; }

        public Micros3700Transaction()
        {
            Events = new List<Micros3700Event>();
        }

        public long[] GetMessagesIDs()
        {
            // Flattens the ids of every event's messages; a message shared by two events appears
            // once for each.
            return Events.SelectMany(k => k.Messages.Select(m => m.ID)).ToArray();
        }

        public override string ToString()
        {
            return $"Id: {Id}, " +
                   $" StartDate: {StartDate:O}, " +
                   $"BussinessDaykey: {BusinessDayKey} " +
                   $"Events: {Events.Count}";
        }
    }
}
