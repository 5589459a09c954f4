using System.Collections.Generic;

namespace PrisaZa.EZ360DataInterface.Objects.MonitoringReports
{
    /// <summary>
    /// Resources utilization of the services running on a controller.
    /// </summary>
    public class ControllerResourcesUtilization
    {
        public List<ServiceResourcesUtilizationModel> Services { get; set; }
    }
}
