using System.Data;

namespace PrisaZa.BriteFen.Objects.Transactions.ProfiTrackTransactions.Records
{
    /// <summary>
    /// 26
    /// </summary>
    public class RecordTag : Record
    {
        /// <summary>
        /// Gets or sets the EjDetailID.
        /// </summary>
        public int EjDetailID { get; set; }

        /// <summary>
        /// Gets or sets the EJTagObjectID.
        /// </summary>
        public int EJTagObjectID { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the isErrorCorrected.
        /// </summary>
        public bool isErrorCorrected { get; set; }

        /// <summary>
        /// Gets or sets the Name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the Value.
        /// </summary>
        public string Value { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="RecordTag"/> class.
        /// </summary>
        public RecordTag()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RecordTag"/> class.
        /// </summary>
        /// <param name="row">The row.</param>
        public RecordTag(DataRow row)
        {
            // Six columns are mapped by index, record type first; a tag is a name and value pair
            // attached to a detail line.
            this.WriteValue(row, 0, "RecordTypeID");
            this.WriteValue(row, 1, "EjDetailID");
            this.WriteValue(row, 2, "EJTagObjectID");
            this.WriteValue(row, 3, "isErrorCorrected");
            this.WriteValue(row, 4, "Name");
            this.WriteValue(row, 5, "Value");
            // The checksum is taken after the tag fields are written.
            this.SetChecksum(row);
        }
    }
}
