using System;

namespace PrisaZa.BriteFen.Objects.Reports
{
    /// <summary>
    /// Represents the ReportType.
    /// Object closely aarligned to the ReportType table in EZM db.
    /// </summary>
    public class ReportType : DBObject
    {
        /// <summary>
        /// Gets or sets the type of the report.
        /// </summary>
        public Int64 ReportTypeID { get; set; }

        /// <summary>
        /// Gets or sets the register model ID.
        /// </summary>
        public Int64 RegisterModelID { get; set; }
    }
}
