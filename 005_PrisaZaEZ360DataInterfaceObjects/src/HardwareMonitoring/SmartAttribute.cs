namespace PrisaZa.EZ360DataInterface.Objects.HardwareMonitoring
{
    /// <summary>
    /// One S.M.A.R.T. attribute of a drive.
    /// </summary>
    public class SmartAttribute
    {
        public string Name { get; set; }

        public string Value { get; set; }
    }
}
