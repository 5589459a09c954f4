using System;

namespace PrisaZa.EZ360DataInterface.Objects.HardwareMonitoring
{
    /// <summary>
    /// DriverInstallDate is kept as text while DriverDate is a nullable DateTime, so the two dates
    /// are not parsed the same way.
    /// </summary>
    public class DriveController
    {
        #region Getter/Setter
        public string AttachedDeviceName { get; set; }
        public string Name { get; set; }
        public string DriverName { get; set; }
        public string DriverProvider { get; set; }
        public string DriverInstallDate { get; set; }
        /// <summary>
        /// Null means no driver date was available.
        /// </summary>
        public DateTime? DriverDate { get; set; }
        public string DriverVersion { get; set; }
        /// <summary>
        /// DriverRetrieved says whether DriverVersion can be relied on.
        /// </summary>
        public string ManufacturerName { get; set; }

        /// <summary>
        /// Was an accurate Driver Version found
        /// </summary>
        public bool DriverRetrieved { get; set; }
        /// <summary>
        /// An internally generated ID (not from Windows) used until 
        /// the device name is known - MACs don't always have 
        /// an instance ID that I can find
        /// </summary>
        public int ControllerInternalID { get; set; }
        #endregion
    }
}
