/*
 * A stored transaction split at a register and location, identified by a unique key, with its
 * business day key and date.
 */
using PrisaZa.BriteFen.Objects.Locations;
using System;

namespace PrisaZa.BriteFen.Objects.Splits
{
    public class TransactionSplit : DBObject
    {
        public int BusinessDayKey { get; set; }

        public Location Location { get; set; }

        public Register Register { get; set; }

        public string UniqueKey { get; set; }

        public DateTime Date { get; set; }
    }
}
