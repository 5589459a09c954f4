/*
 * Holds a tank delivery's volume and its Inc and Ex amounts, filled from DataRow positions 0 to 6
 * in declaration order before SetChecksum is called on the row.
 */
using System.Data;

namespace PrisaZa.BriteFen.Objects.Transactions.ProfiTrackTransactions.Records
{
    public class RecordFuelDelivery : Record
    {
        public  int EjDetailID { get; set; }
        public  int EJFuelDeliveryObjectID { get; set; }
        public  int TankNumber { get; set; }
        /// <summary>
        /// DeliveryVolume is int, while DipVolume in RecordFuelDip is double, so a delivery volume
        /// cannot keep a fractional part.
        /// </summary>
        public  int DeliveryVolume { get; set; }
        public  double DeliveryAmountInc { get; set; }
        public  double DeliveryAmountEx { get; set; }
        
        public RecordFuelDelivery() : base()
        {
           
        }
        public RecordFuelDelivery(DataRow row) : base()
        {
            WriteValue(row, 0, "RecordTypeID");
            WriteValue(row, 1, "EjDetailID");
            WriteValue(row, 2, "EJFuelDeliveryObjectID");
            WriteValue(row, 3, "TankNumber");
            WriteValue(row, 4, "DeliveryVolume");
            WriteValue(row, 5, "DeliveryAmountInc");
            WriteValue(row, 6, "DeliveryAmountEx");
            SetChecksum(row);
        }
    }
}
