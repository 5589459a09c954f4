/*
 * Time zone entry with names, code, a short UTC value and a path, optionally tied to a location,
 * with nullable audit fields.
 */
using System;

namespace PrisaZa.EZ360DataInterface.Objects.Registration
{
    public class Timezone
    {
        public long? LocationID { get; set; }
        public long? TimezoneID { get; set; }
        public string Name { get; set; }
        public string DisplayAs { get; set; }
        public string Code { get; set; }
        public short UTC { get; set; }
        public string Path { get; set; }

        public DateTime? CreatedOn { get; set; }
        public long? CreatedBy { get; set; }
        public DateTime? ModifiedOn { get; set; }
        public long? ModifiedBy { get; set; }
    }
}
