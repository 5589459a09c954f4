/*
 * Transaction-header record built from a 19-column row. Record.WriteValue maps the positions to
 * properties, parsing dates with the base class's fixed formats and booleans as "1" only. The
 * whole row is then hashed into Checksum.
 */
using System;
using System.Data;

namespace PrisaZa.BriteFen.Objects.Transactions.ProfiTrackTransactions.Records
{

    public class RecordBOTransactionStart : Record
    {
        public int AccTransactionHeaderId { get; set; }
        public DateTime PeriodStartDate { get; set; }
        public DateTime PeriodEndDate { get; set; }
        public DateTime TransactionDate { get; set; }
        public int InvoiceNumber { get; set; }
        public int ClerkNumber { get; set; }
        public string ClerkName { get; set; }
        public double IncGSTAmount { get; set; }
        public double ExGSTAmount { get; set; }
        public double GstAmount { get; set; }
        public double Rounding { get; set; }
        public double PointsEarned { get; set; }
        public bool Finalised { get; set; }
        public double PaidAmount { get; set; }
        public string PurchaseOrder { get; set; }
        public double DeliveryFees { get; set; }
        public double DeliveryFeesGST { get; set; }
        public int AccTransactionType { get; set; }
        public RecordBOTransactionStart()
        {
        }

        /// <summary>
        /// Positions 0 to 18 must follow the incoming row's column order; a shorter row makes the
        /// DataRow indexer throw.
        /// </summary>
        public RecordBOTransactionStart(DataRow row)
        {
            WriteValue(row, 0, "RecordTypeID");
            WriteValue(row, 1, "AccTransactionHeaderId");
            // The three DateTime columns stay at DateTime.MinValue if they are empty or match none
            // of the accepted formats.
            WriteValue(row, 2, "PeriodStartDate");
            WriteValue(row, 3, "PeriodEndDate");
            WriteValue(row, 4, "TransactionDate");
            WriteValue(row, 5, "InvoiceNumber");
            WriteValue(row, 6, "ClerkNumber");
            WriteValue(row, 7, "ClerkName");
            WriteValue(row, 8, "IncGSTAmount");
            WriteValue(row, 9, "ExGSTAmount");
            WriteValue(row, 10, "GstAmount");
            WriteValue(row, 11, "Rounding");
            WriteValue(row, 12, "PointsEarned");
            // Finalised is true only when the column text is exactly "1".
            WriteValue(row, 13, "Finalised");
            WriteValue(row, 14, "PaidAmount");
            WriteValue(row, 15, "PurchaseOrder");
            WriteValue(row, 16, "DeliveryFees");
            WriteValue(row, 17, "DeliveryFeesGST");
            WriteValue(row, 18, "AccTransactionType");
            // Hashes the raw text of the whole row after all properties are read.
            SetChecksum(row);
        }
    }
}
