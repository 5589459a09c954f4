namespace PrisaZa.EZ360DataInterface.Objects.Reports
{
    /// <summary>
    /// Type of reports.
    /// </summary>
    public enum ReportType
    {
        /// <summary>
        /// Reports snapshot type.
        /// </summary>
        SNAPSHOT_REPORT = 1,
        /// <summary>
        /// Incident report type.
        /// </summary>
        SNAPSHOT_INCIDENT_REPORT = 2
    }
}
