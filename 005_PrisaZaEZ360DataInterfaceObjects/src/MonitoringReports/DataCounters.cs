/*
 * Row counts per date in two groups: plain counters for text overlay data, and raw data counters
 * that add a POS type to each entry.
 */
using System;


namespace PrisaZa.EZ360DataInterface.Objects.MonitoringReports
{
    public class DataCounterModel
    {
        public DateTime Date { get; set; }

        public long NumberOfRows { get; set; }
    }

    public class RawDataCounterModel : DataCounterModel
    {
        public string POSType { get; set; }
    }

    public class DataCounters
    {
        public DataCounterModel[] TextoverlayCounters { get; set; }
        public RawDataCounterModel[] RawDataCounters { get; set; }
    }
}
