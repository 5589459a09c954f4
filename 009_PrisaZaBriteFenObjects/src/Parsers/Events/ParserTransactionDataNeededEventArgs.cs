/*
 * Event arguments through which a parser asks for the transactions behind one or more
 * identifications. Transactions starts null and has a public setter for a handler to fill.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PrisaZa.BriteFen.Objects.Transactions;

namespace PrisaZa.BriteFen.Objects.Parsers.Events
{
    public class ParserTransactionDataNeededEventArgs : EventArgs
    {
        /// <summary>
        /// Copies the sequence into a new list, so later changes to the caller's sequence do not
        /// show here; a null sequence throws.
        /// </summary>
        public ParserTransactionDataNeededEventArgs(IEnumerable<TransactionIdentification> identificationCollection)
        {
            TransactionIdentifications = identificationCollection.ToList();
        }

        /// <summary>
        /// Stores the params array itself, so the collection is fixed-size and calling Add on it
        /// throws.
        /// </summary>
        public ParserTransactionDataNeededEventArgs(params TransactionIdentification[] identifications)
        {
            TransactionIdentifications = identifications;
        }

        public ICollection<Transaction> Transactions { get; set; }

        public ICollection<TransactionIdentification> TransactionIdentifications { get; private set; }
    }
}
