using System.Data;

namespace PrisaZa.BriteFen.Objects.Transactions.ProfiTrackTransactions.Records
{
    /// <summary>
    /// 5
    /// </summary>
    public class RecordPosDiscount : Record
    {
        /// <summary>
        /// Gets or sets the EJDiscountPluObjectID.
        /// </summary>
        public int EJDiscountPluObjectID { get; set; }

        /// <summary>
        /// Gets or sets the PluObjectSequenceNumber.
        /// </summary>
        public int PluObjectSequenceNumber { get; set; }

        /// <summary>
        /// Gets or sets the QTY.
        /// </summary>
        public double QTY { get; set; }

        /// <summary>
        /// Gets or sets the Amount.
        /// </summary>
        public double Amount { get; set; }

        /// <summary>
        /// Gets or sets the ApplyCount.
        /// </summary>
        public int ApplyCount { get; set; }

        /// <summary>
        /// Gets or sets the PluEJDetailID.
        /// </summary>
        public int PluEJDetailID { get; set; }

        /// <summary>
        /// Gets or sets the DiscountEJDetailID.
        /// </summary>
        public int DiscountEJDetailID { get; set; }

        /// <summary>
        /// Gets or sets the PluObjectEJDetailID.
        /// </summary>
        public int PluObjectEJDetailID { get; set; }

        /// <summary>
        /// Gets or sets the DiscountObjectEJDetailID.
        /// </summary>
        public int DiscountObjectEJDetailID { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="RecordPosDiscount"/> class.
        /// </summary>
        public RecordPosDiscount()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RecordPosDiscount"/> class.
        /// </summary>
        /// <param name="row">The row.</param>
        public RecordPosDiscount(DataRow row)
        {
            // Columns are taken strictly by position, so the discount row must keep this
            // ten-column order, record type first.
            this.WriteValue(row, 0, "RecordTypeID");
            this.WriteValue(row, 1, "EJDiscountPluObjectID");
            this.WriteValue(row, 2, "PluObjectSequenceNumber");
            // QTY and Amount are doubles, so fractional quantities such as weighed items pass
            // through unchanged.
            this.WriteValue(row, 3, "QTY");
            this.WriteValue(row, 4, "Amount");
            this.WriteValue(row, 5, "ApplyCount");
            this.WriteValue(row, 6, "PluEJDetailID");
            this.WriteValue(row, 7, "DiscountEJDetailID");
            this.WriteValue(row, 8, "PluObjectEJDetailID");
            this.WriteValue(row, 9, "DiscountObjectEJDetailID");
            // The checksum is taken from the row once every mapped field has been copied.
            this.SetChecksum(row);
        }
    }
}
