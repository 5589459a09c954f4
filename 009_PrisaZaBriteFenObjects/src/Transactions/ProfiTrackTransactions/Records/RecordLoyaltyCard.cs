/*
 * Holds one loyalty card's number, its points balance, earned and used, and its purchased,
 * returned and redeemed amounts. These are filled from DataRow positions 1 to 10 in declaration
 * order, then the row is passed to SetChecksum.
 */
using Newtonsoft.Json;
using System.Data;

// ReSharper disable InconsistentNaming

namespace PrisaZa.BriteFen.Objects.Transactions.ProfiTrackTransactions.Records
{
    public class RecordLoyaltyCard : Record
    {
        
        public  int EjDetailID { get; set; }
        public  int EJLoyaltyCardObjectID { get; set; }
        public  string CardNumber { get; set; }
        /// <summary>
        /// The points fields are double, so fractional points are kept.
        /// </summary>
        public  double PointsBalance { get; set; }
        
        public  double PointsEarned { get; set; }
        public  double PointsUsed { get; set; }
        public  double AmountPurchased { get; set; }
        public  double AmountReturned { get; set; }
        public  double AmountRedeemed { get; set; }
        /// <summary>
        /// isErrorCorrected comes last here, at position 10, while the item records place it at 3,
        /// directly after their object ID.
        /// </summary>
        public  bool isErrorCorrected { get; set; }


        public RecordLoyaltyCard() : base()
        {
           
        }

        public RecordLoyaltyCard(DataRow row) : base()
        {
            
            WriteValue(row, 1, "EjDetailID");
            WriteValue(row, 2, "EJLoyaltyCardObjectID");
            WriteValue(row, 3, "CardNumber");
            WriteValue(row, 4, "PointsBalance");
            WriteValue(row, 5, "PointsEarned");
            WriteValue(row, 6, "PointsUsed");
            WriteValue(row, 7, "AmountPurchased");
            WriteValue(row, 8, "AmountReturned");
            WriteValue(row, 9, "AmountRedeemed");
            WriteValue(row, 10, "isErrorCorrected");
            SetChecksum(row);
        }
    }
}
