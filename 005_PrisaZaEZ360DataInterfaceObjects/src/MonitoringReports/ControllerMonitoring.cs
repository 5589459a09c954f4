using System;
using System.Collections.Generic;

namespace PrisaZa.EZ360DataInterface.Objects.MonitoringReports
{
    /// <summary>
    /// Model for cpu, ram and network utilization
    /// </summary>
    public class ServiceResourcesUtilizationModel
    {
        /// <summary>
        /// Process name. For example file.exe
        /// </summary>
        public string ProcessName { get; set; }

        /// <summary>
        /// Summary usage per process; the per-measure averages and maximums are in UsageValues.
        /// </summary>
        public decimal CpuUsage { get; set; }
        public decimal RamUsage { get; set; }
        public decimal NetworkUsage { get; set; }

        public List<UsageValues> UsageValues { get; set; }

    }

    /// <summary>
    /// Average and peak for one measure.
    /// </summary>
    public class UsageValues
    {
        /// <summary>
        /// Available values: Network, Cpu or Ram
        /// </summary>
        public string MeasureName { get; set; }

        public decimal AvgValue { get; set; }

        public decimal MaxValue { get; set; }

    }

    /// <summary>
    /// One resource incident for one process instance at a given time.
    /// </summary>
    public class ResourcesIncidentModel
    {
        /// <summary>
        /// Process name. For example file.exe
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// Exploded names from the ServiceResources excel for given process. For example: MovieExportProcessor.exe-4960
        /// </summary>
        public string ProcessName { get; set; }

        public DateTime Date { get; set; }

        public string Description { get; set; }

        /// <summary>
        /// IncidentValue is held as a string.
        /// </summary>
        public string IncidentValue { get; set; }
    }
}
