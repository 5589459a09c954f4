using System.Data;

namespace PrisaZa.BriteFen.Objects.Transactions.ProfiTrackTransactions.Records
{
    /// <summary>
    /// 3
    /// </summary>
    public class RecordPayment : Record
    {
        /// <summary>
        /// Gets or Sets the ejDetailID.
        /// </summary>
        /// <remarks> Stored sequentially ascending within a transaction
        ///           Also order records AFTER displayable items. Records to be written in
        ///           sequence as ordered on the API
        /// </remarks>
        public int EjDetailID { get; set; }

        /// <summary>
        /// Gets or sets the eJTenderObjectID.
        /// </summary>
        public int EJTenderObjectID { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether isErrorCorrected.
        /// </summary>
        public bool isErrorCorrected { get; set; }

        /// <summary>
        /// Gets or sets the tenderNumber.
        /// </summary>
        public int TenderNumber { get; set; }

        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether compulsoryTenderAmount.
        /// </summary>
        public bool CompulsoryTenderAmount { get; set; }

        /// <summary>
        /// Gets or sets the salesAmount.
        /// </summary>
        public double SalesAmount { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether RoundingApplies.
        /// </summary>
        public bool RoundingApplies { get; set; }

        /// <summary>
        /// Gets or sets the changePONumber.
        /// </summary>
        public int ChangePONumber { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether OpenCashDrawer.
        /// </summary>
        public bool OpenCashDrawer { get; set; }

        /// <summary>
        /// Gets or sets the tenderApprovalLookupID.
        /// </summary>
        public int TenderApprovalLookupID { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether IsApproved.
        /// </summary>
        public bool IsApproved { get; set; }

        /// <summary>
        /// Gets or sets the total amount.
        /// </summary>
        public double TotalAmount { get; set; }

        /// <summary>
        /// Gets or sets the drawerLimit.
        /// </summary>
        public double DrawerLimit { get; set; }

        /// <summary>
        /// Gets or sets the securityLevel.
        /// </summary>
        public int SecurityLevel { get; set; }

        /// <summary>
        /// Gets or sets the roundingAmount.
        /// </summary>
        public double RoundingAmount { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether isAccountCharge.
        /// </summary>
        public bool IsAccountCharge { get; set; }

        /// <summary>
        /// Gets or sets the accountNumber.
        /// </summary>
        public int AccountNumber { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether UseReference.
        /// </summary>
        public bool UseReference { get; set; }

        /// <summary>
        /// Gets or sets the reference.
        /// </summary>
        public string Reference { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether applyLoyalty.
        /// </summary>
        public bool ApplyLoyalty { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether isDeclarable.
        /// </summary>
        public bool IsDeclarable { get; set; }

        /// <summary>
        /// Gets or sets the currencyRate.
        /// </summary>
        public double CurrencyRate { get; set; }

        /// <summary>
        /// Gets or sets the currencyCode.
        /// </summary>
        public string CurrencyCode { get; set; }

        /// <summary>
        /// Gets or sets the currencySalesAmount.
        /// </summary>
        public double CurrencySalesAmount { get; set; }

        /// <summary>
        /// Gets or sets the tenderTypeLookupID.
        /// </summary>
        public int TenderTypeLookupID { get; set; }

        /// <summary>
        /// Gets or sets the eftposCardCode.
        /// </summary>
        public string EftposCardCode { get; set; }

        /// <summary>
        /// Gets or sets the eftposCardNumber.
        /// </summary>
        public string EftposCardNumber { get; set; }

        /// <summary>
        /// Gets or sets the eftposAccountTypeLookupID.
        /// </summary>
        public int EftposAccountTypeLookupID { get; set; }

        /// <summary>
        /// Gets or sets the LoyaltyCardNumber.
        /// </summary>
        public string LoyaltyCardNumber { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether isMOTO.
        /// </summary>
        public bool IsMOTO { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether isOpenDebtor.
        /// </summary>
        public bool IsOpenDebtor { get; set; }

        /// <summary>
        /// Gets or sets the chequeBSB.
        /// </summary>
        public string ChequeBSB { get; set; }

        /// <summary>
        /// Gets or sets the chequeAccount.
        /// </summary>
        public string ChequeAccount { get; set; }

        /// <summary>
        /// Gets or sets the chequeNumber.
        /// </summary>
        public string ChequeNumber { get; set; }

        /// <summary>
        /// Gets or sets the IntegratedEftposLookupID.
        /// </summary>
        public int IntegratedEftposLookupID { get; set; }

        /// <summary>
        /// Gets or sets the EFTPOSCardPrefix.
        /// </summary>
        public string EFTPOSCardPrefix { get; set; }

        /// <summary>
        /// Gets or sets the TenderApprovalReceiptCount.
        /// </summary>
        public int TenderApprovalReceiptCount { get; set; }

        /// <summary>
        /// Gets or sets the TenderApprovalReceiptlines.
        /// </summary>
        public string[] TenderApprovalReceiptlines { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="RecordPayment"/> class.
        /// </summary>
        public RecordPayment()
        {
            // The auto-property initializer has not run with any other value here, so
            // TenderApprovalReceiptCount is always 0 and this branch never allocates; the lines
            // array stays null until set by a caller or by the row constructor.
            if (this.TenderApprovalReceiptCount > 0)
            {
                this.TenderApprovalReceiptlines = new string[this.TenderApprovalReceiptCount];
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RecordPayment"/> class.
        /// </summary>
        /// <param name="row">The row.</param>
        public RecordPayment(DataRow row)
        {
            // Each call copies the column at the given position into the member of that name, so
            // the column order of the row is fixed by these indexes; inserting a column shifts
            // every later field.
            this.WriteValue(row, 0, "RecordTypeID");
            this.WriteValue(row, 1, "EjDetailID");
            this.WriteValue(row, 2, "EJTenderObjectID");
            this.WriteValue(row, 3, "isErrorCorrected");
            this.WriteValue(row, 4, "TenderNumber");
            this.WriteValue(row, 5, "Description");
            this.WriteValue(row, 6, "CompulsoryTenderAmount");
            this.WriteValue(row, 7, "SalesAmount");
            this.WriteValue(row, 8, "RoundingApplies");
            this.WriteValue(row, 9, "ChangePONumber");
            this.WriteValue(row, 10, "OpenCashDrawer");
            this.WriteValue(row, 11, "TenderApprovalLookupID");
            this.WriteValue(row, 12, "IsApproved");
            this.WriteValue(row, 13, "TotalAmount");
            this.WriteValue(row, 14, "DrawerLimit");
            this.WriteValue(row, 15, "SecurityLevel");
            this.WriteValue(row, 16, "RoundingAmount");
            this.WriteValue(row, 17, "IsAccountCharge");
            this.WriteValue(row, 18, "AccountNumber");
            this.WriteValue(row, 19, "UseReference");
            this.WriteValue(row, 20, "Reference");
            this.WriteValue(row, 21, "ApplyLoyalty");
            this.WriteValue(row, 22, "IsDeclarable");
            this.WriteValue(row, 23, "CurrencyRate");
            this.WriteValue(row, 24, "CurrencyCode");
            this.WriteValue(row, 25, "CurrencySalesAmount");
            this.WriteValue(row, 26, "TenderTypeLookupID");
            this.WriteValue(row, 27, "EftposCardCode");
            this.WriteValue(row, 28, "EftposCardNumber");
            this.WriteValue(row, 29, "EftposAccountTypeLookupID");
            this.WriteValue(row, 30, "LoyaltyCardNumber");
            this.WriteValue(row, 31, "IsMOTO");
            this.WriteValue(row, 32, "IsOpenDebtor");
            this.WriteValue(row, 33, "ChequeBSB");
            this.WriteValue(row, 34, "ChequeAccount");
            this.WriteValue(row, 35, "ChequeNumber");
            this.WriteValue(row, 36, "IntegratedEftposLookupID");
            this.WriteValue(row, 37, "EFTPOSCardPrefix");
            // TenderApprovalReceiptCount must be read before WriteApprovalLines, because that
            // count decides how many trailing columns are taken as receipt lines.
            this.WriteValue(row, 38, "TenderApprovalReceiptCount");
            // Approval lines occupy columns 39 onward, one per line, so a row with count N must
            // hold at least 40 + N - 1 columns; for example a count of 3 reads columns 39, 40 and
            // 41.
            this.WriteApprovalLines(row, 39);
            // The checksum is set last, after every field has been written from the row.
            this.SetChecksum(row);
        }
        
        /// <summary>
        /// Reads TenderApprovalReceiptCount consecutive columns starting at position into a fresh
        /// array; with a count of zero or less the array is left as it was.
        /// </summary>
        private void WriteApprovalLines(DataRow row, int position)
        {
            if (this.TenderApprovalReceiptCount > 0)
            {
                // A new array is allocated on every call, so earlier lines are replaced rather
                // than appended to.
                this.TenderApprovalReceiptlines = new string[this.TenderApprovalReceiptCount];

                // Add the lines to the array.
                for (int i = 0, n = position; i < this.TenderApprovalReceiptCount; i++, n++)
                {
                    // ToString turns a DBNull column into an empty string, so a missing line is
                    // stored as empty text rather than null.
                    this.TenderApprovalReceiptlines[i] = row[n].ToString();
                }
            }
        }
    }
}
