/*
 * Holds a tank dip volume with grade and tank descriptions and two lookup IDs, filled from DataRow
 * positions 0 to 8, then passed to SetChecksum.
 */
using System.Data;

namespace PrisaZa.BriteFen.Objects.Transactions.ProfiTrackTransactions.Records
{
    public class RecordFuelDip : Record
    {

        public  int EjDetailID { get; set; }
        public  int EJFuelDipObjectID { get; set; }
        public  int TankNumber { get; set; }
        public  double DipVolume { get; set; }
        /// <summary>
        /// Lookup IDs and descriptions alternate in the row: FuelReadingLookupID at 5,
        /// GradeDescription at 6, FuelGradeLookupID at 7 and TankDescription at 8. Swapping two
        /// calls would pair an int property with a text column.
        /// </summary>
        public  int FuelReadingLookupID { get; set; }
        public  string GradeDescription { get; set; }
        public  int FuelGradeLookupID { get; set; }
        public  string TankDescription { get; set; }


        public RecordFuelDip() : base()
        {
           
        }

        public RecordFuelDip(DataRow row) : base()
        {
            WriteValue(row, 0, "RecordTypeID");
            WriteValue(row, 1, "EjDetailID");
            WriteValue(row, 2, "EJFuelDipObjectID");
            WriteValue(row, 3, "TankNumber");
            WriteValue(row, 4, "DipVolume");
            WriteValue(row, 5, "FuelReadingLookupID");
            WriteValue(row, 6, "GradeDescription");
            WriteValue(row, 7, "FuelGradeLookupID");
            WriteValue(row, 8, "TankDescription");
            SetChecksum(row);
        }
    }
}
