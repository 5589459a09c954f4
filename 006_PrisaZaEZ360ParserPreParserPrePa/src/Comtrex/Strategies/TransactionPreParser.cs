/*
 * Strategy that ComtrexPreParser creates for every Transaction element, one instance per element.
 */
using System.Xml.Linq;
using PrisaZa.BriteFen.Objects.Messages;
using PrisaZa.BriteFen.Objects.Transactions;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Comtrex.Strategies
{
    internal class TransactionPreParser : ObjectPreParser
    {
        public TransactionPreParser(ComtrexPreParser baseParser)
            : base(baseParser)
        {
        }

        /// <summary>
        /// Sends the element as a Transaction with the source message ID.
        /// </summary>
        public override void Parse(XElement body, Message message)
        {
            // The checksum is set first; SetProperties leaves it as it is, so it stays the
            // message's.
            var transaction = new Transaction { Checksum = message.Checksum };
            SetProperties(transaction, body, message);

            // The event gets a copy of the element rather than the original node.
            _parserEventModule.OnSendTransaction(_baseParser.ParserType, transaction, new XElement(body), new[] { message.ID });
        }
    }
}
