using System;

namespace PrisaZa.EZ360DataInterface.Objects.MonitoringReports
{
    /// <summary>
    /// One recorded stream file.
    /// </summary>
    public class ControllerStreamFiles
    {
        public long BusinessDayKey { get; set; }
        public string FileName { get; set; }
        public long Stream { get; set; }
        public DateTime Date { get; set; }
        public long Size { get; set; }
        public long PID { get; set; }
    }

    /// <summary>
    /// Totals per stream on one drive, spanning FirstDate to LastDate.
    /// </summary>
    public class AggregatedStreamFiles
    {
        public string DriveName { get; set; }
        public long Stream { get; set; }
        public long VideoHours { get; set; }
        public long FileCount { get; set; }
        public long TotalSize { get; set; }
        // If aggregation period starts after first record for given stream
        // these fields would store info about latest data for that stream
        public long LatestVideoHours { get; set; }
        public long LatestFileCount { get; set; }
        public long LatestSize { get; set; }

        public DateTimeOffset FirstDate { get; set; }
        public DateTimeOffset LastDate { get; set; }

    }


}
