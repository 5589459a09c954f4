/*
 * Holds a transaction's identifying fields as plain settable properties with no validation or
 * defaults beyond the type's own, and renders them all on one bracketed line.
 */
namespace PrisaZa.BriteFen.Objects.Transactions
{
    using System;

    /// <summary>
    /// A flat model Transaction 
    /// </summary>
    public class FlatTransaction
    {
        public Int64 ID
        {
            get;
            set;
        }

        public String Number
        {
            get;
            set;
        }

        public Int64 LocationID
        {
            get;
            set;
        }

        public Int64 RegisterID
        {
            get;
            set;
        }

        public DateTime BusinessDate
        {
            get;
            set;
        }

        public TransactionType Type
        {
            get;
            set;
        }

        public override String ToString()
        {
            // GetType() gives the runtime type name, so a subclass prints its own name.
            // BusinessDate is formatted with the current culture, and a null Number prints as
            // empty.
            return $"[{GetType().Name}: ID={ID}, Number={Number}, LocationID={LocationID}, RegisterID={RegisterID}, BusinessDate={BusinessDate}, Type={Type}]";
        }
    }
}
