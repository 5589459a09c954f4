/*
 * Groups one data source with its per-location links, so that a single object carries the whole
 * configuration.
 */
using System.Collections.Generic;

namespace PrisaZa.EZ360DataInterface.Objects.ExternalIntegrations
{
    public class DataSourceConfiguration
    {
        public DataSource DataSource { get; set; }
        public List<LocationDataSource> LocationDataSources { get; set; }

        /// <summary>
        /// Starts the list empty, so callers can add links or iterate without checking for null
        /// first.
        /// </summary>
        public DataSourceConfiguration()
        {
            LocationDataSources = new List<LocationDataSource>();
        }
    }
}
