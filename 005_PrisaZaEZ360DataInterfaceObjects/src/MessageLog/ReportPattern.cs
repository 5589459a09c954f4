/*
 * Per-pattern report result: the pattern id, a match count and the dated values captured for it.
 */
using System.Collections.Generic;

namespace PrisaZa.EZ360DataInterface.Objects.MessageLog
{
    public class ReportPattern
    {
        public int MatchCount { get; set; }

        public long PatternId { get; set; }

        public List<ReportPatternValue> Values { get; set; }
    }
}
