/*
 * Records one named incident on a controller, with a description and the DateFrom to DateTo span
 * it covered.
 */
using System;

namespace PrisaZa.EZ360DataInterface.Objects.MonitoringReports
{
    public class ControllerIncidents
    {
        public long ControllerId { get; set; }
        public string IncidentName { get; set; }
        public string Description { get; set; }
        public DateTime DateFrom { get; set; }
        public DateTime DateTo { get; set; }
    }
}
