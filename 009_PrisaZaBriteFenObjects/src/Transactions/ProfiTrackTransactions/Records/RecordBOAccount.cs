/*
 * Account record built from a 28-column row. Each position is mapped to a property through
 * Record.WriteValue, which parses by property type, and Checksum is computed over the whole row.
 * The parameterless constructor leaves every value at its default.
 */
using System.Data;

namespace PrisaZa.BriteFen.Objects.Transactions.ProfiTrackTransactions.Records
{
    public class RecordBOAccount : Record
    {
        public int AccDebtorsID { get; set; }
        public int AccountNumber { get; set; }
        public string AccountName { get; set; }
        public string AccCustomerTypeDescription { get; set; }
        public string AccGroupDescription { get; set; }
        public bool AllowSpecialPrices { get; set; }
        public int PriceLevel { get; set; }
        public double CreditLimit { get; set; }
        public bool StopCredit { get; set; }
        public bool IsDiscountable { get; set; }
        public double VoucherTriggerPoint { get; set; }
        public double VoucherValue { get; set; }
        public double VoucherRatio { get; set; }
        public bool AllowBonusPoint { get; set; }
        public bool IsShareHolder { get; set; }
        public string AccDebtorTradingTerm { get; set; }
        public string AccRebateGroup { get; set; }
        public int SlitAccountNumber { get; set; }
        public string SplitAccountName { get; set; }
        public int SplitPercent { get; set; }
        public bool RequireReferenceOnCharge { get; set; }
        public bool SplitBonus { get; set; }
        public bool IsSplitRecipient { get; set; }
        public bool AllowHigherPricing { get; set; }
        public string AccountContact { get; set; }
        public string PaymentMethod { get; set; }
        public bool IsActive { get; set; }

        public RecordBOAccount()
        {
        }

        /// <summary>
        /// Positions 0 to 27 must follow the incoming row's column order; a shorter row makes the
        /// DataRow indexer throw.
        /// </summary>
        public RecordBOAccount(DataRow row)
        {
            // Column 0 fills RecordTypeID, which the base class exposes as Type.
            WriteValue(row, 0, "RecordTypeID");
            WriteValue(row, 1, "AccDebtorsID");
            WriteValue(row, 2, "AccountNumber");
            WriteValue(row, 3, "AccountName");
            WriteValue(row, 4, "AccCustomerTypeDescription");
            WriteValue(row, 5, "AccGroupDescription");
            WriteValue(row, 6, "AllowSpecialPrices");
            WriteValue(row, 7, "PriceLevel");
            WriteValue(row, 8, "CreditLimit");
            WriteValue(row, 9, "StopCredit");
            WriteValue(row, 10, "IsDiscountable");
            WriteValue(row, 11, "VoucherTriggerPoint");
            WriteValue(row, 12, "VoucherValue");
            WriteValue(row, 13, "VoucherRatio");
            WriteValue(row, 14, "AllowBonusPoint");
            WriteValue(row, 15, "IsShareHolder");
            WriteValue(row, 16, "AccDebtorTradingTerm");
            WriteValue(row, 17, "AccRebateGroup");
            // The name is passed exactly as the property is declared, SlitAccountNumber, because
            // the reflection lookup needs an exact match.
            WriteValue(row, 18, "SlitAccountNumber");
            WriteValue(row, 19, "SplitAccountName");
            WriteValue(row, 20, "SplitPercent");
            WriteValue(row, 21, "RequireReferenceOnCharge");
            WriteValue(row, 22, "SplitBonus");
            WriteValue(row, 23, "IsSplitRecipient");
            WriteValue(row, 24, "AllowHigherPricing");
            WriteValue(row, 25, "AccountContact");
            WriteValue(row, 26, "PaymentMethod");
            // IsActive is true only when the column text is exactly "1".
            WriteValue(row, 27, "IsActive");
            // Hashes the raw text of every column of the row, including any beyond position 27.
            SetChecksum(row);
        }
    }
}
