/*
 * Holds a fuel sale line made of the shared item fields plus transaction, dispenser, hose, grade,
 * meter and tank values. The row constructor fills all of them from DataRow positions 0 to 55 in
 * declaration order. After the last WriteValue call, the row goes to SetChecksum. The
 * parameterless constructor assigns nothing.
 */
using Newtonsoft.Json;
using System.ComponentModel;
using System.Data;

// ReSharper disable InconsistentNaming

namespace PrisaZa.BriteFen.Objects.Transactions.ProfiTrackTransactions.Records
{
    /// <summary>
    /// Positions 0 to 41 line up with RecordDispensaryItem and RecordItem. The differences are the
    /// object ID name at 2 and, against RecordDispensaryItem, PriceLevelCode at 20.
    /// </summary>
    public class RecordFuelItem : Record
    {
        
          public  int EjDetailID { get; set; }
          public  int EJFuelPluObjectID { get; set; }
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
          /// <summary>
          /// Quantities and amounts are double, so they carry binary floating-point rounding rather
          /// than exact cents.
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
          /// TransactionDate and TransactionTime are int, not DateTime like DispenseDate or
          /// HoldDateTime elsewhere, so readers get plain numbers and any date conversion happens
          /// outside these properties.
          /// </summary>
          public  int TransactionHandle { get; set; }
          public  int TransactionDate { get; set; }
          public  int TransactionTime { get; set; }
          public  int TransactionNumber { get; set; }
          public  int TransactionType { get; set; }
          /// <summary>
          /// DispenserNumber and HoseNumber, at 47 and 48, are separate properties from
          /// MeterDispenserNumber and MeterHoseNumber, at 52 and 53. Nothing in this class ties the
          /// two pairs together.
          /// </summary>
          public  int DispenserNumber { get; set; }
          public  int HoseNumber { get; set; }
          public  int GradeNumber { get; set; }
          public  bool IsManualSale { get; set; }
          public  int FuelSaleOrigin { get; set; }
          public  int MeterDispenserNumber { get; set; }
          public  int MeterHoseNumber { get; set; }
          public  int CondimentListCount { get; set; }
          public  int TankNumber { get; set; }


        /// <summary>
        /// Leaves every property at its default: 0, false or null.
        /// </summary>
        public RecordFuelItem() : base()
        {
           
        }
        /// <summary>
        /// Addresses fifty-six positions, 0 through 55, in the order the properties are declared. A
        /// property added at the end would take position 56, and an insertion in the middle shifts
        /// every later number.
        /// </summary>
        public RecordFuelItem(DataRow row) : base()
        {
            // Position 0 carries RecordTypeID, ahead of the class's own fields.
            WriteValue(row, 0, "RecordTypeID");
            WriteValue(row, 1, "EjDetailID");
            WriteValue(row, 2, "EJFuelPluObjectID");
            // The string keeps the lowercase spelling of the isErrorCorrected property, so the two
            // must change together.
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
            WriteValue(row, 20, "PriceLevelCode");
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
            // The fuel-only block starts here at 42, directly after IsVoided at 41, and runs to
            // TankNumber at 55.
            WriteValue(row, 42, "TransactionHandle");
            WriteValue(row, 43, "TransactionDate");
            WriteValue(row, 44, "TransactionTime");
            WriteValue(row, 45, "TransactionNumber");
            WriteValue(row, 46, "TransactionType");
            WriteValue(row, 47, "DispenserNumber");
            WriteValue(row, 48, "HoseNumber");
            WriteValue(row, 49, "GradeNumber");
            WriteValue(row, 50, "IsManualSale");
            WriteValue(row, 51, "FuelSaleOrigin");
            WriteValue(row, 52, "MeterDispenserNumber");
            WriteValue(row, 53, "MeterHoseNumber");
            WriteValue(row, 54, "CondimentListCount");
            WriteValue(row, 55, "TankNumber");
            // Called once every position from 0 to 55 has been passed to WriteValue.
            SetChecksum(row);
        }
    }
}
