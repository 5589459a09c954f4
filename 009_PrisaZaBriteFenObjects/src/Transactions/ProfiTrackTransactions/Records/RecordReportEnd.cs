using System.Data;

namespace PrisaZa.BriteFen.Objects.Transactions.ProfiTrackTransactions.Records
{
    /// <summary>
    /// 218
    /// </summary>
    public class RecordReportEnd : Record
    {
        /// <summary>
        /// Gets or sets the FuelFiguresHeaderID.
        /// </summary>
        public int FuelFiguresHeaderID { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="RecordReportEnd"/> class.
        /// </summary>
        public RecordReportEnd()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RecordReportEnd"/> class.
        /// </summary>
        /// <param name="row">The row.</param>
        public RecordReportEnd(DataRow row)
        {
            // The report end row carries only the record type and the header ID that ties it to
            // its report start.
            this.WriteValue(row, 0, "RecordTypeID");
            this.WriteValue(row, 1, "FuelFiguresHeaderID");
            // Set once both columns are read.
            this.SetChecksum(row);
        }
    }
}
