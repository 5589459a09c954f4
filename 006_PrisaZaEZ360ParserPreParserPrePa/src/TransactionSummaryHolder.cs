/*
 * Collects the header, items and payments parts of one transaction summary as XML, along with the
 * IDs of the messages that supplied them. AddSummaryPart fills a slot and records the message ID,
 * IsCompleted is true once all three slots hold a value, and Reset empties the slots and the IDs
 * for the next transaction.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using PrisaZa.BriteFen.Objects.Messages;
using TransactionPart = PrisaZa.EZ360Parser.PreParser.PreParsers.Subshop2000.TransactionPart;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers
{
    internal class TransactionSummaryHolder
    {
        public IList<long> Ids { get; }

        private IDictionary<TransactionPart, XElement> _summaryDictionary;

        public TransactionSummaryHolder()
        {
            Ids = new List<long>();

            Reset();
        }

        /// <summary>
        /// Returns null for a part that has not been added yet.
        /// </summary>
        public XElement GetSummaryPart(TransactionPart part)
        {
            return _summaryDictionary[part];
        }

        public void AddSummaryPart(TransactionPart part, XElement tableBody, Message message)
        {
            // Adding the same part again replaces its element but appends another ID.
            _summaryDictionary[part] = tableBody;

            Ids.Add(message.ID);
        }

        public bool IsCompleted()
        {
            return _summaryDictionary.Values.All(x => x != null);
        }

        public void Reset()
        {
            _summaryDictionary = new Dictionary<TransactionPart, XElement>
            {
                { TransactionPart.HEADER, null },
                { TransactionPart.ITEMS, null },
                { TransactionPart.PAYMENTS, null }
            };

            Ids.Clear();
        }
    }
}
