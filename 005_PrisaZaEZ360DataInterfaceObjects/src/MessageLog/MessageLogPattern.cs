/*
 * Describes one pattern tied to a message log source through SourceId. It holds a regular
 * expression, a value expression and a severity level as strings, plus audit fields whose
 * modification pair is nullable.
 */
using System;

namespace PrisaZa.EZ360DataInterface.Objects.MessageLog
{
    public class MessageLogPattern
    {
        public long PatternId { get; set; }
        public long SourceId { get; set; }
        public string SeverityLevel { get; set; }
        public string RegularExpression { get; set; }
        public string ValueExpression { get; set; }
        public string Description { get; set; }
        public DateTime CreatedOn { get; set; }
        public long CreatedBy { get; set; }
        public DateTime? ModifiedOn { get; set; }
        public long? ModifiedBy { get; set; }
    }
}
