/*
 * Describes a message log source, its name and source string, the MessageLogPattern list tied to
 * it, and audit fields.
 */
using System;
using System.Collections.Generic;

namespace PrisaZa.EZ360DataInterface.Objects.MessageLog
{
    public class MessageLogSource
    {
        /// <summary>
        /// Starts Patterns as an empty list so callers can add to it at once, though the setter can
        /// still replace it with null.
        /// </summary>
        public MessageLogSource()
        {
            this.Patterns = new List<MessageLogPattern>();
        }

        public long SourceId { get; set; }
        public string Name { get; set; }
        public string Source { get; set; }
        public List<MessageLogPattern> Patterns { get; set; }
        public DateTime CreatedOn { get; set; }
        public long CreatedBy { get; set; }
        public DateTime? ModifiedOn { get; set; }
        public long? ModifiedBy { get; set; }
    }
}
