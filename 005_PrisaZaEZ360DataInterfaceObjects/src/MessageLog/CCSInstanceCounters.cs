/*
 * Plain data holder for one reporting instance's counters on a report date: alive controllers out
 * of the total, and a message count.
 */
using System;

namespace PrisaZa.EZ360DataInterface.Objects.MessageLog
{
    public class CCSInstanceCounters
    {
        public string InstanceName { get; set; }

        public string InstanceAddress { get; set; }

        public DateTime ReportDate { get; set; }

        public int AliveControllers { get; set; }

        public int TotalControllers { get; set; }

        public int MessageCount { get; set; }
    }
}
