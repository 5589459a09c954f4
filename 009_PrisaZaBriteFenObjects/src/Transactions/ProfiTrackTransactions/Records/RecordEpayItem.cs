/*
 * Holds an item line that adds card and reply fields such as PAN, ResponseCode, TxnID and
 * TransactionRef to the shared item fields. The row constructor fills these from DataRow positions
 * 0 to 50 in declaration order, then hands the same row to SetChecksum.
 */
using System.Data;
using Newtonsoft.Json;

// ReSharper disable InconsistentNaming

namespace PrisaZa.BriteFen.Objects.Transactions.ProfiTrackTransactions.Records
{
    /// <summary>
    /// Unlike RecordDispensaryItem, RecordFuelItem and RecordItem, this class has no
    /// isErrorCorrected property. Every shared field after EJEPayPluObjectID therefore sits one
    /// position lower than in those classes.
    /// </summary>
    public class RecordEpayItem : Record
    {
        
        /// <summary>
        /// EjDetailID keeps position 1 and the object ID keeps position 2, as in the other item
        /// records; only the name of the ID differs.
        /// </summary>
        public int EjDetailID { get; set; }
        public  int EJEPayPluObjectID { get; set; }
        public  string PLU { get; set; }
        public  string ProductCode { get; set; }
        public  double GstRate { get; set; }
        public  int DeptNumber { get; set; }
        public  int GroupNumber { get; set; }
        public  string FamilyCode { get; set; }
        public  string Description { get; set; }
        public  string Caption { get; set; }
        public  bool IsOpen { get; set; }
        public  bool IsDiscountable { get; set; }
        public  bool IsWeighted { get; set; }
        public  bool IsPrepackWeighted { get; set; }
        public  bool IsFuel { get; set; }
        public  bool IsDispensary { get; set; }
        public  bool IsXPos { get; set; }
        public  int KitchenOposPrinter { get; set; }
        /// <summary>
        /// Spelled PriceLevelCode, as in RecordItem and RecordFuelItem, not PriceLevel as in
        /// RecordDispensaryItem.
        /// </summary>
        public  string PriceLevelCode { get; set; }
        public  double SellPrice1 { get; set; }
        public  double SellPrice2 { get; set; }
        public  double SpecialPrice1 { get; set; }
        public  double SpecialPrice2 { get; set; }
        public  bool IsSell1Promotion { get; set; }
        public  bool IsSell2Promotion { get; set; }
        public  double LoyaltyPoints1 { get; set; }
        public  double LoyaltyPoints2 { get; set; }
        public  double SpecialLoyaltyPoints1 { get; set; }
        public  double SpecialLoyaltyPoints2 { get; set; }
        public  double Qty { get; set; }
        public  double UnitPrice { get; set; }
        public  double GrossAmountInc { get; set; }
        public  double NettAmountInc { get; set; }
        public  double GstAmount { get; set; }
        public  double LoyaltyPoints { get; set; }
        public  bool IsSpecial { get; set; }
        public  bool IsSecondPriceSale { get; set; }
        public  bool IsCustomPriceSale { get; set; }
        public  bool IsReturned { get; set; }
        public  bool IsVoided { get; set; }
        /// <summary>
        /// PAN, ExpiryDate, ErrorText, ResponseText, TxnID, OriginalTxnID and TransactionRef are
        /// strings. ResponseCode and TxnType are int, so leading zeros in a value for those two
        /// cannot be kept. ExpiryDate gets no date handling from its property.
        /// </summary>
        public  string PAN { get; set; }
        public  int ResponseCode { get; set; }
        public  string ExpiryDate { get; set; }
        public  int TxnType { get; set; }
        public  string ErrorText { get; set; }
        public  string ResponseText { get; set; }
        public  string TxnID { get; set; }
        public  string OriginalTxnID { get; set; }
        public  string TransactionRef { get; set; }
        public  int CondimentListCount { get; set; }


        /// <summary>
        /// Sets nothing, so every property keeps its default until assigned.
        /// </summary>
        public RecordEpayItem() : base()
        {
            
        }
        /// <summary>
        /// Addresses fifty-one positions, 0 through 50. A property added at the end would need
        /// position 51.
        /// </summary>
        public RecordEpayItem(DataRow row) : base()
        {
            // Position 0 carries RecordTypeID, ahead of this class's own properties.
            WriteValue(row, 0, "RecordTypeID");
            WriteValue(row, 1, "EjDetailID");
            WriteValue(row, 2, "EJEPayPluObjectID");
            // Worked shift: PLU is at 3 here against 4 in RecordItem, and SellPrice1 lands at 20
            // here against 21 there.
            WriteValue(row, 3, "PLU");
            WriteValue(row, 4, "ProductCode");
            WriteValue(row, 5, "GstRate");
            WriteValue(row, 6, "DeptNumber");
            WriteValue(row, 7, "GroupNumber");
            WriteValue(row, 8, "FamilyCode");
            WriteValue(row, 9, "Description");
            WriteValue(row, 10, "Caption");
            WriteValue(row, 11, "IsOpen");
            WriteValue(row, 12, "IsDiscountable");
            WriteValue(row, 13, "IsWeighted");
            WriteValue(row, 14, "IsPrepackWeighted");
            WriteValue(row, 15, "IsFuel");
            WriteValue(row, 16, "IsDispensary");
            WriteValue(row, 17, "IsXPos");
            WriteValue(row, 18, "KitchenOposPrinter");
            WriteValue(row, 19, "PriceLevelCode");
            WriteValue(row, 20, "SellPrice1");
            WriteValue(row, 21, "SellPrice2");
            WriteValue(row, 22, "SpecialPrice1");
            WriteValue(row, 23, "SpecialPrice2");
            WriteValue(row, 24, "IsSell1Promotion");
            WriteValue(row, 25, "IsSell2Promotion");
            WriteValue(row, 26, "LoyaltyPoints1");
            WriteValue(row, 27, "LoyaltyPoints2");
            WriteValue(row, 28, "SpecialLoyaltyPoints1");
            WriteValue(row, 29, "SpecialLoyaltyPoints2");
            WriteValue(row, 30, "Qty");
            WriteValue(row, 31, "UnitPrice");
            WriteValue(row, 32, "GrossAmountInc");
            WriteValue(row, 33, "NettAmountInc");
            WriteValue(row, 34, "GstAmount");
            WriteValue(row, 35, "LoyaltyPoints");
            WriteValue(row, 36, "IsSpecial");
            WriteValue(row, 37, "IsSecondPriceSale");
            WriteValue(row, 38, "IsCustomPriceSale");
            WriteValue(row, 39, "IsReturned");
            WriteValue(row, 40, "IsVoided");
            // The payment fields take 41 to 49, straight after IsVoided at 40, and
            // CondimentListCount closes the row at 50.
            WriteValue(row, 41, "PAN");
            WriteValue(row, 42, "ResponseCode");
            WriteValue(row, 43, "ExpiryDate");
            WriteValue(row, 44, "TxnType");
            WriteValue(row, 45, "ErrorText");
            WriteValue(row, 46, "ResponseText");
            WriteValue(row, 47, "TxnID");
            WriteValue(row, 48, "OriginalTxnID");
            WriteValue(row, 49, "TransactionRef");
            WriteValue(row, 50, "CondimentListCount");
            // Called only after every WriteValue call above has run.
            SetChecksum(row);
        }
    }
}
