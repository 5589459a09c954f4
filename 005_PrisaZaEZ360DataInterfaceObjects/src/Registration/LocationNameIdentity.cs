/*
 * Flattened names and identifiers of a location and its brand, including each one's
 * synchronization id, in one object; only LocationID is nullable.
 */
using System;

namespace PrisaZa.EZ360DataInterface.Objects.Registration
{
    public class LocationNameIdentity
    {
        public long? LocationID { get; set; }
        public string LocationName { get; set; }
        public string LocationDisplayAs { get; set; }
        public long LocationSyncID { get; set; }
        public Guid LocationGuid { get; set; }

        public long BrandID { get; set; }
        public long BrandSyncID { get; set; }
        public string BrandName { get; set; }
        public string BrandDisplayAs { get; set; }
    }
}
