using System.Data;

namespace PrisaZa.BriteFen.Objects.Transactions.ProfiTrackTransactions.Records
{
    /// <summary>
    /// 16
    /// </summary>
    public class RecordRegisterStart : Record
    {
        /// <summary>
        /// Gets or sets the ServerRollHeaderID.
        /// </summary>
        public int ServerRollHeaderID { get; set; }

        /// <summary>
        /// Gets or sets the StoreNumber.
        /// </summary>
        public int StoreNumber { get; set; }

        /// <summary>
        /// Gets or sets the StoreName.
        /// </summary>
        public string StoreName { get; set; } = "";

        /// <summary>
        /// Gets or sets the RegisterGroupID.
        /// </summary>
        public int RegisterGroupID { get; set; }

        /// <summary>
        /// Gets or sets the RegisterGroupNumber.
        /// </summary>
        public int RegisterGroupNumber { get; set; }

        /// <summary>
        /// Gets or sets the RegisterGroupName.
        /// </summary>
        public string RegisterGroupName { get; set; } = "";

        /// <summary>
        /// Gets or sets the RegisterNumber.
        /// </summary>
        public int RegisterNumber { get; set; }

        /// <summary>
        /// Gets or sets the RegisterDescription.
        /// </summary>
        public string RegisterDescription { get; set; } = "";

        /// <summary>
        /// Gets or sets the RegisterIsDeleted.
        /// </summary>
        public string RegisterIsDeleted { get; set; } = "";

        /// <summary>
        /// Gets or sets the ZReportNumber.
        /// </summary>
        public int ZReportNumber { get; set; }

        /// <summary>
        /// Gets or sets the AlternativeStoreCode.
        /// </summary>
        public string AlternativeStoreCode { get; set; } = "";

        /// <summary>
        /// Gets or sets the TimeZoneOffset.
        /// </summary>
        public string TimeZoneOffset { get; set; } = "";

        /// <summary>
        /// Initializes a new instance of the <see cref="RecordRegisterStart"/> class.
        /// </summary>
        public RecordRegisterStart()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RecordRegisterStart"/> class.
        /// </summary>
        /// <param name="row">The row.</param>
        public RecordRegisterStart(DataRow row)
        {
            // Thirteen columns are read by index, record type first; the string members start as
            // empty strings so a record built without a row never holds null text.
            this.WriteValue(row, 0, "RecordTypeID");
            this.WriteValue(row, 1, "ServerRollHeaderID");
            this.WriteValue(row, 2, "StoreNumber");
            this.WriteValue(row, 3, "StoreName");
            this.WriteValue(row, 4, "RegisterGroupID");
            this.WriteValue(row, 5, "RegisterGroupNumber");
            this.WriteValue(row, 6, "RegisterGroupName");
            this.WriteValue(row, 7, "RegisterNumber");
            this.WriteValue(row, 8, "RegisterDescription");
            // RegisterIsDeleted is held as a string, not a bool, so it keeps whatever text the row
            // supplies.
            this.WriteValue(row, 9, "RegisterIsDeleted");
            this.WriteValue(row, 10, "ZReportNumber");
            this.WriteValue(row, 11, "AlternativeStoreCode");
            // TimeZoneOffset is also kept as text, unparsed.
            this.WriteValue(row, 12, "TimeZoneOffset");
            // The checksum is taken after every register field is written.
            this.SetChecksum(row);
        }
    }
}
