namespace PrisaZa.EZ360DataInterface.Objects.Reports
{
    /// <summary>
    /// Defined the reports statuses.
    /// </summary>
    public enum ReportStatus
    {
        /// <summary>
        /// It gets or sets the Status Reports CREATED.
        /// </summary>
        CREATED = 1,
        /// <summary>
        /// It gets or sets the Status Reports ACCESSIBLE.
        /// </summary>
        ACCESSIBLE = 2,
        /// <summary>
        /// It gets or sets the Status Reports ASSIGNED.
        /// </summary>
        ASSIGNED = 3,
        /// <summary>
        /// It gets or sets the Status Reports SAVED.
        /// </summary>
        SAVED = 4,
        /// <summary>
        /// It gets or sets the Status Reports FINISHED.
        /// </summary>
        FINISHED = 5,
        /// <summary>
        /// It gets or sets the Status Reports REVERTED.
        /// </summary>
        REVERTED = 6,
        /// <summary>
        /// It gets or sets the Status Reports DELETED.
        /// </summary>
        DELETED = 7,
        /// <summary>
        /// It gets or sets the Status Reports ACCEPTED.
        /// </summary>
        ACCEPTED = 8,
        /// <summary>
        /// It gets or sets the Status Reports SEND.
        /// </summary>
        SEND = 9,
        /// <summary>
        /// It gets or sets the Status Reports ON_HOLD.
        /// </summary>
        ON_HOLD = 10
    }
}
