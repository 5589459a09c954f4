using System.Data;

namespace PrisaZa.BriteFen.Objects.Transactions.ProfiTrackTransactions.Records
{
    /// <summary>
    /// 6
    /// </summary>
    public class RecordPosDeal : Record
    {
        /// <summary>
        /// Gets or sets the EJDealObjectID.
        /// </summary>
        public int EJDealObjectID { get; set; }

        /// <summary>
        /// Gets or sets the DealNumber.
        /// </summary>
        public int DealNumber { get; set; }

        /// <summary>
        /// Gets or sets the Description.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets the DiscountNumber.
        /// </summary>
        public int DiscountNumber { get; set; }

        /// <summary>
        /// Gets or sets the DealOfferType.
        /// </summary>
        public int DealOfferType { get; set; }

        /// <summary>
        /// Gets or sets the EjDiscountObjectId.
        /// </summary>
        public int EjDiscountObjectId { get; set; }

        /// <summary>
        /// Gets or sets the DealOfferReceiptCount.
        /// </summary>
        public int DealOfferReceiptCount { get; set; }

        /// <summary>
        /// Gets or sets the DealOfferReceiptLine.
        /// </summary>
        public string DealOfferReceiptLine { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="RecordPosDeal"/> class.
        /// </summary>
        public RecordPosDeal()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RecordPosDeal"/> class.
        /// </summary>
        /// <param name="row">The row.</param>
        public RecordPosDeal(DataRow row)
        {
            // Column 0 carries the record type for every record; the remaining indexes must match
            // the deal row layout exactly.
            this.WriteValue(row, 0, "RecordTypeID");
            this.WriteValue(row, 1, "EJDealObjectID");
            this.WriteValue(row, 2, "DealNumber");
            this.WriteValue(row, 3, "Description");
            this.WriteValue(row, 4, "DiscountNumber");
            this.WriteValue(row, 5, "DealOfferType");
            this.WriteValue(row, 6, "EjDiscountObjectId");
            this.WriteValue(row, 7, "DealOfferReceiptCount");
            // Only a single receipt line is read here even though a count is stored in column 7;
            // unlike payments, no extra columns follow.
            this.WriteValue(row, 8, "DealOfferReceiptLine");
            // Called after all fields are written so the checksum covers the whole row.
            this.SetChecksum(row);
        }
    }
}
