/*
 * Record that closes a transaction, read from a two-column row (record type and header id) and
 * hashed into Checksum.
 */
using System.Data;

namespace PrisaZa.BriteFen.Objects.Transactions.ProfiTrackTransactions.Records
{
    public class RecordBOTransactionEnd : Record
    {
        public int AccTransactionHeaderId { get; set; }

        public RecordBOTransactionEnd()
        {
        }

        public RecordBOTransactionEnd(DataRow row)
        {
            WriteValue(row, 0, "RecordTypeID");
            WriteValue(row, 1, "AccTransactionHeaderId");
            SetChecksum(row);
        }
    }
}
