using PrisaZa.EZ360DataInterface.Objects.MonitoringReports;

namespace PrisaZa.EZ360DataInterface.Objects.Commands.Monitoring
{
    /// <summary>
    /// Execute the stored procedure uspResourcesUtilizationReport_Add
    /// With object resources:
    /// -ControllerResourcesUtilization
    /// </summary>
    public class AddResourcesUtilizationReportCommand
    {
        /// <summary>
        /// Represent the resouces of the controller
        /// </summary>
        public ControllerResourcesUtilization ResourcesUtilization { get; set; }
    }
}
