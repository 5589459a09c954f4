/*
 * Row shape for a transaction split, keyed by business day, location, register and date. Its
 * UniqueKey is text, not a long.
 */
using System;

namespace PrisaZa.BriteFen.Database.Repository2.MergeModels
{
    public class SplitsMergeModel
    {
        public long TransactionSplitID { get; set; }
        public int BusinessDayKey { get; set; }
        public long LocationID { get; set; }
        public long RegisterID { get; set; }
        public string UniqueKey { get; set; }
        public DateTime Date { get; set; }
    }
}
