using PrisaZa.EZ360DataInterface.Objects.MonitoringReports;

namespace PrisaZa.EZ360DataInterface.Objects.Commands.Monitoring
{
    /// <summary>
    /// Execute the stored procedure uspDataCountersReport_Add
    /// </summary>
    public class AddDataCountersReportCommand
    {
        /// <summary>
        /// Represent the content of Data Counters  table
        /// </summary>
        public DataCounters DataCounters { get; set; }
        /// <summary>
        /// Identification of the location where is the controller
        /// </summary>        
        public long LocationId { get; set; }
        /// <summary>
        /// Identification of the controller in iTrackIT system
        /// </summary>        
        public long ControllerId { get; set; }
    }
}
