namespace PrisaZa.EZ360DataInterface.Objects.HardwareMonitoring
{
    /// <summary>
    /// An object describing the health of a hardware drive
    /// </summary>
    public class DriveHealth
    {
        /// <summary>
        /// The name (PhysicalDrive#)
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// The model name of the drive
        /// </summary>
        public string Model { get; set; }
        /// <summary>
        /// The Firmware Version of the Drive
        /// </summary>
        public string Firmware { get; set; }
        /// <summary>
        /// The Serial Number of the drive
        /// </summary>
        public string SerialNumber { get; set; }
        /// <summary>
        /// The size of the drive
        /// </summary>
        public string DiskSize { get; set; }
        /// <summary>
        /// The Buffer Size of the Drive
        /// </summary>
        public string BufferSize { get; set; }
        /// <summary>
        /// The Transfer Mode of the drive
        /// </summary>
        public string TransferMode { get; set; }
        /// <summary>
        /// The Interface of the drive
        /// </summary>
        public string Interface { get; set; }
        /// <summary>
        /// The drive type
        /// </summary>
        public string Type { get; set; }
        /// <summary>
        /// The reported Health Status of the drive
        /// </summary>
        public string HealthStatus { get; set; }
        /// <summary>
        /// The total amount of time powered on
        /// </summary>
        public long? PowerOnHours { get; set; }
        /// <summary>
        /// S.M.A.R.T. Attributes
        /// </summary>
        public SmartAttribute[] SmartAttributes { get; set; }
    }
}
