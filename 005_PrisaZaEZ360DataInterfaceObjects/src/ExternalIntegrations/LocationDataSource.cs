/*
 * Links a data source to a location, with per-location info text. LocationID and all the audit
 * fields are nullable, so a link can exist without a location.
 */
using System;

namespace PrisaZa.EZ360DataInterface.Objects.ExternalIntegrations
{
    public class LocationDataSource
    {
        public long LocationDataSourceID { get; set; }
        public long? LocationID { get; set; }
        public long DataSourceID { get; set; }
        public string LocationDataSourceInfo { get; set; }
        public DateTime? CreatedOn { get; set; }
        public long? CreatedBy { get; set; }
        public DateTime? ModifiedOn { get; set; }
        public long? ModifiedBy { get; set; }
    }
}
