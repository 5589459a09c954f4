/*
 * Record for one external data source. It holds a single-character status, a free-form info string
 * and a type ID, plus audit fields. ModifiedOn is nullable while ModifiedBy is not, so an
 * unmodified record still carries a ModifiedBy value.
 */
using System;

namespace PrisaZa.EZ360DataInterface.Objects.ExternalIntegrations
{
    public class DataSource
    {
        public long DataSourceID { get; set; }
        public string Name { get; set; }
        public char Status { get; set; }
        public string DataSourceInfo { get; set; }
        public int DataSourceTypeID { get; set; }
        public DateTime CreatedOn { get; set; }
        public long CreatedBy { get; set; }
        public DateTime? ModifiedOn { get; set; }
        public long ModifiedBy { get; set; }
    }
}
