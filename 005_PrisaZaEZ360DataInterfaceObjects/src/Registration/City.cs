/*
 * Holds a city with its keys, names, postal code and nullable audit fields. The State property can
 * carry the parent state object beside the StateID key.
 */
using System;

namespace PrisaZa.EZ360DataInterface.Objects.Registration
{

    public class City
    {
        public Nullable<long> LocationID { get; set; }

        public Nullable<long> CityID { get; set; }

        /// <summary>
        /// StateID and State are set separately, and nothing here keeps them in step.
        /// </summary>
        public Nullable<long> StateID { get; set; }

        public string Name { get; set; }

        public string DisplayAs { get; set; }

        public string PostalCode { get; set; }

        public Nullable<DateTime> CreatedOn { get; set; }

        public Nullable<long> CreatedBy { get; set; }

        public Nullable<DateTime> ModifiedOn { get; set; }

        public Nullable<long> ModifiedBy { get; set; }

        /// <summary>State object to enable deep load synchronization.</summary>
        public State State { get; set; }
    }
}
