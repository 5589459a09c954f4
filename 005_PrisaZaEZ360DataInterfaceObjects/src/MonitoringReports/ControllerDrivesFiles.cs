/*
 * Extends a drive snapshot with the aggregated per-stream file totals for that drive.
 */
using System.Collections.Generic;
using PrisaZa.EZ360DataInterface.Objects.MonitoringReports;

namespace PrisaZa.EZ360DataInterface.Objects.MonitoringReports
{
    public class ControllerDrivesFiles : ControllerDrives
    {
        public List<AggregatedStreamFiles> StreamFiles { get; set; }
    }
}
