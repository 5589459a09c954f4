namespace PrisaZa.BriteFen.Objects.Configurations
{
    using Newtonsoft.Json;
    using System;

    /// <summary>
    /// Convert the Json file that store the Pattern connection string and catalogs.
    /// </summary>
    public class DBConnectionPatterns : ICloneable
    {
        /// <summary>
        /// Gets or sets the pattern connection string.
        /// </summary>
        /// <value>
        /// The pattern connection string.
        /// </value>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public PatternConnectionString PatternConnectionString { get; set; }

        /// <summary>
        /// Gets the pattern connection string.
        /// </summary>
        /// <value>
        /// The pattern connection string.
        /// </value>
        private string patternConnectionSting
        {
            get
            {
                // When no pattern is configured this returns null, which makes every
                // Get...ConnectionString method return null.
                if (this.PatternConnectionString == null)
                {
                    return null;
                }

                return this.PatternConnectionString.GetPatternConnectionString();
            }
        }

        /// <summary>
        /// Gets or sets the archive catalog.
        /// </summary>
        /// <value>
        /// The archive catalog.
        /// </value>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string ArchiveCatalog { get; set; }

        /// <summary>
        /// Gets or sets the communication catalog.
        /// </summary>
        /// <value>
        /// The communication catalog.
        /// </value>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string CommunicationCatalog { get; set; }

        /// <summary>
        /// Gets or sets the labor catalog.
        /// </summary>
        /// <value>
        /// The labor catalog.
        /// </value>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string LaborCatalog { get; set; }

        /// <summary>
        /// Gets or sets the objects catalog.
        /// </summary>
        /// <value>
        /// The objects catalog.
        /// </value>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string ObjectsCatalog { get; set; }

        /// <summary>
        /// Gets or sets the sales catalog.
        /// </summary>
        /// <value>
        /// The sales catalog.
        /// </value>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string SalesCatalog { get; set; }

        /// <summary>
        /// Gets or sets the reports catalog.
        /// </summary>
        /// <value>
        /// The reports catalog.
        /// </value>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string ReportsCatalog { get; set; }

        /// <summary>
        /// Gets or sets the applications catalog.
        /// </summary>
        /// <value>
        /// The applications catalog.
        /// </value>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string ApplicationsCatalog { get; set; }

        /// <summary>
        /// Gets or sets the controllers catalog.
        /// </summary>
        /// <value>
        /// The controllers catalog.
        /// </value>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string ControllersCatalog { get; set; }

        /// <summary>
        /// Gets or sets the cache catalog.
        /// </summary>
        /// <value>
        /// The cache catalog.
        /// </value>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string CacheCatalog { get; set; }

        /// <summary>
        /// Gets or sets the olap catalog.
        /// </summary>
        /// <value>
        /// The olap catalog.
        /// </value>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string OLAPCatalog { get; set; }

        /// <summary>
        /// Gets or sets the alerts catalog.
        /// </summary>
        /// <value>
        /// The alerts catalog.
        /// </value>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string AlertsCatalog { get; set; }

        /// <summary>
        /// Clones this instance.
        /// </summary>
        /// <returns>A clone of the config</returns>
        public object Clone()
        {
            // The pattern object is cloned so that a later Merge on the copy cannot change the
            // original. The catalog strings are immutable, so assigning them directly is enough.
            return new DBConnectionPatterns
            {
                PatternConnectionString = (PatternConnectionString)this.PatternConnectionString?.Clone(),
                ArchiveCatalog = this.ArchiveCatalog,
                CommunicationCatalog = this.CommunicationCatalog,
                LaborCatalog = this.LaborCatalog,
                ObjectsCatalog = this.ObjectsCatalog,
                SalesCatalog = this.SalesCatalog,
                ReportsCatalog = this.ReportsCatalog,
                ApplicationsCatalog = this.ApplicationsCatalog,
                ControllersCatalog = this.ControllersCatalog,
                CacheCatalog = this.CacheCatalog,
                OLAPCatalog = this.OLAPCatalog,
                AlertsCatalog = this.AlertsCatalog
            };
        }

        /// <summary>
        /// Gets the archive connection string.
        /// </summary>
        /// <returns>A connection string</returns>
        public string GetArchiveConnectionString()
        {
            // A connection string is built only when both the catalog and the pattern are
            // non-empty; otherwise the result is null and never a partial string.
            if (!string.IsNullOrEmpty(this.ArchiveCatalog) && !string.IsNullOrEmpty(this.patternConnectionSting))
            {
                // The catalog is appended directly after the pattern. The pattern must therefore
                // end with its own separator: a pattern "Server=s;" and the catalog "Archive" give
                // "Server=s;Initial Catalog=Archive".
                return $"{this.PatternConnectionString.GetPatternConnectionString()}Initial Catalog={this.ArchiveCatalog}";
            }

            return null;
        }

        /// <summary>
        /// Gets the communication connection string.
        /// </summary>
        /// <returns>A connection string</returns>
        public string GetCommunicationConnectionString()
        {
            // This uses the same rule as the archive catalog: both the catalog and the pattern
            // must be non-empty, otherwise the result is null.
            if (!string.IsNullOrEmpty(this.CommunicationCatalog) && !string.IsNullOrEmpty(this.patternConnectionSting))
            {
                return $"{this.PatternConnectionString.GetPatternConnectionString()}Initial Catalog={this.CommunicationCatalog}";
            }

            return null;
        }

        /// <summary>
        /// Gets the labor connection string.
        /// </summary>
        /// <returns> A connection string</returns>
        public string GetLaborConnectionString()
        {
            // This uses the same rule: both the labor catalog and the pattern must be non-empty,
            // otherwise the result is null.
            if (!string.IsNullOrEmpty(this.LaborCatalog) && !string.IsNullOrEmpty(this.patternConnectionSting))
            {
                return $"{this.PatternConnectionString.GetPatternConnectionString()}Initial Catalog={this.LaborCatalog}";
            }

            return null;
        }

        /// <summary>
        /// Gets the objects connection string.
        /// </summary>
        /// <returns>A connection string</returns>
        public string GetObjectsConnectionString()
        {
            // This uses the same rule: both the objects catalog and the pattern must be non-empty,
            // otherwise the result is null.
            if (!string.IsNullOrEmpty(this.ObjectsCatalog) && !string.IsNullOrEmpty(this.patternConnectionSting))
            {
                return $"{this.PatternConnectionString.GetPatternConnectionString()}Initial Catalog={this.ObjectsCatalog}";
            }

            return null;
        }

        /// <summary>
        /// Gets the sales connection string.
        /// </summary>
        /// <returns>A connection string</returns>
        public string GetSalesConnectionString()
        {
            // This uses the same rule: both the sales catalog and the pattern must be non-empty,
            // otherwise the result is null.
            if (!string.IsNullOrEmpty(this.SalesCatalog) && !string.IsNullOrEmpty(this.patternConnectionSting))
            {
                return $"{this.PatternConnectionString.GetPatternConnectionString()}Initial Catalog={this.SalesCatalog}";
            }

            return null;
        }

        /// <summary>
        /// Gets the reports connection string.
        /// </summary>
        /// <returns>A connection string</returns>
        public string GetReportsConnectionString()
        {
            // This uses the same rule: both the reports catalog and the pattern must be non-empty,
            // otherwise the result is null.
            if (!string.IsNullOrEmpty(this.ReportsCatalog) && !string.IsNullOrEmpty(this.patternConnectionSting))
            {
                return $"{this.PatternConnectionString.GetPatternConnectionString()}Initial Catalog={this.ReportsCatalog}";
            }

            return null;
        }

        /// <summary>
        /// Gets the applications connection string.
        /// </summary>
        /// <returns>A connection string</returns>
        public string GetApplicationsConnectionString()
        {
            // This uses the same rule: both the applications catalog and the pattern must be
            // non-empty, otherwise the result is null.
            if (!string.IsNullOrEmpty(this.ApplicationsCatalog) && !string.IsNullOrEmpty(this.patternConnectionSting))
            {
                return $"{this.PatternConnectionString.GetPatternConnectionString()}Initial Catalog={this.ApplicationsCatalog}";
            }

            return null;
        }

        /// <summary>
        /// Gets the controllers connection string.
        /// </summary>
        /// <returns>A connection string</returns>
        public string GetControllersConnectionString()
        {
            // This uses the same rule: both the controllers catalog and the pattern must be
            // non-empty, otherwise the result is null.
            if (!string.IsNullOrEmpty(this.ControllersCatalog) && !string.IsNullOrEmpty(this.patternConnectionSting))
            {
                return $"{this.PatternConnectionString.GetPatternConnectionString()}Initial Catalog={this.ControllersCatalog}";
            }

            return null;
        }

        /// <summary>
        /// Gets the cache connection string.
        /// </summary>
        /// <returns>A connection string</returns>
        public string GetCacheConnectionString()
        {
            // This uses the same rule: both the cache catalog and the pattern must be non-empty,
            // otherwise the result is null.
            if (!string.IsNullOrEmpty(this.CacheCatalog) && !string.IsNullOrEmpty(this.patternConnectionSting))
            {
                return $"{this.PatternConnectionString.GetPatternConnectionString()}Initial Catalog={this.CacheCatalog}";
            }

            return null;
        }

        /// <summary>
        /// Gets the olap connection string.
        /// </summary>
        /// <returns>A connection string</returns>
        public string GetOLAPConnectionString()
        {
            // This uses the same rule: both the OLAP catalog and the pattern must be non-empty,
            // otherwise the result is null.
            if (!string.IsNullOrEmpty(this.OLAPCatalog) && !string.IsNullOrEmpty(this.patternConnectionSting))
            {
                return $"{this.PatternConnectionString.GetPatternConnectionString()}Initial Catalog={this.OLAPCatalog}";
            }

            return null;
        }

        /// <summary>
        /// Gets the alerts connection string.
        /// </summary>
        /// <returns>A connection string</returns>
        public string GetAlertsConnectionString()
        {
            // This uses the same rule: both the alerts catalog and the pattern must be non-empty,
            // otherwise the result is null.
            if (!string.IsNullOrEmpty(this.AlertsCatalog) && !string.IsNullOrEmpty(this.patternConnectionSting))
            {
                return $"{this.PatternConnectionString.GetPatternConnectionString()}Initial Catalog={this.AlertsCatalog}";
            }

            return null;
        }

        /// <summary>
        /// Merge the information from the received general config to the existing general config
        /// Only merge if the existing config has its setting in NULL or empty.
        /// </summary>
        /// <param name="general">The new general config</param>
        public void Merge(DBConnectionPatterns general)
        {
            // Values already set here always win; the incoming config only fills settings that are
            // null or empty. After a merge no catalog is left null, only possibly empty.
            if (general != null)
            {
                if (this.PatternConnectionString == null)
                {
                    // An empty pattern is created first so that the incoming pattern has something
                    // to merge into.
                    this.PatternConnectionString = new PatternConnectionString
                    {
                        Server = string.Empty,
                        User = string.Empty,
                        Password = string.Empty
                    };
                }

                if (general.PatternConnectionString != null)
                {
                    this.PatternConnectionString.Merge(general.PatternConnectionString);
                }

                // Null from the incoming config becomes empty, so later string use never sees
                // null. An empty catalog still gives a null connection string.
                if (string.IsNullOrEmpty(this.ArchiveCatalog))
                {
                    this.ArchiveCatalog = general.ArchiveCatalog ?? string.Empty;
                }

                if (string.IsNullOrEmpty(this.CommunicationCatalog))
                {
                    this.CommunicationCatalog = general.CommunicationCatalog ?? string.Empty;
                }

                if (string.IsNullOrEmpty(this.LaborCatalog))
                {
                    this.LaborCatalog = general.LaborCatalog ?? string.Empty;
                }

                if (string.IsNullOrEmpty(this.ObjectsCatalog))
                {
                    this.ObjectsCatalog = general.ObjectsCatalog ?? string.Empty;
                }

                if (string.IsNullOrEmpty(this.SalesCatalog))
                {
                    this.SalesCatalog = general.SalesCatalog ?? string.Empty;
                }

                if (string.IsNullOrEmpty(this.ReportsCatalog))
                {
                    this.ReportsCatalog = general.ReportsCatalog ?? string.Empty;
                }

                if (string.IsNullOrEmpty(this.ApplicationsCatalog))
                {
                    this.ApplicationsCatalog = general.ApplicationsCatalog ?? string.Empty;
                }

                if (string.IsNullOrEmpty(this.ControllersCatalog))
                {
                    this.ControllersCatalog = general.ControllersCatalog ?? string.Empty;
                }

                if (string.IsNullOrEmpty(this.CacheCatalog))
                {
                    this.CacheCatalog = general.CacheCatalog ?? string.Empty;
                }

                if (string.IsNullOrEmpty(this.OLAPCatalog))
                {
                    this.OLAPCatalog = general.OLAPCatalog ?? string.Empty;
                }

                if (string.IsNullOrEmpty(this.AlertsCatalog))
                {
                    this.AlertsCatalog = general.AlertsCatalog ?? string.Empty;
                }
            }
            else
            {
                // With no incoming config, the existing pattern is still asked to merge null, and
                // the catalogs are normalised from null to empty.
                this.PatternConnectionString?.Merge(null);

                if (string.IsNullOrEmpty(this.ArchiveCatalog))
                {
                    this.ArchiveCatalog = string.Empty;
                }

                if (string.IsNullOrEmpty(this.CommunicationCatalog))
                {
                    this.CommunicationCatalog = string.Empty;
                }

                if (string.IsNullOrEmpty(this.LaborCatalog))
                {
                    this.LaborCatalog = string.Empty;
                }

                if (string.IsNullOrEmpty(this.ObjectsCatalog))
                {
                    this.ObjectsCatalog = string.Empty;
                }

                if (string.IsNullOrEmpty(this.SalesCatalog))
                {
                    this.SalesCatalog = string.Empty;
                }

                if (string.IsNullOrEmpty(this.ReportsCatalog))
                {
                    this.ReportsCatalog = string.Empty;
                }

                if (string.IsNullOrEmpty(this.ApplicationsCatalog))
                {
                    this.ApplicationsCatalog = string.Empty;
                }

                if (string.IsNullOrEmpty(this.ControllersCatalog))
                {
                    this.ControllersCatalog = string.Empty;
                }

                if (string.IsNullOrEmpty(this.CacheCatalog))
                {
                    this.CacheCatalog = string.Empty;
                }

                if (string.IsNullOrEmpty(this.OLAPCatalog))
                {
                    this.OLAPCatalog = string.Empty;
                }

                if (string.IsNullOrEmpty(this.AlertsCatalog))
                {
                    this.AlertsCatalog = string.Empty;
                }
            }
        }

        /// <summary>
        /// Overrides the standar ToString method.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            // Only part of the catalogs are listed here; a catalog added to the class must also be
            // added to this text by hand if it is wanted in logs.
            return $"[{this.GetType().Name}: PatternConnectionString={this.PatternConnectionString?.ToString()}, ArchiveCatalog={this.ArchiveCatalog}, CommunicationCatalog={this.CommunicationCatalog}, LaborCatalog={this.LaborCatalog}, ObjectsCatalog={this.ObjectsCatalog}, SalesCatalog={this.SalesCatalog}, ReportsCatalog={this.ReportsCatalog}, ApplicationsCatalog={this.ApplicationsCatalog}, CacheCatalog={this.CacheCatalog}]";
        }
    }
}
