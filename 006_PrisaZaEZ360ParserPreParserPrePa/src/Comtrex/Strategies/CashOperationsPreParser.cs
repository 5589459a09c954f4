/*
 * Strategy that ComtrexPreParser uses for CashOperation elements, built anew for each element.
 */
using System.Xml.Linq;
using PrisaZa.BriteFen.Objects.Messages;
using PrisaZa.BriteFen.Objects.CashOperations;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Comtrex.Strategies
{
    internal class CashOperationsPreParser : ObjectPreParser
    {
        public CashOperationsPreParser(ComtrexPreParser baseParser)
            : base(baseParser)
        {
        }

        /// <summary>
        /// Sends the element as a CashOperation with the source message ID.
        /// </summary>
        public override void Parse(XElement body, Message message)
        {
            // The checksum is the message's, so all elements of one message share it.
            var cashOperation = new CashOperation { Checksum = message.Checksum };
            SetProperties(cashOperation, body, message);

            // A copy of the element is sent, detached from the message's parsed tree.
            _parserEventModule.OnSendCashOperation(_baseParser.ParserType, cashOperation, new XElement(body), new[] { message.ID });
        }
    }
}
