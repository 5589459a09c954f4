/*
 * State entry with code, names, country id and the nested Country.
 */
using Newtonsoft.Json;
using System;

namespace PrisaZa.EZ360DataInterface.Objects.Registration
{
    public class State
    {
        public long? LocationID { get; set; }
        public long? StateID { get; set; }
        public long? CountryID { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
        public string DisplayAs { get; set; }

        /// <summary>
        /// The four audit fields carry JsonIgnore, so Newtonsoft.Json leaves them out of serialized
        /// output and does not fill them when deserializing.
        /// </summary>
        [JsonIgnore]
        public DateTime? CreatedOn { get; set; }
        [JsonIgnore]
        public long? CreatedBy { get; set; }
        [JsonIgnore]
        public DateTime? ModifiedOn { get; set; }
        [JsonIgnore]
        public long? ModifiedBy { get; set; }

        public Country Country { get; set; }
    }
}
