using PrisaZa.EZ360DataInterface.Objects.MonitoringReports;

namespace PrisaZa.EZ360DataInterface.Objects.Commands.Monitoring
{
    /// <summary>
    /// Command to merge the system information of the controller
    /// </summary>
    public class MergeControllerSystemInformationCommand
    {
        /// <summary>
        /// Represent the resources of the controller
        /// </summary>
        public ControllerSystemInformation SystemInformation { get; set; }
    }
}
