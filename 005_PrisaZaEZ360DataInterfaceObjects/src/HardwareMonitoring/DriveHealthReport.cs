namespace PrisaZa.EZ360DataInterface.Objects.HardwareMonitoring
{
    /// <summary>
    /// One report covers a single controller at a single location. Drives and Controllers are
    /// separate arrays, so nothing in the report links a drive to the controller it sits behind.
    /// </summary>
    public class DriveHealthReport
    {
        /// <summary>
        /// The unique ID of the originating location for this report
        /// </summary>
        public long LocationID { get; set; }
        /// <summary>
        /// The unique ID of the originating controller for this report
        /// </summary>
        public long ControllerID { get; set; }
        /// <summary>
        /// The date the report was generated
        /// </summary>
        public System.DateTime? ReportDate { get; set; }
        /// <summary>
        /// The OS version on the originating controller
        /// </summary>
        public string OperatingSystem { get; set; }
        /// <summary>
        /// The Drive Health Statuses
        /// </summary>
        public DriveHealth[] Drives { get; set; }
        /// <summary>
        /// The list of Controllers
        /// </summary>
        public DriveController[] Controllers { get; set; }
    }
}
