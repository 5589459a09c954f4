/*
 * Link row pairing a location ID with a product ID by plain IDs rather than object references,
 * both shown by ToString.
 */
using System;

namespace PrisaZa.BriteFen.Objects.Locations
{
    public class LocationProduct : DBObject
    {
        public long LocationID { get; set; }
        public long ProductID { get; set; }

        public override string ToString()
        {
            return String.Format("[{0}: LocationID={1}, ProductID={2}]", GetType().Name, LocationID, ProductID);
        }
    }
}
