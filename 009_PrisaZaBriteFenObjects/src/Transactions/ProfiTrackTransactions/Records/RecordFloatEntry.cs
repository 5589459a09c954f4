/*
 * Holds an Amount for a TenderNumber under an EjDetailID, filled from DataRow positions 1 to 3
 * after RecordTypeID at 0, with SetChecksum run on the row last.
 */
using System.Data;

namespace PrisaZa.BriteFen.Objects.Transactions.ProfiTrackTransactions.Records
{
    public class RecordFloatEntry : Record
    {

        
        public  int EjDetailID { get; set; }
        public  int TenderNumber { get; set; }
        public  double Amount { get; set; }
        
        public RecordFloatEntry() : base()
        {
           
        }
        public RecordFloatEntry(DataRow row) : base()
        {
            WriteValue(row, 0, "RecordTypeID");
            WriteValue(row, 1, "EjDetailID");
            WriteValue(row, 2, "TenderNumber");
            WriteValue(row, 3, "Amount");
            SetChecksum(row);
        }
    }
}
