/*
 * Chooses which basic pre-parser turns a message batch into a result object, based on the
 * DataType, and keeps failures from reaching the caller. Parse wraps ParseData in a try/catch, so
 * any exception thrown by a sub-parser comes back as null, and callers must treat null as a failed
 * batch. ParseData sends Sale, Void, NoSale, Refund and Action to the transaction parser, ClockIn
 * and ClockOut to the time clock parser, CashDrop and PaidOut to the cash operation parser, and
 * Summary and any other value to the report parser. The four sub-parsers are built once in the
 * constructor and reused on every call.
 */
using PrisaZa.EZ360DataInterface.Objects;
using PrisaZa.EZ360Parser.PreParser.PreParsers.Radiant.Enums;
using PrisaZa.EZ360Parser.PreParser.PreParsers.Radiant.Helpers;
using PrisaZa.BriteFen.Objects.Locations;
using PrisaZa.BriteFen.Objects.Messages;
using PrisaZa.BriteFen.Objects.Transactions;
using System;
using System.Collections.Generic;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Radiant.SubPreParsers
{
    class SubPreParser : ISubPreParser
    {
        StringsCleaner stringsCleaner;

        /// <summary>
        /// None of the sub-parsers keeps state between calls, so one instance of each serves every
        /// batch.
        /// </summary>
        private IBasicPreParser transactionPreParser;
        private IBasicPreParser reportPreParser;
        private IBasicPreParser timeClockPreParser;
        private IBasicPreParser cashOperationPreParser;

       

        public SubPreParser(StringsCleaner stringsCleaner)
        {
            this.stringsCleaner = new StringsCleaner();

            transactionPreParser = new TransactionPreParser();           
            reportPreParser = new ReportPreParser();          
            timeClockPreParser = new TimeClockPreParser();           
            cashOperationPreParser = new CashOperationPreParser();
        }

        public IPreParserObject Parse(List<Message> messages, Location location, DataType dataType)
        {
            IPreParserObject sales = null;

            try
            {
                sales = ParseData(messages, location, dataType);
            }
            catch(Exception e)
            {
                // The exception is neither logged nor rethrown, so the caller gets only null and
                // cannot tell which data type or message failed.
                return null;
            }

            return sales;
        }

        private IPreParserObject ParseData(List<Message> messages, Location location, DataType dataType)
        {
            IPreParserObject sales = null;

            switch (dataType)
            {
                // These five types share one parser, so they all yield a Transaction built the
                // same way from the first message.
                case DataType.Sale:
                    sales = this.transactionPreParser.Parse(messages, location);
                    break;
                case DataType.Void:
                    sales = this.transactionPreParser.Parse(messages, location);
                    break;
                case DataType.NoSale:
                    sales = this.transactionPreParser.Parse(messages, location);
                    break;
                case DataType.Refund:
                    sales = this.transactionPreParser.Parse(messages, location);
                    break;
                case DataType.Action:
                    sales = this.transactionPreParser.Parse(messages, location);
                    break;
                case DataType.Summary:
                    sales = this.reportPreParser.Parse(messages, location);
                    break;
                case DataType.ClockIn:
                    sales = this.timeClockPreParser.Parse(messages, location);
                    break;
                case DataType.ClockOut:
                    sales = this.timeClockPreParser.Parse(messages, location);
                    break;
                case DataType.CashDrop:
                    sales = cashOperationPreParser.Parse(messages, location);
                    break;
                case DataType.PaidOut:
                    sales = cashOperationPreParser.Parse(messages, location);
                    break;
                // Any unlisted DataType value falls back to the report parser instead of being
                // rejected, so an unexpected type still produces a Report.
                default:
                    sales = this.reportPreParser.Parse(messages, location);
                    break;
            }

            return sales;
        }
    }
}
