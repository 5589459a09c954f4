/*
 * Turns an assembled RealTransaction into one outgoing object and raises the matching
 * ParserEventModule event. The report, transaction, cash-operation and time-clock sends share one
 * pattern. Each copies the checksum and times from the starting message and takes the location
 * from the pre-parser. It then resolves the register and builds raw XML through PropertySetter,
 * parses that XML back into an XElement, and passes it along with the IDs of the contributing
 * messages. Data sends skip the business object and build their XML directly.
 */
using System.Xml.Linq;
using PrisaZa.BriteFen.Objects;
using PrisaZa.BriteFen.Objects.CashOperations;
using PrisaZa.BriteFen.Objects.Logging;
using PrisaZa.BriteFen.Objects.Logging.Abstraction;
using PrisaZa.BriteFen.Objects.Reports;
using PrisaZa.BriteFen.Objects.TimeClocks;
using PrisaZa.BriteFen.Objects.Transactions;
using PrisaZa.EZ360Parser.PreParser.Modules;
using PrisaZa.EZ360Parser.PreParser.PreParsers.Capri.Entities;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Capri
{
    internal class MessageSender
    {
        private CapriPreParser baseParser;
        private ParserEventModule parserEventModule;
        private PropertySetter propertySetter;
        /// <summary>
        /// The logger is static, so every constructed sender reassigns the same shared logger.
        /// </summary>
        private static ILogging logger;

        public MessageSender(CapriPreParser baseParser)
        {
            parserEventModule = ParserEventModule.GetInstance();
            this.baseParser = baseParser;
            this.propertySetter = new PropertySetter(baseParser);
            logger = MainLogger.GetLogger;
        }

        /// <summary>
        /// The report is numbered by SaleNumber, while its checksum and timestamps come from the
        /// transaction's starting message rather than from later messages.
        /// </summary>
        internal void SendReport(RealTransaction realTransaction)
        {
            Report report = new Report
            {
                Checksum = realTransaction.StartingMessage.Checksum,
                Utc = realTransaction.StartingMessage.Utc,
                UtcTime = realTransaction.StartingMessage.UtcTime,
                LocalTime = realTransaction.StartingMessage.LocalTime,
                Location = baseParser.Location,
                NumberRaw = realTransaction.SaleNumber.ToString()
            };
            // Location must already be set in the initialiser above, because SetRegister reads the
            // object's location when it has to fall back to a placeholder register.
            propertySetter.SetRegister(report, realTransaction.RegisterID);
            propertySetter.SetRawData(report, realTransaction);

            // The message IDs are collected here and passed with the event alongside the object,
            // tying the output to the messages the transaction was built from.
            var messagesIDs = realTransaction.GetMessagesIDs();
            // SetRawData has just filled RawData with a Stream/Content wrapper, so this parse
            // produces an XElement of that same tree for the event.
            var document = XElement.Parse(report.RawData);
            parserEventModule.OnSendReport(baseParser.ParserType, report, document,
                messagesIDs);
            logger.Trace(
                $"Report has been recognised and parsed. TransID: {realTransaction.SaleNumber}, {realTransaction.RegisterID}.",
                baseParser.ParserType, baseParser.ProcessID);
        }

        /// <summary>
        /// Follows the same steps as SendReport but raises the transaction event. ParseEngine also
        /// calls this for stored transactions still marked TO_SEND at the end of a batch.
        /// </summary>
        internal void SendTransaction(RealTransaction realTransaction)
        {
            Transaction transaction = new Transaction
            {
                Checksum = realTransaction.StartingMessage.Checksum,
                Utc = realTransaction.StartingMessage.Utc,
                UtcTime = realTransaction.StartingMessage.UtcTime,
                LocalTime = realTransaction.StartingMessage.LocalTime,
                Location = baseParser.Location,
                NumberRaw = realTransaction.SaleNumber.ToString()
            };
            propertySetter.SetRegister(transaction, realTransaction.RegisterID);
            propertySetter.SetRawData(transaction, realTransaction);

            var messagesIDs = realTransaction.GetMessagesIDs();
            var document = XElement.Parse(transaction.RawData);
            parserEventModule.OnSendTransaction(baseParser.ParserType, transaction, document,
                messagesIDs);
            logger.Trace(
                $"Transaction has been recognised and parsed. TransID: {realTransaction.SaleNumber}, {realTransaction.RegisterID}.",
                baseParser.ParserType, baseParser.ProcessID);
        }

        /// <summary>
        /// Unlike the other senders, the number comes from realTransaction.Number rather than
        /// SaleNumber, while the trace message below still logs SaleNumber.
        /// </summary>
        internal void SendCashOperation(RealTransaction realTransaction)
        {
            CashOperation cashOperation = new CashOperation
            {
                Checksum = realTransaction.StartingMessage.Checksum,
                Utc = realTransaction.StartingMessage.Utc,
                UtcTime = realTransaction.StartingMessage.UtcTime,
                LocalTime = realTransaction.StartingMessage.LocalTime,
                Location = baseParser.Location,
                NumberRaw = realTransaction.Number.ToString()
            };
            propertySetter.SetRegister(cashOperation, realTransaction.RegisterID);
            propertySetter.SetRawData(cashOperation, realTransaction);

            var messagesIDs = realTransaction.GetMessagesIDs();
            var document = XElement.Parse(cashOperation.RawData);
            parserEventModule.OnSendCashOperation(baseParser.ParserType, cashOperation, document,
                messagesIDs);
            logger.Trace(
                $"Cash operation has been recognised and parsed. TransID: {realTransaction.SaleNumber}, {realTransaction.RegisterID}.",
                baseParser.ParserType, baseParser.ProcessID);
        }

        /// <summary>
        /// Follows the same steps as SendReport, numbering the record by SaleNumber and raising the
        /// time-clock event.
        /// </summary>
        internal void SendTimeClock(RealTransaction realTransaction)
        {
            TimeClock timeClock = new TimeClock
            {
                Checksum = realTransaction.StartingMessage.Checksum,
                Utc = realTransaction.StartingMessage.Utc,
                UtcTime = realTransaction.StartingMessage.UtcTime,
                LocalTime = realTransaction.StartingMessage.LocalTime,
                Location = baseParser.Location,
                NumberRaw = realTransaction.SaleNumber.ToString()
            };
            propertySetter.SetRegister(timeClock, realTransaction.RegisterID);
            propertySetter.SetRawData(timeClock, realTransaction);

            var messagesIDs = realTransaction.GetMessagesIDs();
            var document = XElement.Parse(timeClock.RawData);
            parserEventModule.OnSendTimeClock(baseParser.ParserType, timeClock, document,
                messagesIDs);

            logger.Trace(
                $"Time clock has been recognised and parsed. TransID: {realTransaction.SaleNumber}, {realTransaction.RegisterID}.",
                baseParser.ParserType, baseParser.ProcessID);
        }

        /// <summary>
        /// Builds the XML here instead of going through PropertySetter. Events keep their stored
        /// order, get no is-training attribute, and no register is resolved. The starting message
        /// and the location are passed to the event directly.
        /// </summary>
        internal void SendData(RealTransaction realTransaction)
        {
            var messagesIDs = realTransaction.GetMessagesIDs();

            XElement xmlRoot = new XElement("Stream");
            xmlRoot.Add(new XElement("Content"));

            foreach (var e in realTransaction.Events)
                xmlRoot.Element("Content").Add(Capri.XMLTools.ToXElement(e.Body));

            // Round-tripping through a string yields a fresh XElement with the same content as
            // xmlRoot.
            var document = XElement.Parse(xmlRoot.ToString().Trim());
            parserEventModule.OnSendData(baseParser.Location, baseParser.ParserType, realTransaction.StartingMessage, document,
                messagesIDs);

            logger.Trace(
                $"Data has been recognised and parsed. TransID: {realTransaction.SaleNumber}, {realTransaction.RegisterID}.",
                baseParser.ParserType, baseParser.ProcessID);
        }
    }
}
