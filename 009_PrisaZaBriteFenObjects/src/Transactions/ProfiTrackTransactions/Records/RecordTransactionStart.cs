using System.Data;

namespace PrisaZa.BriteFen.Objects.Transactions.ProfiTrackTransactions.Records
{
    using System;

    /// <summary>
    /// 1
    /// </summary>
    public class RecordTransactionStart :Record
    {
        /// <summary>
        /// Gets or sets the EJHeaderID.
        /// </summary>
        public int EJHeaderID { get; set; }

        /// <summary>
        /// Gets or sets the registerNumber.
        /// </summary>
        public int RegisterNumber { get; set; }

        /// <summary>
        /// Gets or sets the ShiftNumber.
        /// </summary>
        public int ShiftNumber { get; set; }

        /// <summary>
        /// Gets or sets the ClerkNumber.
        /// </summary>
        public int ClerkNumber { get; set; }

        /// <summary>
        /// Gets or sets the clerkName.
        /// </summary>
        public string ClerkName { get; set; }

        /// <summary>
        /// Gets or sets the transactionNumber.
        /// </summary>
        public int TransactionNumber { get; set; }

        /// <summary>
        /// Gets or sets the transactionDate.
        /// </summary>
        public DateTime TransactionDate { get; set; }

        /// <summary>
        /// Gets or sets the eJHeaderTypeLookup.
        /// </summary>
        public int EJHeaderTypeLookup { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether isCancelled.
        /// </summary>
        public bool IsCancelled { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether isFinalised.
        /// </summary>
        public bool IsFinalised { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether isOnHold.
        /// </summary>
        public bool IsOnHold { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether isNoSale.
        /// </summary>
        public bool IsNoSale { get; set; }

        /// <summary>
        /// Gets or sets the saleTotal.
        /// </summary>
        public double SaleTotal { get; set; }

        /// <summary>
        /// Gets or sets the rounding.
        /// </summary>
        public double Rounding { get; set; }

        /// <summary>
        /// Gets or sets the gSTAmount.
        /// </summary>
        public double GstAmount { get; set; }

        /// <summary>
        /// Gets or sets the TableNumber.
        /// </summary>
        public int TableNumber { get; set; }

        /// <summary>
        /// Gets or sets the reference.
        /// </summary>
        public string Reference { get; set; }

        /// <summary>
        /// Gets or sets the ScanTime.
        /// </summary>
        public DateTime ScanTime { get; set; }

        /// <summary>
        /// Gets or sets the RegisterId.
        /// </summary>
        public int RegisterId { get; set; }

        /// <summary>
        /// Gets or sets the PointsPerDollarSpent.
        /// </summary>
        public double PointsPerDollarSpent { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="RecordTransactionStart"/> class.
        /// </summary>
        public RecordTransactionStart()
        {
        }
        
        /// <summary>
        /// Initializes a new instance of the <see cref="RecordTransactionStart"/> class.
        /// </summary>
        /// <param name="row">The row.</param>
        public RecordTransactionStart(DataRow row)
        {
            // Twenty-one columns are read by position with the record type at 0; the header row
            // must keep this order for each field to land correctly.
            this.WriteValue(row, 0, "RecordTypeID");
            this.WriteValue(row, 1, "EJHeaderID");
            this.WriteValue(row, 2, "RegisterNumber");
            this.WriteValue(row, 3, "ShiftNumber");
            this.WriteValue(row, 4, "ClerkNumber");
            this.WriteValue(row, 5, "ClerkName");
            this.WriteValue(row, 6, "TransactionNumber");
            // TransactionDate and ScanTime are DateTime members, so their columns must hold date
            // values.
            this.WriteValue(row, 7, "TransactionDate");
            this.WriteValue(row, 8, "EJHeaderTypeLookup");
            this.WriteValue(row, 9, "IsCancelled");
            this.WriteValue(row, 10, "IsFinalised");
            this.WriteValue(row, 11, "IsOnHold");
            this.WriteValue(row, 12, "IsNoSale");
            // SaleTotal, Rounding and GstAmount are doubles taken as stored; none is computed from
            // the others here.
            this.WriteValue(row, 13, "SaleTotal");
            this.WriteValue(row, 14, "Rounding");
            this.WriteValue(row, 15, "GstAmount");
            this.WriteValue(row, 16, "TableNumber");
            this.WriteValue(row, 17, "Reference");
            this.WriteValue(row, 18, "ScanTime");
            this.WriteValue(row, 19, "RegisterId");
            this.WriteValue(row, 20, "PointsPerDollarSpent");

            // The checksum is computed only after every header field has been written.
            this.SetChecksum(row);
        }
    }
}
