using System.Data;

namespace PrisaZa.BriteFen.Objects.Transactions.ProfiTrackTransactions.Records
{
    /// <summary>
    /// 2
    /// </summary>
    public class RecordRA : Record
    {
        /// <summary>
        /// Gets or sets the ejDetailID.
        /// </summary>
        /// <remarks> Stored sequentially ascending within a transaction
        ///           Also order records AFTER displayable items. Records to be written in
        ///           sequence as ordered on the API
        /// </remarks>
        public int EjDetailID { get; set; }

        /// <summary>
        /// Gets or sets the eJRAObjectID.
        /// </summary>
        public int EJRAObjectID { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether isErrorCorrected.
        /// </summary>
        public bool isErrorCorrected { get; set; }

        /// <summary>
        /// Gets or sets the rANumber.
        /// </summary>
        public int RANumber { get; set; }

        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets the amount.
        /// </summary>
        public double Amount { get; set; }

        /// <summary>
        /// Gets or sets the tenderNumber.
        /// </summary>
        public int TenderNumber { get; set; }

        /// <summary>
        /// Gets or sets the eftposCardCode.
        /// </summary>
        public string EftposCardCode { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether isAccountPayment.
        /// </summary>
        public bool IsAccountPayment { get; set; }

        /// <summary>
        /// Gets or sets the securityLevel.
        /// </summary>
        public int SecurityLevel { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether roundingApplies.
        /// </summary>
        public bool RoundingApplies { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether openCashDrawer.
        /// </summary>
        public bool OpenCashDrawer { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether isFloatModifier.
        /// </summary>
        public bool IsFloatModifier { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="RecordRA"/> class.
        /// </summary>
        public RecordRA()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RecordRA"/> class.
        /// </summary>
        /// <param name="row">The row.</param>
        public RecordRA(DataRow row)
        {
            // Fourteen columns are mapped by position, record type first; reordering the source
            // query would silently put values in the wrong members.
            this.WriteValue(row, 0, "RecordTypeID");
            // EjDetailID comes right after the record type, matching the layout used by payment
            // records for the same leading fields.
            this.WriteValue(row, 1, "EjDetailID");
            this.WriteValue(row, 2, "EJRAObjectID");
            this.WriteValue(row, 3, "isErrorCorrected");
            this.WriteValue(row, 4, "RANumber");
            this.WriteValue(row, 5, "Description");
            // Amount is a double; TenderNumber in the next column links the received amount to a
            // tender.
            this.WriteValue(row, 6, "Amount");
            this.WriteValue(row, 7, "TenderNumber");
            this.WriteValue(row, 8, "EftposCardCode");
            this.WriteValue(row, 9, "IsAccountPayment");
            this.WriteValue(row, 10, "SecurityLevel");
            this.WriteValue(row, 11, "RoundingApplies");
            this.WriteValue(row, 12, "OpenCashDrawer");
            this.WriteValue(row, 13, "IsFloatModifier");
            // The checksum follows the last field so it covers the whole account payment row.
            this.SetChecksum(row);
        }
    }
}
