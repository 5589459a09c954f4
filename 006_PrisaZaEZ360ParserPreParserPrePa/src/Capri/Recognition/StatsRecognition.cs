/*
 * Handles stats bodies by wrapping each one in a one-event transaction of type Stats and sending
 * it straight away as a report; nothing is stored or matched.
 */
using PrisaZa.EZ360Parser.PreParser.PreParsers.Capri.Entities;
using PrisaZa.BriteFen.Objects.Messages;
using System;
using System.Xml;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Capri.Recognition
{
    class StatsRecognition : Recognition
    {
        public StatsRecognition(CapriPreParser baseParser, MessageSender messageSender,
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
            RealEvent realEvent = GenerateRealEventFromStats(body, message);
            // Registration still runs, so a stats body with a later business-day key flags the
            // register's earlier stored work as TO_SEND and turns training off.
            PrerecognitionRegistration(realEvent);
            SetEventTraining(realEvent);

            RealTransaction transaction = new RealTransaction(realEvent);
            transaction.AddEvent(realEvent);

            _messageSender.SendReport(transaction);
            transaction.Status = RealTransaction.RealTransactionStatus.SENT;
        }

        /// <summary>
        /// The id comes from a named parameter, and the terminal and time from child elements.
        /// Failed parses leave zeros and the default date.
        /// </summary>
        private RealEvent GenerateRealEventFromStats(XmlNode body, Message message)
        {
            int.TryParse(XMLTools.GetParameterByNameAttribute(body, "transaction-id")?.InnerText, out int trnID);
            string trnGUID = XMLTools.GetParameterByNameAttribute(body, "transaction-id")?.InnerText;
            int.TryParse(body["terminal-id"]?.InnerText, out int terminalID);
            DateTimeOffset.TryParse(body["time"]?.InnerText, out DateTimeOffset date);
            string type = "Stats";

            return new RealEvent(message, trnID, trnGUID, terminalID, date, date.UtcDateTime, type, body);
        }
    }
}
