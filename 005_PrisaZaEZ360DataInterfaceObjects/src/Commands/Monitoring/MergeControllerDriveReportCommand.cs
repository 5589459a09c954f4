using PrisaZa.EZ360DataInterface.Objects.MonitoringReports;
using System.Collections.Generic;

namespace PrisaZa.EZ360DataInterface.Objects.Commands.Monitoring
{
    /// <summary>
    /// Execute the stored procedure uspControllerDrivesFiles_Merge 
    /// </summary>
    public class MergeControllerDriveReportCommand
    {
        /// <summary>
        /// Represents the list of records of ControllerDrivesFiles
        /// </summary>
        public List<ControllerDrivesFiles> Drives { get; set; }
        /// <summary>
        /// Represents the id of the location
        /// </summary>
        public long LocationId { get; set; }
        /// <summary>
        /// Represents the id of the controller
        /// </summary>
        public long ControllerId { get; set; }
    }
}
