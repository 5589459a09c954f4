using System.Data;

namespace PrisaZa.BriteFen.Objects.Transactions.ProfiTrackTransactions.Records
{
    /// <summary>
    /// 13
    /// </summary>
    public class RecordPosPluCondiment : Record
    {
        /// <summary>
        /// Gets or sets the EJPluCondimentObjectID.
        /// </summary>
        public int EJPluCondimentObjectID { get; set; }

        /// <summary>
        /// Gets or sets the QTY.
        /// </summary>
        public double QTY { get; set; }

        /// <summary>
        /// Gets or sets the Description.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets the PLU.
        /// </summary>
        public string PLU { get; set; }

        /// <summary>
        /// Gets or sets the DeptNumber.
        /// </summary>
        public int DeptNumber { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the IsWeighed.
        /// </summary>
        public bool IsWeighed { get; set; }

        /// <summary>
        /// Gets or sets the GrossAmountInc.
        /// </summary>
        public double GrossAmountInc { get; set; }

        /// <summary>
        /// Gets or sets the NettAmountInc.
        /// </summary>
        public double NettAmountInc { get; set; }

        /// <summary>
        /// Gets or sets the GSTAmount.
        /// </summary>
        public double GSTAmount { get; set; }

        /// <summary>
        /// Gets or sets the CostPrice.
        /// </summary>
        public double CostPrice { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the PrintInColor.
        /// </summary>
        public bool PrintInColor { get; set; }

        /// <summary>
        /// Gets or sets the LoyaltyPoints.
        /// </summary>
        public double LoyaltyPoints { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="RecordPosPluCondiment"/> class.
        /// </summary>
        public RecordPosPluCondiment()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RecordPosPluCondiment"/> class.
        /// </summary>
        /// <param name="row">The row.</param>
        public RecordPosPluCondiment(DataRow row)
        {
            // Thirteen columns are read by position, record type first; the condiment row layout
            // must keep this exact order.
            this.WriteValue(row, 0, "RecordTypeID");
            this.WriteValue(row, 1, "EJPluCondimentObjectID");
            // QTY is a double so weighed condiments, flagged by IsWeighed, can carry fractional
            // quantities.
            this.WriteValue(row, 2, "QTY");
            this.WriteValue(row, 3, "Description");
            this.WriteValue(row, 4, "PLU");
            this.WriteValue(row, 5, "DeptNumber");
            this.WriteValue(row, 6, "IsWeighed");
            this.WriteValue(row, 7, "GrossAmountInc");
            this.WriteValue(row, 8, "NettAmountInc");
            this.WriteValue(row, 9, "GSTAmount");
            this.WriteValue(row, 10, "CostPrice");
            this.WriteValue(row, 11, "PrintInColor");
            this.WriteValue(row, 12, "LoyaltyPoints");
            // Set last so the checksum reflects the fully populated record.
            this.SetChecksum(row);
        }      
     }
}
