/*
 * Holds a brand record: an optional ID, names, logo text, a synchronization key and flag, a
 * business day type key and value, a one-character status and nullable audit fields.
 */
using System;

namespace PrisaZa.EZ360DataInterface.Objects.Registration
{

    public class Brand
    {
        public Nullable<long> BrandID { get; set; }

        public string Name { get; set; }

        public string DisplayAs { get; set; }

        public string Logo { get; set; }

        public Nullable<long> SynchronizationID { get; set; }

        public bool IsSynchronized { get; set; }
        
        public Nullable<long> BusinessDayTypeId { get; set; }

        public string BusinessDayTypeValue { get; set; }

        /// <summary>
        /// Status is a non-nullable char, so a new Brand holds '\0' until it is set.
        /// </summary>
        public char Status { get; set; }

        public Nullable<DateTime> CreatedOn { get; set; }

        public Nullable<long> CreatedBy { get; set; }

        public Nullable<DateTime> ModifiedOn { get; set; }

        public Nullable<long> ModifiedBy { get; set; }
    }
}
