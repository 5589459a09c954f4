/*
 * Reads a single int, RecordCount, from position 1 of a DataRow after RecordTypeID at 0, then
 * calls SetChecksum on the same row.
 */
using System.Data;
using Newtonsoft.Json;

namespace PrisaZa.BriteFen.Objects.Transactions.ProfiTrackTransactions.Records
{
    public class RecordExportEnd : Record
    {
        public int RecordCount { get; set; }


        public RecordExportEnd() : base()
        {
           
        }

        public RecordExportEnd(DataRow row) : base()
        {
            WriteValue(row, 0, "RecordTypeID");
            WriteValue(row, 1, "RecordCount");
            SetChecksum(row);
        }
    }
}
