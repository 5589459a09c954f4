/*
 * Account record built from a 33-column row. The constructor maps each position to a property
 * through Record.WriteValue, so values are converted by property type: only "1" is true for
 * booleans, doubles use the invariant culture, and empty columns keep defaults. It then hashes the
 * whole row into Checksum. The parameterless constructor leaves every value at its default,
 * including a Checksum of 0.
 */
using System.Data;

namespace PrisaZa.BriteFen.Objects.Transactions.ProfiTrackTransactions.Records
{
    public class RecordAccount : Record
    {
        public int EjDetailID { get; set; }
        public int EJPluObjectID { get; set; }
        public bool isErrorCorrected { get; set; }
        public int AccountNumber { get; set; }
        public string AccountName { get; set; }
        public bool IsBalanceAvailable { get; set; }
        public bool IsDiscountable { get; set; }
        public string PriceLevelCode { get; set; }
        public double CreditLimit { get; set; }
        public bool StopCredit { get; set; }
        public double SalesAmount { get; set; }
        public double PaymentAmount { get; set; }
        public double LoyaltyPoints { get; set; }
        public bool IsApproved { get; set; }
        public bool AllowBonusPoints { get; set; }
        public bool AllowSpecialPrices { get; set; }
        public bool AccurePoints { get; set; }
        public int SplitAccountNumber { get; set; }
        public string SplitAccountName { get; set; }
        public int SplitPercent { get; set; }
        public double SplitLoyaltyPoints { get; set; }
        public bool RequiresReferenceOnChange { get; set; }
        public int SubAccountNumber { get; set; }
        public string SubAccountDescription { get; set; }
        public string SubAccountCardNumber { get; set; }
        public bool IsHeld { get; set; }
        public string RestrictionGroupCode { get; set; }
        public int RestrictionTypeLookupID { get; set; }
        public bool RequestPurchaseOrder { get; set; }
        public string PurchaseOrder { get; set; }
        public bool RequestOdometerReading { get; set; }
        public string OdometerReading { get; set; }

        public RecordAccount()
        {
        }

        /// <summary>
        /// Positions 0 to 32 must follow the column order of the incoming row. A row with fewer
        /// columns makes the DataRow indexer throw before the checksum is set, while extra columns
        /// are ignored for properties but still hashed.
        /// </summary>
        public RecordAccount(DataRow row)

        {
            // Column 0 fills RecordTypeID, from which Type is derived; a non-numeric value is
            // logged and leaves it 0.
            WriteValue(row, 0, "RecordTypeID");
            WriteValue(row, 1, "EjDetailID");
            WriteValue(row, 2, "EJPluObjectID");
            // Passed in lowercase to match the property name exactly, since the reflection lookup
            // is case sensitive.
            WriteValue(row, 3, "isErrorCorrected");
            WriteValue(row, 4, "AccountNumber");
            WriteValue(row, 5, "AccountName");
            WriteValue(row, 6, "IsBalanceAvailable");
            WriteValue(row, 7, "IsDiscountable");
            WriteValue(row, 8, "PriceLevelCode");
            WriteValue(row, 9, "CreditLimit");
            WriteValue(row, 10, "StopCredit");
            WriteValue(row, 11, "SalesAmount");
            WriteValue(row, 12, "PaymentAmount");
            WriteValue(row, 13, "LoyaltyPoints");
            WriteValue(row, 14, "IsApproved");
            WriteValue(row, 15, "AllowBonusPoints");
            WriteValue(row, 16, "AllowSpecialPrices");
            WriteValue(row, 17, "AccurePoints");
            WriteValue(row, 18, "SplitAccountNumber");
            WriteValue(row, 19, "SplitAccountName");
            WriteValue(row, 20, "SplitPercent");
            WriteValue(row, 21, "SplitLoyaltyPoints");
            WriteValue(row, 22, "RequiresReferenceOnChange");
            WriteValue(row, 23, "SubAccountNumber");
            WriteValue(row, 24, "SubAccountDescription");
            WriteValue(row, 25, "SubAccountCardNumber");
            WriteValue(row, 26, "IsHeld");
            WriteValue(row, 27, "RestrictionGroupCode");
            WriteValue(row, 28, "RestrictionTypeLookupID");
            WriteValue(row, 29, "RequestPurchaseOrder");
            WriteValue(row, 30, "PurchaseOrder");
            WriteValue(row, 31, "RequestOdometerReading");
            WriteValue(row, 32, "OdometerReading");
            // Runs after all the columns are read, so the checksum covers the raw row text and not
            // the parsed values.
            SetChecksum(row);
        }
    }
}
