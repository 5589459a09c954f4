/*
 * Link row pairing a location ID with a payment ID by plain IDs rather than object references,
 * both shown by ToString.
 */
using System;

namespace PrisaZa.BriteFen.Objects.Locations
{
    public class LocationPayment : DBObject
    {
        public long LocationID { get; set; }
        public long PaymentID { get; set; }

        public override string ToString()
        {
            return String.Format("[{0}: LocationID={1}, PaymentID={2}]", GetType().Name, LocationID, PaymentID);
        }
    }
}
