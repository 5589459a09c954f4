using System.Data;

namespace PrisaZa.BriteFen.Objects.Transactions.ProfiTrackTransactions.Records
{
    /// <summary>
    /// 217
    /// </summary>
    public class RecordReportStart : Record
    {
        /// <summary>
        /// Gets or sets the FuelFiguresHeaderID.
        /// </summary>
        public int FuelFiguresHeaderID { get; set; }

        /// <summary>
        /// Gets or sets the Description.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="RecordReportStart"/> class.
        /// </summary>
        public RecordReportStart()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RecordReportStart"/> class.
        /// </summary>
        /// <param name="row">The row.</param>
        public RecordReportStart(DataRow row)
        {
            // Three columns are read by position: record type, header ID and description.
            this.WriteValue(row, 0, "RecordTypeID");
            this.WriteValue(row, 1, "FuelFiguresHeaderID");
            this.WriteValue(row, 2, "Description");
            // Set last so the checksum covers all three fields.
            this.SetChecksum(row);
        }
    }
}
