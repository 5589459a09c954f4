using System.Collections.Generic;

namespace PrisaZa.EZ360DataInterface.Objects.MessageLog
{
    /// <summary>
    /// Scan result of one message log source, with the patterns found in it.
    /// </summary>
    public class ReportSource
    {
        public long SourceId { get; set; }

        public List<ReportPattern> Patterns { get; set; }
    }
}
