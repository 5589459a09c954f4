/*
 * Groups the ordered records of one register transaction and can reclassify the transaction as a
 * cash operation. The full constructor copies the identifiers, takes LocalTime from the start time
 * and derives UtcTime by shifting it by the message's UTC-to-local offset. Callers append records
 * with AddEntry. Afterwards, CheckIfCashOperation looks at the last record and the kinds of
 * records present, and may call SelectCashOperationType. That method can switch Type to
 * CASH_OPERATION and set RawTransactionType. Both checks read Actions, so every record must be
 * added before they run.
 */
using System.Collections.Generic;
using System;
using PrisaZa.BriteFen.Objects.Transactions.ProfiTrackTransactions.Records;
using PrisaZa.BriteFen.Objects.Messages;
using System.Linq;

namespace PrisaZa.BriteFen.Objects.Transactions.ProfiTrackTransactions
{
    public class RawTransaction
    {
        public MessageType Type { get; set; }
        public string RawTransactionType { get; set; }
        public int RegisterID { get; set; }
        public int EmployeeID { get; set; }
        public int TransactionID { get; set; }
        /// <summary>
        /// Get-only and created by both constructors, so it is never null; records keep the order
        /// in which AddEntry received them.
        /// </summary>
        public List<Record> Actions { get; }
        public long Utc { get; set; }
        public DateTime UtcTime { get; set; }
        public DateTime LocalTime { get; set; }
        private RecordExportStart recordExport;

        /// <summary>
        /// Leaves RawTransactionType null and the times at default; only the full constructor sets
        /// RawTransactionType to "UNDEFINED".
        /// </summary>
        public RawTransaction()

        {
            this.Actions = new List<Record>();
        }

        public RawTransaction(MessageType type, int registerID, int employeeID, int transactionID, DateTime startTime, RecordExportStart recordExport, Message message)
        {
            this.Type = type;
            this.RegisterID = registerID;
            this.EmployeeID = employeeID;
            this.TransactionID = transactionID;
            this.LocalTime = startTime;
            this.recordExport = recordExport;
            this.Actions = new List<Record>();
            this.Utc = message.Utc;
            RawTransactionType = "UNDEFINED";
            SetTimes(message);
        }

        public void AddEntry(Record record)
        {
            this.Actions.Add(record);
        }

        /// <summary>
        /// Applies the message's offset to this transaction's local time. For example, message
        /// UtcTime 10:00 and LocalTime 12:00 give diff -7,200,000 ms, so a LocalTime of 14:30
        /// becomes UtcTime 12:30. If AddMilliseconds lands outside the DateTime range and throws,
        /// the message's own UtcTime is used instead.
        /// </summary>
        private void SetTimes(Message message)
        {
            try
            {
                var diff = message.UtcTime.Subtract(message.LocalTime).TotalMilliseconds;
                UtcTime = LocalTime.AddMilliseconds(diff);
            }
            catch (Exception)
            {
                UtcTime = message.UtcTime;
            }
        }

        /// <summary>
        /// Uses the first record's checksum as the transaction's checksum, and returns 0 when there
        /// are no records.
        /// </summary>
        public ulong Checksum()
        {
            if (this.Actions.FirstOrDefault() != null) return this.Actions.FirstOrDefault().Checksum;
            return 0;
        }

        /// <summary>
        /// Needs at least one record, because reading Type from a null LastOrDefault result throws.
        /// Only a transaction whose last record ends it is checked. Any item record keeps it a
        /// sale, and a paid-out record takes precedence over an RA record.
        /// </summary>
        public void CheckIfCashOperation()
        {
            var recordType = Actions.LastOrDefault().Type;

            if (recordType == RecordType.TRANSACTION_END || recordType == RecordType.BO_TRANSACTION_END)
            {
                if (this.Actions.Any(x => x is RecordItem))
                {
                    return;
                }

                if (this.Actions.Any(x => x is RecordPaidOut))
                {
                    this.SelectCashOperationType(TransactionType.PAIDOUT);
                    return;
                }
                if (this.Actions.Any(x => x is RecordRA))
                {
                    this.SelectCashOperationType(TransactionType.CASHIN);
                    return;
                }
            }

        }

        /// <summary>
        /// Changes nothing if no transaction-start record is present. An RA record flagged as an
        /// account payment wins over the passed type and over the totals check.
        /// </summary>
        public void SelectCashOperationType(TransactionType type)
        {
            var st_record = this.Actions.Where(x => x is RecordTransactionStart).FirstOrDefault();

            if (st_record != null)
            {
                var st = (RecordTransactionStart)st_record;

                if (this.Actions.Where(x => x is RecordRA).Any(x => ((RecordRA)x).IsAccountPayment))
                {
                    this.Type = MessageType.CASH_OPERATION;
                    this.RawTransactionType = TransactionType.PAY_ACCOUNT.ToString();
                    return;
                }

                // Otherwise the transaction must be finalised with zero sale total, rounding and
                // GST. A paid-out also needs a non-null Reference; if any condition fails, Type
                // and RawTransactionType stay as they were.
                if (st.IsFinalised && st.SaleTotal == 0 && st.Rounding == 0 && st.GstAmount == 0)
                {
                    if (type == TransactionType.PAIDOUT && st.Reference != null)
                    {
                        this.Type = MessageType.CASH_OPERATION;
                        this.RawTransactionType = type.ToString();
                        return;
                    }
                    if (type == TransactionType.CASHIN)
                    {
                        this.Type = MessageType.CASH_OPERATION;
                        this.RawTransactionType = type.ToString();
                    }
                }
            }
        }
    }
}
