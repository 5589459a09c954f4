/*
 * Turns one DataRow of a ProfiTrack export into a typed Record. It reads the numeric record type
 * from the row's first column and hands the whole row to the constructor of the matching Record
 * subclass. A null result marks a row that produced no record, and RecordDispositor.RouteRecord
 * treats a null record as nothing to route.
 */
using System;
using System.Data;
using PrisaZa.BriteFen.Objects.Logging.Abstraction;
using PrisaZa.BriteFen.Objects.Logging;

using PrisaZa.BriteFen.Objects.Transactions.ProfiTrackTransactions;

using PrisaZa.EZ360Parser.PreParser.PreParsers.ProfiTrack.Enums;
using PrisaZa.BriteFen.Objects.Messages;
using PrisaZa.BriteFen.Objects.Transactions.ProfiTrackTransactions.Records;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.ProfiTrack.DataGenerators
{
    /// <summary>
    /// Keeps no per-row state, so one instance can convert any number of rows, one call per row.
    /// </summary>
    internal class RecordCreator
    {
        private ProfiTrackPreParser preParser;
        /// <summary>
        /// Only failures thrown inside the switch, that is by the Record constructors, are reported
        /// through this logger.
        /// </summary>
        private readonly ILogging logger = MainLogger.GetLogger;

        public RecordCreator(ProfiTrackPreParser preParser)
        {
            this.preParser = preParser;
        }

        /// <summary>
        /// Returns the built Record, or null in two cases: the type number matches none of the
        /// cases, or the chosen constructor throws.
        /// </summary>
        public Record CreateRecordObject(DataRow row)
        {
            Record record = null;
            // This parse runs before the try, so a first column that is empty or not an integer
            // makes Int32.Parse throw out to the caller instead of being logged. Casting an int to
            // an enum never fails, so a number with no defined member still reaches the switch and
            // simply matches no case.
            RecordType type = (RecordType)Int32.Parse(row[0].ToString());
            try
            {
                // Each case passes the entire row, so the Record constructors, not this method,
                // decide which of the other columns they read and how.
                switch (type)
                {
                    case RecordType.EXPORT_START:
                        record = new RecordExportStart(row);
                        break;
                    case RecordType.REGISTER_START: //Register Start
                        record = new RecordRegisterStart(row);
                        break;
                    case RecordType.TRANSACTION_START: //Transaction Start
                        record = new RecordTransactionStart(row);
                        break;
                    case RecordType.TAG: //Transaction Tag
                        record = new RecordTag(row);
                        break;
                    case RecordType.RA: //Transaction RA
                        record = new RecordRA(row);
                        break;
                    case RecordType.PAIDOUT: //Transaction PayOut
                        record = new RecordPaidOut(row);
                        break;
                    case RecordType.PAYMENT: //Transaction Payment
                        record = new RecordPayment(row);
                        break;
                    case RecordType.ACCOUNT: //Transaction Account
                        record = new RecordAccount(row);
                        break;
                    case RecordType.ITEM: //Transaction Item
                        record = new RecordItem(row);
                        break;
                    case RecordType.FUEL: //Transaction Fuel Item
                        record = new RecordFuelItem(row);
                        break;
                    case RecordType.DISPENSARY: //Transaction Dispensary Item
                        record = new RecordDispensaryItem(row);
                        break;
                    case RecordType.DISCOUNT: //Transaction Overall Discount Amount
                        record = new RecordDiscount(row);
                        break;
                    case RecordType.FUELDELIVERY:
                        record = new RecordFuelDelivery(row);
                        break;
                    case RecordType.FUELDIP:
                        record = new RecordFuelDip(row);
                        break;
                    case RecordType.FUELHOSE:
                        record = new RecordFuelDip(row);
                        break;
                    case RecordType.HOLD: //Hold
                        record = new RecordHold(row);
                        break;
                    case RecordType.FLOATENTRY:
                        record = new RecordFloatEntry(row);
                        break;
                    case RecordType.EPAY:
                        record = new RecordEpayItem(row);
                        break;
                    case RecordType.LOYALTYCARD:
                        record = new RecordLoyaltyCard(row);
                        break;
                    case RecordType.POSVOUCHER:
                        record = new RecordPosVoucher(row);
                        break;
                    case RecordType.POSDISCOUNT:
                        record = new RecordPosDiscount(row);
                        break;
                    case RecordType.POSCONDIMENT:
                        record = new RecordPosPluCondiment(row);
                        break;
                    case RecordType.POSDEAL:
                        record = new RecordPosDeal(row);
                        break;
                    case RecordType.TRANSACTION_END: //Transaction End
                        record = new RecordTransactionEnd(row);
                        break;
                    // The braces on the back-office and report cases only add a scope; these cases
                    // behave exactly like the unbraced ones.
                    case RecordType.BO_TRANSACTION_START: { //Transaction Start
                            record = new RecordBOTransactionStart(row);
                            break;
                        }
                    case RecordType.BO_ACCOUNT: {
                            record = new RecordBOAccount(row);
                            break;
                        }
                    case RecordType.BO_ITEM: {
                            record = new RecordBOItem(row);
                            break;
                        }
                    case RecordType.BO_TRANSACTION_END: {
                            record = new RecordBOTransactionEnd(row);
                            break;
                        }

                    case RecordType.REPORT_START: //Report Start
                        {
                            record = new RecordReportStart(row);
                            break;
                        }
                    case RecordType.REPORT_ENTRY: //Report Entry
                        {
                            record = new RecordReportEntry(row);
                            break;
                        }
                    case RecordType.REPORT_END: //Report End
                        {
                            record = new RecordReportEnd(row);
                            break;
                        }
                    case RecordType.REGISTER_END: //Register End
                        record = new RecordRegisterEnd(row);
                        break;
                    case RecordType.EXPORT_END: //Export End
                        record = new RecordExportEnd(row);
                        break;
                }
            }
            catch (Exception ex)
            {
                // Only the exception message is logged, not the row or its type. The record stays
                // null, so the caller receives null rather than an exception.
                logger.Error(String.Format("Error processing data. ({0})", ex.Message));
            }
            return record;
        }
    }
}
