/*
 * Link row pairing a location ID with a discount ID by plain IDs; ToString reports both and leaves
 * out the inherited ID.
 */
using System;

namespace PrisaZa.BriteFen.Objects.Locations
{
    public class LocationDiscount : DBObject
    {
        public long LocationID { get; set; }
        public long DiscountID { get; set; }

        public override string ToString()
        {
            return String.Format("[{0}: LocationID={1}, DiscountID={2}]", GetType().Name, LocationID, DiscountID);
        }
    }
}
