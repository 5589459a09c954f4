/*
 * Holds two version numbers, two DateTime values and SalesHeaderID, read from DataRow positions 1
 * to 5 after RecordTypeID at 0, before SetChecksum is given the row.
 */
using System;
using System.Data;
using Newtonsoft.Json;

// ReSharper disable InconsistentNaming

namespace PrisaZa.BriteFen.Objects.Transactions.ProfiTrackTransactions.Records
{
    public class RecordExportStart : Record
    {
        
        public int FileVersion { get; set; }
        public DateTime CreationDate { get; set; }
        public int SalesHeaderID { get; set; }
        public DateTime UploadDate { get; set; }
        /// <summary>
        /// EJExportVersion is a double while FileVersion is an int, so only the export version can
        /// hold a fractional value such as 2.5.
        /// </summary>
        public double EJExportVersion { get; set; }


        public RecordExportStart() : base()
        {
           
        }
        public RecordExportStart(DataRow row) : base()
        {
            WriteValue(row, 0, "RecordTypeID");
            WriteValue(row, 1, "FileVersion");
            WriteValue(row, 2, "CreationDate");
            WriteValue(row, 3, "SalesHeaderID");
            WriteValue(row, 4, "UploadDate");
            WriteValue(row, 5, "EJExportVersion");
            SetChecksum(row);
        }
    }
}
