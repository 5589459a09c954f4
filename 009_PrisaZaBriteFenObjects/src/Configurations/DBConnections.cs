/*
 * Holds the eleven connection strings a parser may use and layers them over a general set. Clone
 * returns a new instance with the same string values. Merge fills every null or empty entry from
 * the general set, or with an empty string when that has none, so no property is null after Merge.
 * MessageReference.UpdateDatabases later reads the sales, labor and reports entries to get
 * database names.
 */
using System;
using Newtonsoft.Json;

namespace PrisaZa.BriteFen.Objects.Configurations
{
    /// <summary>
    /// Implements ICloneable, so Clone returns object and callers cast the result back to
    /// DBConnections.
    /// </summary>
    public class DBConnections : ICloneable
    {
        /// <summary>
        /// With NullValueHandling.Ignore, a null property is left out when serialised and a JSON
        /// null is skipped on read. The same holds for every property below.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string ArchiveConnectionString { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string CommunicationConnectionString { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string LaborConnectionString { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string ObjectsConnectionString { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string SalesConnectionString { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string ReportsConnectionString { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string ApplicationsConnectionString { get; set; }
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string ControllersConnectionString { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string CacheConnectionString { get; set; }
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string OLAPConnectionString { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string AlertsConnectionString { get; set; }

        /// <summary>
        /// Strings are immutable, so assigning a new value on the clone leaves the original
        /// unchanged.
        /// </summary>
        public object Clone()
        {
            return new DBConnections
            {
                ArchiveConnectionString = this.ArchiveConnectionString,
                CommunicationConnectionString = this.CommunicationConnectionString,
                LaborConnectionString = this.LaborConnectionString,
                ObjectsConnectionString = this.ObjectsConnectionString,
                SalesConnectionString = this.SalesConnectionString,
                ReportsConnectionString = this.ReportsConnectionString,
                ApplicationsConnectionString = this.ApplicationsConnectionString,
                ControllersConnectionString = this.ControllersConnectionString,
                CacheConnectionString = this.CacheConnectionString,
                OLAPConnectionString = this.OLAPConnectionString,
                AlertsConnectionString = this.AlertsConnectionString
            };
        }

        /// <summary>
        /// A local value wins only when it is non-empty, because an empty string counts as unset
        /// and is replaced too. For example, an empty local Sales with general Sales "A" gives "A".
        /// A local Labor of "B" stays "B" whatever the general set holds. A null local Archive with
        /// a null general Archive gives "".
        /// </summary>
        public void Merge(DBConnections general)
        {
            // The general set is only read and never modified.
            if (general != null)
            {
                // Each field has its own block, so adding a connection string needs a matching
                // block in both branches and an entry in Clone.
                if (string.IsNullOrEmpty(ArchiveConnectionString))
                {
                    ArchiveConnectionString = general.ArchiveConnectionString ?? string.Empty;
                }
                if (string.IsNullOrEmpty(CommunicationConnectionString))
                {
                    CommunicationConnectionString = general.CommunicationConnectionString ?? string.Empty;
                }
                if (string.IsNullOrEmpty(LaborConnectionString))
                {
                    LaborConnectionString = general.LaborConnectionString ?? string.Empty;
                }
                if (string.IsNullOrEmpty(ObjectsConnectionString))
                {
                    ObjectsConnectionString = general.ObjectsConnectionString ?? string.Empty;
                }
                if (string.IsNullOrEmpty(SalesConnectionString))
                {
                    SalesConnectionString = general.SalesConnectionString ?? string.Empty;
                }
                if (string.IsNullOrEmpty(ReportsConnectionString))
                {
                    ReportsConnectionString = general.ReportsConnectionString ?? string.Empty;
                }
                if (string.IsNullOrEmpty(ApplicationsConnectionString))
                {
                    ApplicationsConnectionString = general.ApplicationsConnectionString ?? string.Empty;
                }
                if (string.IsNullOrEmpty(ControllersConnectionString))
                {
                    ControllersConnectionString = general.ControllersConnectionString ?? string.Empty;
                }
                if (string.IsNullOrEmpty(CacheConnectionString))
                {
                    CacheConnectionString = general.CacheConnectionString ?? string.Empty;
                }
                if (string.IsNullOrEmpty(OLAPConnectionString))
                {
                    OLAPConnectionString = general.OLAPConnectionString ?? string.Empty;
                }
                if (string.IsNullOrEmpty(AlertsConnectionString))
                {
                    AlertsConnectionString = general.AlertsConnectionString ?? string.Empty;
                }
            }
            else
            {
                // With no general set there is nothing to copy from, so this branch only turns
                // null entries into empty strings and keeps any existing values.
                if (string.IsNullOrEmpty(ArchiveConnectionString))
                {
                    ArchiveConnectionString = string.Empty;
                }
                if (string.IsNullOrEmpty(CommunicationConnectionString))
                {
                    CommunicationConnectionString = string.Empty;
                }
                if (string.IsNullOrEmpty(LaborConnectionString))
                {
                    LaborConnectionString = string.Empty;
                }
                if (string.IsNullOrEmpty(ObjectsConnectionString))
                {
                    ObjectsConnectionString = string.Empty;
                }
                if (string.IsNullOrEmpty(SalesConnectionString))
                {
                    SalesConnectionString = string.Empty;
                }
                if (string.IsNullOrEmpty(ReportsConnectionString))
                {
                    ReportsConnectionString = string.Empty;
                }
                if (string.IsNullOrEmpty(ApplicationsConnectionString))
                {
                    ApplicationsConnectionString = string.Empty;
                }
                if (string.IsNullOrEmpty(ControllersConnectionString))
                {
                    ControllersConnectionString = string.Empty;
                }
                if (string.IsNullOrEmpty(CacheConnectionString))
                {
                    CacheConnectionString = string.Empty;
                }
                if (string.IsNullOrEmpty(OLAPConnectionString))
                {
                    OLAPConnectionString = string.Empty;
                }
                if (string.IsNullOrEmpty(AlertsConnectionString))
                {
                    AlertsConnectionString = string.Empty;
                }
            }
        }

        /// <summary>
        /// Formats the type name followed by named connection-string values on one line.
        /// </summary>
        public override string ToString()
        {
            return $"[{GetType().Name}: ArchiveConnectionString={ArchiveConnectionString}, CommunicationConnectionString={CommunicationConnectionString}, LaborConnectionString={LaborConnectionString}, ObjectsConnectionString={ObjectsConnectionString}, SalesConnectionString={SalesConnectionString}, ReportsConnectionString={ReportsConnectionString}, ApplicationsConnectionString={ApplicationsConnectionString}, CacheConnectionString={CacheConnectionString}]";
        }
    }
}
