using System.Data;

namespace PrisaZa.BriteFen.Objects.Transactions.ProfiTrackTransactions.Records
{
    /// <summary>
    /// 225
    /// </summary>
    public class RecordTransactionEnd : Record
    {
        /// <summary>
        /// Gets or sets the EJHeaderID.
        /// </summary>
        public int EJHeaderID { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="RecordTransactionEnd"/> class.
        /// </summary>
        public RecordTransactionEnd()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RecordTransactionEnd"/> class.
        /// </summary>
        /// <param name="row">The row.</param>
        public RecordTransactionEnd(DataRow row)
        {
            // The transaction end row holds only the record type and the EJHeaderID that matches
            // its transaction start.
            this.WriteValue(row, 0, "RecordTypeID");
            this.WriteValue(row, 1, "EJHeaderID");
            // Set once both columns are read.
            this.SetChecksum(row);
        }
    }
}
