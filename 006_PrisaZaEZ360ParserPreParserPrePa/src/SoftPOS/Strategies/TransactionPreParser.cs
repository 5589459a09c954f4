/*
 * Turns an Order XML child into a Transaction object and publishes it through the parser event
 * module. It follows the cash operation flow: shift the message times by the sender gap, take the
 * Number attribute and the Register number, wrap the child as raw data and send the event with the
 * original message IDs.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using PrisaZa.BriteFen.Objects.Messages;
using PrisaZa.BriteFen.Objects.Transactions;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.SoftPOS.Strategies
{
    internal class TransactionPreParser : ObjectPreParser
    {   /// <summary>
        /// Creates instance Order, sets raw data and public object properties
        /// </summary>
        public TransactionPreParser(SoftPOSPreParser baseParser)
            : base(baseParser)
        {
        }

        /// <summary>
        /// Parse message transaction part
        /// </summary>
        public override void Parse(XElement body, SoftMessage message, double timeDifference)
        {
            var transaction = new Transaction()
            {
                Checksum = message.Checksum,
                Utc = message.Utc,
                UtcTime = message.UtcTime + TimeSpan.FromMilliseconds(timeDifference),
                LocalTime = message.LocalTime + TimeSpan.FromMilliseconds(timeDifference),
                Location = _baseParser.Location
            };

            var transationNumber = GetTransactionNumberFromBody(body);

            // Zero stands for a missing or unparseable Number, so NumberRaw stays unset then.
            if (transationNumber != 0)
            {
                _propertySetter.SetNumber(transaction, transationNumber);
            }

            var registerNumber = GetRegisterNumber(body);
            _propertySetter.SetRegister(transaction, registerNumber);
            // SetRawData adds a TimeDifference attribute to the body element itself before copying
            // it into the wrapper.
            _propertySetter.SetRawData(transaction, body, timeDifference);
            var xml = XElement.Parse(transaction.RawData);
            _parserEventModule.OnSendTransaction(_baseParser.ParserType, transaction, xml, message.Submessages.Select(o => o.ID).ToArray());
        }

        #region message property getters
        private int GetTransactionNumberFromBody(XElement body)
        {
            int.TryParse(body?.Attribute("Number")?.Value?.ToString(), out int number);
            return number;
        }
        
        /// <summary>
        /// Reads Number from the child's Register element; 0 when either is absent.
        /// </summary>
        private int GetRegisterNumber(XElement body)
        {
            int.TryParse(body?.Element("Register")?.Attribute("Number")?.Value?.ToString(), out int number);
            return number;
        }
        #endregion
    }
}
