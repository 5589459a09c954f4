/*
 * Handles sale bodies. Each becomes a RealEvent of type sale that is merged into the first stored
 * transaction it matches, or into a new one appended as STORED. The sale's transaction-id becomes
 * the transaction's SaleNumber, and a tendered sale is sent immediately. Registration and training
 * lookup run first, as in the other recognizers.
 */
using PrisaZa.EZ360Parser.PreParser.PreParsers.Capri.Entities;
using PrisaZa.BriteFen.Objects.Messages;
using System;
using System.Xml;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Capri.Recognition
{
    class SaleRecognition : Recognition
    {
        public SaleRecognition(CapriPreParser baseParser, MessageSender messageSender,
            System.Collections.Generic.List<RealTransaction> storedTransactions,
            System.Collections.Generic.List<RealTransaction> storedCashOperations,
            RegisterList registerList) : base(baseParser,
                messageSender,
                storedTransactions, 
                storedCashOperations, 
                registerList)
        {

        }

        public override void Recognise(XmlNode body, Message message)
        {
            RealEvent realEvent = GenerateRealEventFromSale(body, message);
            PrerecognitionRegistration(realEvent);
            SetEventTraining(realEvent);

            _logger.Information(String.Format("Sale registered, TransID: {0}, {1}", realEvent.TransactionID, realEvent.RegisterID), _baseParser.ParserType, _baseParser.ProcessID);

            bool matched = false;

            // Searches oldest first and stops at the first match, unlike the newest-first search
            // in EventRecognition.
            foreach (RealTransaction transaction in _storedTransactions)
            {
                if (transaction.Matches(realEvent))
                {

                    // If the transaction was already SENT or FORCE_SENT, AddEvent reopens it as
                    // RECALLED before any resend below.
                    transaction.AddEvent(realEvent);
                    transaction.SaleNumber = realEvent.TransactionID;
                    matched = true;
                    EmergencyTransactionSending(realEvent, transaction);
                    break;
                }
            }
            if (!matched)
            {
                _logger.Trace(String.Format("Sale was not matched to any transaction, new transaction is created. TransID: {0}, {1}", realEvent.TransactionID, realEvent.RegisterID), _baseParser.ParserType, _baseParser.ProcessID);
                RealTransaction realTransaction = new RealTransaction(realEvent);
                realTransaction.AddEvent(realEvent);
                realTransaction.SaleNumber = realEvent.TransactionID;
                // Appended at the end, the same position GetTransactionForEvent gives new
                // transactions.
                _storedTransactions.Add(realTransaction);
                realTransaction.Status = RealTransaction.RealTransactionStatus.STORED;
                EmergencyTransactionSending(realEvent, realTransaction);
            }

        }

        /// <summary>
        /// Sends and marks SENT only when the body's type attribute is tendered. Otherwise the
        /// transaction waits for an end event or for flushing.
        /// </summary>
        private void EmergencyTransactionSending(RealEvent realEvent, RealTransaction transaction)
        {
            // A missing "type" attribute means the sale is not sent at once.
            if ((realEvent.Body.Attributes?["type"])?.InnerText == "tendered")
            {
                _messageSender.SendTransaction(transaction);
                transaction.Status = RealTransaction.RealTransactionStatus.SENT;
            }
        }

        /// <summary>
        /// Unlike event bodies, the id and GUID are read from child elements directly. Failed
        /// parses leave zeros and the default date.
        /// </summary>
        private RealEvent GenerateRealEventFromSale(XmlNode body, Message message)
        {
            int.TryParse(body["transaction-id"]?.InnerText, out int trnID);
            string trnGUID = body["order-unique-id"]?.InnerText;
            int.TryParse(body["terminal-id"]?.InnerText, out int terminalID);
            DateTimeOffset.TryParse(body["time"]?.InnerText, out DateTimeOffset date);
            string type = "sale";

            return new RealEvent(message, trnID, trnGUID, terminalID, date, date.UtcDateTime, type, body);
        }
    }
}
