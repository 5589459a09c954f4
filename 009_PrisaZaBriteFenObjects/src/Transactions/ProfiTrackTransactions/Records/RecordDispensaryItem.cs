/*
 * Holds one dispensary sale line as typed properties and fills them from a DataRow by fixed column
 * position. The row constructor goes through positions 0 to 49 in declaration order. It passes
 * each position and a property name to WriteValue, then passes the same row to SetChecksum. The
 * parameterless constructor does none of this.
 */
using System;
using System.Data;
using Newtonsoft.Json;


namespace PrisaZa.BriteFen.Objects.Transactions.ProfiTrackTransactions.Records
{
    public class RecordDispensaryItem : Record
    {

       
        /// <summary>
        /// The properties declared here have no initializers, so each starts at its type default:
        /// 0, false, null or DateTime.MinValue.
        /// </summary>
        public  int EjDetailID { get; set; }
        public  int EJDispensaryPluObjectID { get; set; }
        public  bool isErrorCorrected { get; set; }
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
        /// This class names it PriceLevel, while RecordItem, RecordFuelItem and RecordEpayItem use
        /// PriceLevelCode, so a lookup by that name differs between them.
        /// </summary>
        public  string PriceLevel { get; set; }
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
        /// <summary>
        /// Qty, UnitPrice and the amount fields are double, so a value such as 0.1 is held as a
        /// binary approximation, and sums over many lines can drift by fractions of a cent.
        /// </summary>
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
        /// DispenseDate through IsGstInc appear only in this item record and take positions 42 to
        /// 48, after IsVoided at 41.
        /// </summary>
        public  DateTime DispenseDate { get; set; }
        public  int ScriptNumber { get; set; }
        public  string PatientName { get; set; }
        public  bool DeductStock { get; set; }
        public  bool DirectCharge { get; set; }
        public  double GovRecoverAmt { get; set; }
        public  bool IsGstInc { get; set; }
        public  int CondimentListCount { get; set; }

        /// <summary>
        /// A record made this way carries no row values until its properties are set one by one.
        /// </summary>
        public RecordDispensaryItem() : base()
        {
            
        }

        /// <summary>
        /// Positions are fixed numbers, so inserting a column in the middle of the row layout means
        /// renumbering every later call.
        /// </summary>
        public RecordDispensaryItem(DataRow row) : base()
        {
            // Position 0 carries RecordTypeID, a name not declared among this class's properties,
            // ahead of the class's own fields.
            WriteValue(row, 0, "RecordTypeID");
            WriteValue(row, 1, "EjDetailID");
            WriteValue(row, 2, "EJDispensaryPluObjectID");
            // Each name string matches its property character for character, including the
            // lowercase isErrorCorrected, so renaming a property means changing its string too.
            WriteValue(row, 3, "isErrorCorrected");
            WriteValue(row, 4, "PLU");
            WriteValue(row, 5, "ProductCode");
            WriteValue(row, 6, "GstRate");
            WriteValue(row, 7, "DeptNumber");
            WriteValue(row, 8, "GroupNumber");
            WriteValue(row, 9, "FamilyCode");
            WriteValue(row, 10, "Description");
            WriteValue(row, 11, "Caption");
            WriteValue(row, 12, "IsOpen");
            WriteValue(row, 13, "IsDiscountable");
            WriteValue(row, 14, "IsWeighted");
            WriteValue(row, 15, "IsPrepackWeighted");
            WriteValue(row, 16, "IsFuel");
            WriteValue(row, 17, "IsDispensary");
            WriteValue(row, 18, "IsXPos");
            WriteValue(row, 19, "KitchenOposPrinter");
            WriteValue(row, 20, "PriceLevel");
            WriteValue(row, 21, "SellPrice1");
            WriteValue(row, 22, "SellPrice2");
            WriteValue(row, 23, "SpecialPrice1");
            WriteValue(row, 24, "SpecialPrice2");
            WriteValue(row, 25, "IsSell1Promotion");
            WriteValue(row, 26, "IsSell2Promotion");
            WriteValue(row, 27, "LoyaltyPoints1");
            WriteValue(row, 28, "LoyaltyPoints2");
            WriteValue(row, 29, "SpecialLoyaltyPoints1");
            WriteValue(row, 30, "SpecialLoyaltyPoints2");
            // Qty sits at 31 here, in RecordFuelItem and in RecordItem, but at 30 in
            // RecordEpayItem, which has no isErrorCorrected column.
            WriteValue(row, 31, "Qty");
            WriteValue(row, 32, "UnitPrice");
            WriteValue(row, 33, "GrossAmountInc");
            WriteValue(row, 34, "NettAmountInc");
            WriteValue(row, 35, "GstAmount");
            WriteValue(row, 36, "LoyaltyPoints");
            WriteValue(row, 37, "IsSpecial");
            WriteValue(row, 38, "IsSecondPriceSale");
            WriteValue(row, 39, "IsCustomPriceSale");
            WriteValue(row, 40, "IsReturned");
            WriteValue(row, 41, "IsVoided");
            WriteValue(row, 42, "DispenseDate");
            WriteValue(row, 43, "ScriptNumber");
            WriteValue(row, 44, "PatientName");
            WriteValue(row, 45, "DeductStock");
            WriteValue(row, 46, "DirectCharge");
            WriteValue(row, 47, "GovRecoverAmt");
            WriteValue(row, 48, "IsGstInc");
            WriteValue(row, 49, "CondimentListCount");
            // Runs after WriteValue has been called for all fifty positions, 0 through 49.
            SetChecksum(row);
        }
    }
}
