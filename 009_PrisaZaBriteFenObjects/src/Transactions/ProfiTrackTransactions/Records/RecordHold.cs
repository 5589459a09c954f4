/*
 * Holds a held-sale entry with its time, clerk number and name, register and transaction number,
 * filled from DataRow positions 0 to 7, then passed to SetChecksum.
 */
using System;
using System.Data;

namespace PrisaZa.BriteFen.Objects.Transactions.ProfiTrackTransactions.Records
{
    public class RecordHold : Record
    {
        
        public  int EjDetailID { get; set; }
        public  int EJHoldSaleObjectID { get; set; }
        /// <summary>
        /// As a DateTime, HoldDateTime is DateTime.MinValue in a record built with the
        /// parameterless constructor.
        /// </summary>
        public  DateTime HoldDateTime { get; set; }
        public  int ClerkNumber { get; set; }
        public  string ClerkName { get; set; }
        public  int RegisterNumber { get; set; }
        public  int TransactionNumber { get; set; }


        public RecordHold() : base()
        {
            
        }

        public RecordHold(DataRow row) : base()
        {
            WriteValue(row, 0, "RecordTypeID");
            WriteValue(row, 1, "EjDetailID");
            WriteValue(row, 2, "EJHoldSaleObjectID");
            WriteValue(row, 3, "HoldDateTime");
            WriteValue(row, 4, "ClerkNumber");
            WriteValue(row, 5, "ClerkName");
            WriteValue(row, 6, "RegisterNumber");
            WriteValue(row, 7, "TransactionNumber");
            SetChecksum(row);
        }
    }
}
