/*
 * Groups the Record objects produced from a ProfiTrack export into RawTransaction objects, taking
 * one record per RouteRecord call in file order. Export and register start records only update
 * context that later transactions copy. Transaction, report and back-office start records open a
 * new RawTransaction, and following records are appended to it until an end record closes it.
 * RouteRecord returns a transaction when one is completed or displaced by a new start record, and
 * null otherwise, so the caller must keep every non-null return. The open transaction and the
 * export and register context persist across calls in this instance's fields.
 */
using System;
using System.Data;
using PrisaZa.BriteFen.Objects.Messages;
using PrisaZa.BriteFen.Objects.Transactions.ProfiTrackTransactions;
using PrisaZa.BriteFen.Objects.Transactions.ProfiTrackTransactions.Records;

using PrisaZa.EZ360Parser.PreParser.PreParsers.ProfiTrack.Enums;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.ProfiTrack.DataGenerators
{
    internal class RecordDispositor
    {
        private DataTable dataTable;
        /// <summary>
        /// The transaction being filled. It is null between an end record and the next start
        /// record, and content records arriving then are discarded.
        /// </summary>
        private RawTransaction currentTransaction = null;
        private RecordRegisterStart currentRegister = null;
        private RecordExportStart currentExport = null;
        private Message message;

        /// <summary>
        /// Lets a caller start with an open transaction and known export and register context.
        /// Later reassignments change only this instance's fields, not the variables the caller
        /// passed in.
        /// </summary>
        public RecordDispositor(DataTable dataTable, RawTransaction currentTransaction, RecordRegisterStart currentRegister, RecordExportStart currentExport, Message message)
        {
            this.dataTable = dataTable;
            this.currentTransaction = currentTransaction;
            this.currentRegister = currentRegister;
            this.currentExport = currentExport;
            this.message = message;
        }

        /// <summary>
        /// Returns at most one transaction per call. Example: TRANSACTION_START, ITEM, PAYMENT,
        /// TRANSACTION_END returns null three times and then the filled transaction on the end
        /// record. TRANSACTION_START, ITEM, TRANSACTION_START returns the first transaction,
        /// without an end record, on the second start.
        /// </summary>
        public RawTransaction RouteRecord(Record recordObject)
        {
            RawTransaction transaction = null;
            if (recordObject != null)
            {
                if (recordObject.Type == RecordType.EXPORT_START) //EXPORT_START
                    currentExport = ((RecordExportStart)recordObject);
                else if (recordObject.Type == RecordType.REGISTER_START) //REGISTER_START
                    currentRegister = ((RecordRegisterStart)recordObject);
                else if (recordObject.Type == RecordType.TRANSACTION_START) //TRANSACTION_START
                {
                    // A start record arriving while a transaction is open hands the open one back
                    // unfinished so it is not lost. CheckIfCashOperation is not called for a
                    // transaction handed back this way.
                    if (currentTransaction != null)
                    {
                        transaction = currentTransaction;
                        currentTransaction = null;
                    }
                    CreateNewParserObject(recordObject);
                }
                else if (recordObject.Type == RecordType.REPORT_START) //REPORT_START
                {
                    if (currentTransaction != null)
                    {
                        transaction = currentTransaction;
                        currentTransaction = null;
                    }
                    CreateNewReport(recordObject);
                }
                else if (recordObject.Type == RecordType.BO_TRANSACTION_START) //BO_TRANSACTION_START
                {
                    if (currentTransaction != null)
                    {
                        transaction = currentTransaction;
                        currentTransaction = null;
                    }
                    CreateNewBackofficeTransaction(recordObject);
                }
                else if (recordObject.Type != RecordType.REGISTER_END && recordObject.Type != RecordType.EXPORT_END)
                {
                    if (currentTransaction != null)
                    {
                        // The end record is added before the transaction is closed, so each
                        // completed transaction holds both its start record and its end record.
                        currentTransaction.AddEntry(recordObject);
                        // Any of the three end types closes whatever is open; the end type is not
                        // matched against the kind of start record.
                        if (recordObject.Type == RecordType.TRANSACTION_END || recordObject.Type == RecordType.BO_TRANSACTION_END || recordObject.Type == RecordType.REPORT_END)
                        {
                            // The check is skipped for REPORT and DATA transactions. Among those
                            // created in this class, that leaves the ones typed TRANSACTION,
                            // including back-office transactions.
                            if (currentTransaction.Type != MessageType.REPORT && currentTransaction.Type != MessageType.DATA)
                            {
                                currentTransaction.CheckIfCashOperation();
                            }
                            transaction = currentTransaction;
                            currentTransaction = null;
                        }
                    }
                }
            }
            return transaction;
        }

        /// <summary>
        /// Takes the number, register, date and clerk from the TRANSACTION_START header, and
        /// derives the kind of transaction from the header's EJ lookup value.
        /// </summary>
        private void CreateNewParserObject(Record recordObject)
        {
            RecordTransactionStart header = ((RecordTransactionStart)recordObject);
            int transactionID = header.TransactionNumber;
            int registerID = header.RegisterNumber;
            DateTime recordDate = header.TransactionDate;
            int userID = header.ClerkNumber;

            MessageType type = MessageType.UNKNOWN;
            ProfiTrackReportType reportType = ProfiTrackReportType.UNDEFINED;

            // reportType stays UNDEFINED unless the lookup is 4 to 8. So RawTransactionType
            // becomes, for example, "FUEL_DIP" for lookup 5, and "UNDEFINED" for any lookup
            // outside 4 to 8.
            CreateRawTransaction(header.EJHeaderTypeLookup, transactionID, ref type, ref reportType);
            
            currentTransaction = new RawTransaction(type, registerID, userID, transactionID, recordDate, currentExport, message)
            {
                RawTransactionType = reportType.ToString()
            };
            currentTransaction.AddEntry(recordObject);
        }

        /// <summary>
        /// Classifies the lookup into a message type and, for lookups 4 to 8, a report subtype.
        /// type is assigned on every path, while reportType keeps the caller's value on every other
        /// path.
        /// </summary>
        private void CreateRawTransaction(int lookup, int transactionID, ref MessageType type, ref ProfiTrackReportType reportType)
        {
            // Lookup 3 counts as DATA only with transaction number 0. Lookup 3 with number 42, for
            // example, falls through to TRANSACTION, as does any unlisted lookup, including
            // negative values.
            if ((lookup == 3 && transactionID == 0) || lookup == 10 || lookup == 11)
            {
                type = MessageType.DATA;
            }
            else if (lookup == 4)
            {
                type = MessageType.REPORT;
                reportType = ProfiTrackReportType.FUEL_DELIVERY;
            }
            else if (lookup == 5)
            {
                type = MessageType.REPORT;
                reportType = ProfiTrackReportType.FUEL_DIP;
            }
            else if (lookup == 6)
            {
                type = MessageType.REPORT;
                reportType = ProfiTrackReportType.FUEL_METERS;
            }
            else if (lookup == 7)
            {
                type = MessageType.REPORT;
                reportType = ProfiTrackReportType.FUEL_DRIVEOFF;
            }
            else if (lookup == 8)
            {
                type = MessageType.REPORT;
                reportType = ProfiTrackReportType.FUEL_TEST;
            }
            else
            {
                type = MessageType.TRANSACTION;
            }
        }

        private void CreateNewBackofficeTransaction(Record recordObject)
        {
            RecordBOTransactionStart header = ((RecordBOTransactionStart)recordObject);
            // For back-office records, the invoice number serves as the transaction number.
            int transactionID = header.InvoiceNumber;
            // currentRegister must be set here. A back-office start that comes before any
            // REGISTER_START record, with no register passed to the constructor, throws
            // NullReferenceException.
            int registerID = currentRegister.RegisterNumber;
            DateTime recordDate = header.TransactionDate;
            int userID = header.ClerkNumber;
            currentTransaction = new RawTransaction(MessageType.TRANSACTION, registerID, userID, transactionID, recordDate, currentExport, message);
            currentTransaction.AddEntry(recordObject);
        }

        private void CreateNewReport(Record recordObject)
        {
            int transactionID = ((RecordReportStart)recordObject).FuelFiguresHeaderID;
            // Reports take their date from the export start record rather than from their own
            // header, so currentExport must be set or this throws NullReferenceException. Register
            // and user are recorded as 0.
            DateTime recordDate = currentExport.CreationDate;
            currentTransaction = new RawTransaction(MessageType.REPORT, 0, 0, transactionID, recordDate, currentExport, message);
            currentTransaction.AddEntry(recordObject);
        }
    }
}
