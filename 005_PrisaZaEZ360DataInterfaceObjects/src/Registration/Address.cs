/*
 * Holds one address with optional keys, street, phone, postal code, coordinates and audit fields.
 * The City property can carry the city object, and that city can carry its State, so a whole place
 * chain can travel together.
 */
using System;

namespace PrisaZa.EZ360DataInterface.Objects.Registration
{

    public class Address
    {
        public Nullable<long> LocationID { get; set; }

        public Nullable<long> AddressID { get; set; }

        public Nullable<long> CityID { get; set; }

        public string Street { get; set; }

        public string Phone { get; set; }

        public string PostalCode { get; set; }

        /// <summary>
        /// Longitude and Latitude are single-precision floats, so each keeps only about seven
        /// significant digits.
        /// </summary>
        public Nullable<float> Longitude { get; set; }

        public Nullable<float> Latitude { get; set; }

        /// <summary>
        /// A plain bool, so a new Address reads false until it is set.
        /// </summary>
        public bool IsSynchronized { get; set; }

        public Nullable<DateTime> CreatedOn { get; set; }

        public Nullable<long> CreatedBy { get; set; }

        public Nullable<DateTime> ModifiedOn { get; set; }

        public Nullable<long> ModifiedBy { get; set; }

        /// <summary>City object to enable deep load synchronization.</summary>
        public City City { get; set; }
    }
}
