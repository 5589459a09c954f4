using System;

namespace PrisaZa.BriteFen.Objects.Parsers.Events
{
    /// <summary>
    /// Identifies one stored transaction a parser asks for. The nullable fields are left null
    /// when they should not narrow the search.
    /// </summary>
    public class ParserTransactionEventArgs : EventArgs
    {
        public int BusinessDayKey { get; set; }

        public long LocationID { get; set; }

        public long? RegisterID { get; set; }

        public long? OriginalID { get; set; }

        public long? Number { get; set; }

        public DateTime? TransactionDate { get; set; }

        public long? TypeID { get; set; }
    }
}
