/*
 * Line-item record built from a 34-column row. Each column position is mapped to a property by
 * Record.WriteValue, which converts by property type: integers, invariant-culture doubles,
 * "1"-only booleans, and text as it is. Empty columns keep their defaults, and a value that fails
 * to parse is logged and skipped, so construction goes on. Checksum is then taken over the raw
 * row.
 */
using System.Data;

namespace PrisaZa.BriteFen.Objects.Transactions.ProfiTrackTransactions.Records
{
    public class RecordBOItem : Record
    {
        public int AccSalesDetailID { get; set; }
        public string PLU { get; set; }
        public string ProductCode { get; set; }
        public double GstCostRate { get; set; }
        public double GstSellRate { get; set; }
        public int DeptNumber { get; set; }
        public string DeptName { get; set; }
        public int SectionNumber { get; set; }
        public string SectionName { get; set; }
        public bool IsPrepackWeighed { get; set; }
        public bool AllowLoyaltyPoints { get; set; }
        public string FamilyCode { get; set; }
        public string Description { get; set; }
        public string Caption { get; set; }
        public double SellPrice1 { get; set; }
        public double SellPrice2 { get; set; }
        public double LoyaltyPoints { get; set; }
        public double Qty { get; set; }
        public double UnitPriceInc { get; set; }
        public double GrossAmountInc { get; set; }
        public double GrossAmountEx { get; set; }
        public double GrossGstAmount { get; set; }
        public double NettAmountInc { get; set; }
        public double NettAmountEx { get; set; }
        public double NettGstAmount { get; set; }
        public string TaxCode { get; set; }
        public bool IsCustomerPrice { get; set; }
        public double UnitsPerCarton { get; set; }
        public double UnitsPerPlu { get; set; }
        public double OriginalUnitPrice { get; set; }
        public bool UseCustomerUnitPrice { get; set; }
        public double CustomerUnitPrice { get; set; }
        public int FuelGradeNumber { get; set; }
        public RecordBOItem()
        {
        }

        /// <summary>
        /// Positions 0 to 33 must follow the incoming row's column order; a row with fewer columns
        /// makes the DataRow indexer throw before SetChecksum runs.
        /// </summary>
        public RecordBOItem(DataRow row)
        {
            // Column 0 fills RecordTypeID, which Record.Type exposes as the enum.
            WriteValue(row, 0, "RecordTypeID");
            WriteValue(row, 1, "AccSalesDetailID");
            // PLU is a string property, so the column text is stored unchanged, leading zeros
            // included.
            WriteValue(row, 2, "PLU");
            WriteValue(row, 3, "ProductCode");
            // Doubles are parsed with the invariant culture, so the column must use a dot as the
            // decimal separator.
            WriteValue(row, 4, "GstCostRate");
            WriteValue(row, 5, "GstSellRate");
            WriteValue(row, 6, "DeptNumber");
            WriteValue(row, 7, "DeptName");
            WriteValue(row, 8, "SectionNumber");
            WriteValue(row, 9, "SectionName");
            WriteValue(row, 10, "IsPrepackWeighed");
            WriteValue(row, 11, "AllowLoyaltyPoints");
            WriteValue(row, 12, "FamilyCode");
            WriteValue(row, 13, "Description");
            WriteValue(row, 14, "Caption");
            WriteValue(row, 15, "SellPrice1");
            WriteValue(row, 16, "SellPrice2");
            WriteValue(row, 17, "LoyaltyPoints");
            WriteValue(row, 18, "Qty");
            WriteValue(row, 19, "UnitPriceInc");
            WriteValue(row, 20, "GrossAmountInc");
            WriteValue(row, 21, "GrossAmountEx");
            WriteValue(row, 22, "GrossGstAmount");
            WriteValue(row, 23, "NettAmountInc");
            WriteValue(row, 24, "NettAmountEx");
            WriteValue(row, 25, "NettGstAmount");
            WriteValue(row, 26, "TaxCode");
            WriteValue(row, 27, "IsCustomerPrice");
            WriteValue(row, 28, "UnitsPerCarton");
            WriteValue(row, 29, "UnitsPerPlu");
            WriteValue(row, 30, "OriginalUnitPrice");
            WriteValue(row, 31, "UseCustomerUnitPrice");
            WriteValue(row, 32, "CustomerUnitPrice");
            WriteValue(row, 33, "FuelGradeNumber");
            // Runs last and hashes every column's text, so the checksum does not depend on whether
            // any value parsed.
            SetChecksum(row);
        }
    }
}
