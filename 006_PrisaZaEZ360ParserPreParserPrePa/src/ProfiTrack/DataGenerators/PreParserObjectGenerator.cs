/*
 * Turns each raw ProfiTrack record into the matching pre-parser object (transaction, cash
 * operation, time clock or report) so it can be sent on. GeneratePreParserObject picks a builder
 * from the record's message type. Each builder copies the timestamps, transaction number and
 * checksum from the record and takes the location from the shared pre-parser. It then hands the
 * new object to PropertySetter, which attaches a register and the serialized raw record. The
 * caller supplies the pre-parser and property setter, and both are reused for every record.
 */
using PrisaZa.BriteFen.Objects;
using PrisaZa.BriteFen.Objects.CashOperations;
using PrisaZa.BriteFen.Objects.Locations;
using PrisaZa.BriteFen.Objects.Messages;
using PrisaZa.BriteFen.Objects.Parsers;
using PrisaZa.BriteFen.Objects.Reports;
using PrisaZa.BriteFen.Objects.Transactions;
using PrisaZa.BriteFen.Objects.Transactions.ProfiTrackTransactions;
using PrisaZa.BriteFen.Objects.TimeClocks;
using Newtonsoft.Json;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.ProfiTrack.DataGenerators
{
    class PreParserObjectGenerator
    {
        private ProfiTrackPreParser preParser;
        private PropertySetter propertySetter;

        public PreParserObjectGenerator(ProfiTrackPreParser preParser, PropertySetter propertySetter)
        {
            this.preParser = preParser;
            this.propertySetter = propertySetter;
        }

        /// <summary>
        /// Any other message type returns null. SendMessages in MessageProcessor skips null
        /// results, so such records are dropped without an error.
        /// </summary>
        public IPreParserObject GeneratePreParserObject(RawTransaction rawTransaction)
        {
            switch (rawTransaction.Type)
            {
                case MessageType.TRANSACTION:
                    return PrepareTransaction(rawTransaction);
                case MessageType.CASH_OPERATION:
                    return PrepareCashOperation(rawTransaction);
                case MessageType.TIME_CLOCK:
                    return PrepareTimeClock(rawTransaction);
                case MessageType.REPORT:
                    return PrepareReport(rawTransaction);
                default:
                    return null;
            }
        }

        private Transaction PrepareTransaction(RawTransaction rawTransaction)
        {
            // Location must be set in this initializer before SetRegister runs. When no register
            // is found, SetRegister reads the controller from @object.Location, so leaving
            // Location unset here would make that fallback fail.
            var @object = new Transaction()
            {
                Utc = rawTransaction.Utc,
                UtcTime = rawTransaction.UtcTime,
                LocalTime = rawTransaction.LocalTime,
                Location = preParser.Location,
                NumberRaw = rawTransaction.TransactionID.ToString(),
                Checksum = rawTransaction.Checksum()
            };

            propertySetter.SetRegister(@object, rawTransaction);
            // RawData is set last. MessageProcessor later places it inside the Contents element of
            // the outgoing stream.
            propertySetter.SetRawData(@object, rawTransaction);
            return @object;
        }

        private Report PrepareReport(RawTransaction rawTransaction)
        {
            // This builder repeats the steps of PrepareTransaction and only the resulting type
            // differs. The register fallback still depends on Location being set in the
            // initializer.
            var @object = new Report()
            {
                Utc = rawTransaction.Utc,
                UtcTime = rawTransaction.UtcTime,
                LocalTime = rawTransaction.LocalTime,
                Location = preParser.Location,
                NumberRaw = rawTransaction.TransactionID.ToString(),
                Checksum = rawTransaction.Checksum()
            };

            propertySetter.SetRegister(@object, rawTransaction);
            propertySetter.SetRawData(@object, rawTransaction);
            return @object;
        }

        private CashOperation PrepareCashOperation(RawTransaction rawTransaction)
        {
            // This builder repeats the steps of PrepareTransaction for a cash operation, with the
            // same rule that Location must be set before SetRegister.
            var @object = new CashOperation()
            {
                Utc = rawTransaction.Utc,
                UtcTime = rawTransaction.UtcTime,
                LocalTime = rawTransaction.LocalTime,
                Location = preParser.Location,
                NumberRaw = rawTransaction.TransactionID.ToString(),
                Checksum = rawTransaction.Checksum()
            };

            propertySetter.SetRegister(@object, rawTransaction);
            propertySetter.SetRawData(@object, rawTransaction);
            return @object;
        }

        private TimeClock PrepareTimeClock(RawTransaction rawTransaction)
        {
            // This builder repeats the steps of PrepareTransaction for a time clock, with the same
            // rule that Location must be set before SetRegister.
            var @object = new TimeClock()
            {
                Utc = rawTransaction.Utc,
                UtcTime = rawTransaction.UtcTime,
                LocalTime = rawTransaction.LocalTime,
                Location = preParser.Location,
                NumberRaw = rawTransaction.TransactionID.ToString(),
                Checksum = rawTransaction.Checksum()
            };

            propertySetter.SetRegister(@object, rawTransaction);
            propertySetter.SetRawData(@object, rawTransaction);
            return @object;
        }
    }
}
