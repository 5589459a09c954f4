using System.Data;

namespace PrisaZa.BriteFen.Objects.Transactions.ProfiTrackTransactions.Records
{
    /// <summary>
    /// 17
    /// </summary>
    public class RecordRegisterEnd : Record
    {
        /// <summary>
        /// Gets or sets the EmptyField.
        /// </summary>
        public string EmptyField { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="RecordRegisterEnd"/> class.
        /// </summary>
        public RecordRegisterEnd()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RecordRegisterEnd"/> class.
        /// </summary>
        /// <param name="row">The row.</param>
        public RecordRegisterEnd(DataRow row)
        {
            // The register end row holds only the record type and one placeholder column.
            this.WriteValue(row, 0, "RecordTypeID");
            this.WriteValue(row, 1, "EmptyField");
            // Set after both columns are read.
            this.SetChecksum(row);
        }
    }
}
