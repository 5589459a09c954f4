/*
 * Describes one kind of external data source: its name, display label and integration type string,
 * plus audit fields.
 */
using System;

namespace PrisaZa.EZ360DataInterface.Objects.ExternalIntegrations
{
    public class DataSourceType
    {
        public long DataSourceTypeID { get; set; }
        public string Name { get; set; }
        public string DisplayAs { get; set; }
        public string IntegrationType { get; set; }
        public DateTime CreatedOn { get; set; }
        public long CreatedBy { get; set; }
        public DateTime? ModifiedOn { get; set; }
        public long ModfiedBy { get; set; }
    }
}
