/*
 * Collects the rows of the cash operation tables per part until Reset clears them all.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Subshop2000
{
    /// <summary>
    /// Rows of the cash operation tables received during the current business day, per part.
    /// </summary>
    internal class TransactionDetailsHolder
    {
        private readonly IDictionary<TransactionPart, List<XElement>> details = new Dictionary<TransactionPart, List<XElement>>();

        public void AddDetails(TransactionPart part, XElement tableBody)
        {
            if (!details.ContainsKey(part))
            {
                details.Add(part, new List<XElement>());
            }

            // Rows are appended as the same element objects, not copies, so feeding the same table
            // twice counts its rows twice.
            details[part].AddRange(tableBody.Elements());
        }

        public int GetItemsCount(TransactionPart part)
        {
            // A part that was never added counts 0.
            return details.ContainsKey(part) ? details[part].Count : 0;
        }

        public void Reset()
        {
            details.Clear();
        }
    }
}
