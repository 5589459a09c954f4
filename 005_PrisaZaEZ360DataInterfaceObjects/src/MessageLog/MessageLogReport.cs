/*
 * Report over a StartDate to EndDate window, listing the ReportSource entries it covers; either
 * bound may be null.
 */
using System;
using System.Collections.Generic;

namespace PrisaZa.EZ360DataInterface.Objects.MessageLog
{
    public class MessageLogReport
    {
        public DateTimeOffset? StartDate { get; set; }

        public DateTimeOffset? EndDate { get; set; }

        public List<ReportSource> ReportSources { get; set; }
    }
}
