/*
 * Holds a paid-out entry with its amount, in and out tender numbers, drawer and rounding flags,
 * and an in-currency amount, rate and code. These are filled from DataRow positions 0 to 18 in
 * declaration order, with SetChecksum called on the row last.
 */
using Newtonsoft.Json;
using System.ComponentModel;
using System.Data;

// ReSharper disable InconsistentNaming

namespace PrisaZa.BriteFen.Objects.Transactions.ProfiTrackTransactions.Records
{
    public class RecordPaidOut : Record
    {
        
        public  int EjDetailID { get; set; }
        public  int EJPOObjectID { get; set; }
        public  bool isErrorCorrected { get; set; }
        public  int PONumber { get; set; }
        public  string Description { get; set; }
        public  double Amount { get; set; }
        public  bool IsCashout { get; set; }
        public  bool PrintStubReceipt { get; set; }
        /// <summary>
        /// The entry names both tenders through two separate int properties, at positions 9 and 10.
        /// </summary>
        public  int InTenderNumber { get; set; }
        public  int OutTenderNumber { get; set; }
        public  bool OpenCashDrawer { get; set; }
        public  bool RoundingApplies { get; set; }
        public  int SecurityLevel { get; set; }
        /// <summary>
        /// InCurrencyRate, InAmount and InCurrencyCode sit together at 14 to 16. Nothing in this
        /// class computes InAmount from Amount and the rate; each is its own column.
        /// </summary>
        public  double InCurrencyRate { get; set; }
        public  double InAmount { get; set; }
        public  string InCurrencyCode { get; set; }
        public  string EftposCardCode { get; set; }
        public  bool IsFloatModifier { get; set; }
        


        public RecordPaidOut() : base()
        {
          
        }

        /// <summary>
        /// Addresses nineteen positions, 0 to 18. SecurityLevel at 13 is an int, and
        /// IsFloatModifier at 18 closes the row.
        /// </summary>
        public RecordPaidOut(DataRow row) : base()
        {
            WriteValue(row, 0, "RecordTypeID");
            WriteValue(row, 1, "EjDetailID");
            WriteValue(row, 2, "EJPOObjectID");
            WriteValue(row, 3, "isErrorCorrected");
            WriteValue(row, 4, "PONumber");
            WriteValue(row, 5, "Description");
            WriteValue(row, 6, "Amount");
            WriteValue(row, 7, "IsCashout");
            WriteValue(row, 8, "PrintStubReceipt");
            WriteValue(row, 9, "InTenderNumber");
            WriteValue(row, 10, "OutTenderNumber");
            WriteValue(row, 11, "OpenCashDrawer");
            WriteValue(row, 12, "RoundingApplies");
            WriteValue(row, 13, "SecurityLevel");
            WriteValue(row, 14, "InCurrencyRate");
            WriteValue(row, 15, "InAmount");
            WriteValue(row, 16, "InCurrencyCode");
            WriteValue(row, 17, "EftposCardCode");
            WriteValue(row, 18, "IsFloatModifier");
            SetChecksum(row);
        }
    }
}
