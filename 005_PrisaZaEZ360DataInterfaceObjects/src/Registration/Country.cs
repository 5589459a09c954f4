/*
 * Country entry with code, name and display name, optionally tied to a location through
 * LocationID, with audit fields that are all nullable.
 */
using System;

namespace PrisaZa.EZ360DataInterface.Objects.Registration
{
    public class Country
    {
        public long? LocationID { get; set; }
        public long? CountryID { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
        public string DisplayAs { get; set; }

        public DateTime? CreatedOn { get; set; }
        public long? CreatedBy { get; set; }
        public DateTime? ModifiedOn { get; set; }
        public long? ModifiedBy { get; set; }
    }
}
