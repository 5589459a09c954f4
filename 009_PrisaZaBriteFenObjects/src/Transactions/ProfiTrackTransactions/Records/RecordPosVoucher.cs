using System.Data;

namespace PrisaZa.BriteFen.Objects.Transactions.ProfiTrackTransactions.Records
{
    /// <summary>
    /// 9
    /// </summary>
    public class RecordPosVoucher : Record
    {
        /// <summary>
        /// Gets or sets the EjDetailID.
        /// </summary>
        public int EjDetailID { get; set; }

        /// <summary>
        /// Gets or sets the EJVoucherObjectID.
        /// </summary>
        public int EJVoucherObjectID { get; set; }

        /// <summary>
        /// Gets or sets the VoucherBarcodeNumber.
        /// </summary>
        public string VoucherBarcodeNumber { get; set; }

        /// <summary>
        /// Gets or sets the Description.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets the DealQty.
        /// </summary>
        public double DealQty { get; set; }

        /// <summary>
        /// Gets or sets the Qty.
        /// </summary>
        public double Qty { get; set; }

        /// <summary>
        /// Gets or sets the ReferenceCode.
        /// </summary>
        public string ReferenceCode { get; set; }

        /// <summary>
        /// Gets or sets the ReferenceDescription.
        /// </summary>
        public string ReferenceDescription { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether isErrorCorrected.
        /// </summary>
        public bool isErrorCorrected { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="RecordPosVoucher"/> class.
        /// </summary>
        public RecordPosVoucher()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RecordPosVoucher"/> class.
        /// </summary>
        /// <param name="row">The row.</param>
        public RecordPosVoucher(DataRow row)
        {
            // Ten columns are read by index with the record type at 0; the voucher row must keep
            // this order for each field to land correctly.
            this.WriteValue(row, 0, "RecordTypeID");
            this.WriteValue(row, 1, "EjDetailID");
            this.WriteValue(row, 2, "EJVoucherObjectID");
            this.WriteValue(row, 3, "VoucherBarcodeNumber");
            this.WriteValue(row, 4, "Description");
            // DealQty and Qty are separate columns and both are doubles, so neither is derived
            // from the other here.
            this.WriteValue(row, 5, "DealQty");
            this.WriteValue(row, 6, "Qty");
            this.WriteValue(row, 7, "ReferenceCode");
            this.WriteValue(row, 8, "ReferenceDescription");
            this.WriteValue(row, 9, "isErrorCorrected");
            // The checksum is computed only after all voucher fields are filled.
            this.SetChecksum(row);
        }
    }
}
