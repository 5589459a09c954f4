/*
 * Discount record built from a 16-column row. Each position is mapped to a property by
 * Record.WriteValue, which parses by property type. The whole row is then hashed into Checksum.
 */
using System.Data;

namespace PrisaZa.BriteFen.Objects.Transactions.ProfiTrackTransactions.Records
{
    public class RecordDiscount : Record
    {
        public int EjDetailID { get; set; }
        public int EJDiscountObjectID { get; set; }
        public bool isErrorCorrected { get; set; }
        public int DiscountNumber { get; set; }
        public string Description { get; set; }
        public double DiscountRate { get; set; }
        public int DiscountType { get; set; }
        public int DiscountScope { get; set; }
        public double Amount { get; set; }
        public bool IsOpen { get; set; }
        public double MaxAmount { get; set; }
        public int DiscountGroup { get; set; }
        public int ApplyCountLimit { get; set; }
        public bool ApplyToSpecials { get; set; }
        public int DiscountPluObjectListCount { get; set; }

        public RecordDiscount()
        {
        }

        /// <summary>
        /// Positions 0 to 15 must follow the incoming row's column order; a shorter row makes the
        /// DataRow indexer throw.
        /// </summary>
        public RecordDiscount(DataRow row)
        {
            WriteValue(row, 0, "RecordTypeID");
            WriteValue(row, 1, "EjDetailID");
            WriteValue(row, 2, "EJDiscountObjectID");
            // The lowercase name must match the property exactly for the reflection lookup to find
            // it.
            WriteValue(row, 3, "isErrorCorrected");
            WriteValue(row, 4, "DiscountNumber");
            WriteValue(row, 5, "Description");
            WriteValue(row, 6, "DiscountRate");
            WriteValue(row, 7, "DiscountType");
            WriteValue(row, 8, "DiscountScope");
            WriteValue(row, 9, "Amount");
            WriteValue(row, 10, "IsOpen");
            WriteValue(row, 11, "MaxAmount");
            WriteValue(row, 12, "DiscountGroup");
            WriteValue(row, 13, "ApplyCountLimit");
            WriteValue(row, 14, "ApplyToSpecials");
            WriteValue(row, 15, "DiscountPluObjectListCount");
            SetChecksum(row);
        }
    }
}
