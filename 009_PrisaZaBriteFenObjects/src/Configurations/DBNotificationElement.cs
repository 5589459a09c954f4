namespace PrisaZa.BriteFen.Objects.Configurations
{
    using Newtonsoft.Json;
    using System;
    using System.Data.SqlClient;

    /// <summary>
    /// Convert the Json file that store the notificaction Element.
    /// </summary>
    public class DBNotificationElement : ICloneable
    {
        /// <summary>
        /// The nullable backing field records whether Type was actually set, so that Merge can tell
        /// a missing value from UNKNOWN.
        /// </summary>
        private DBNotificationType? _type { get; set; }

        /// <summary>
        /// Gets or sets the kind, names this element. This element info for print in log or for dump to a text file in case the
        /// connection shuts down, so, when a DB get back up and running, we can reonnect and read the info in the 
        /// file before this "explodes"
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public DBNotificationType Type
        {
            get { return this._type ?? DBNotificationType.UNKNOWN; }
            set { this._type = value; }
        }

        /// <summary>
        /// The nullable backing field lets Merge tell a missing value from an explicit false.
        /// </summary>
        private bool? _enabled { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="DBNotificationElement"/> is enabled.
        /// </summary>
        /// <value>
        ///   <c>true</c> if enabled; otherwise, <c>false</c>.
        /// </value>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public bool Enabled
        {
            get { return this._enabled ?? false; }
            set { this._enabled = value; }
        }

        /// <summary>
        /// Gets or sets the connection string information.
        /// </summary>
        /// <value>
        /// The connection string information.
        /// </value>
        [JsonIgnore]
        public SqlConnectionStringBuilder ConnectionStringInfo { get; set; }

        /// <summary>
        /// The Notification connection are optional, returning false would allow the create to skip this if
        /// it can't load the given connection string
        /// </summary>
        [JsonIgnore]
        public bool CanBeCreated { get; set; } = true;

        /// <summary>
        /// Clones this instance.
        /// </summary>
        /// <returns>A clone of the element</returns>
        public object Clone()
        {
            // The connection info is rebuilt from its text, so the clone does not share the
            // builder. A null source gives an empty builder, not null.
            return new DBNotificationElement
            {
                Type = this.Type,
                Enabled = this.Enabled,
                ConnectionStringInfo = new SqlConnectionStringBuilder(ConnectionStringInfo?.ToString()),
                CanBeCreated = this.CanBeCreated
            };
        }

        /// <summary>
        /// Merge the information from the update element to the existing element
        /// only for main properties Type and Enabled.
        /// </summary>
        /// <param name="update">The updated element.</param>
        public void Merge(DBNotificationElement update)
        {
            // Only fields that were actually set on the update are copied. A null update throws
            // here, and the connection info and CanBeCreated are never merged.
            if (update._type.HasValue)
            {
                this.Type = update.Type;
            }

            if (update._enabled.HasValue)
            {
                this.Enabled = update.Enabled;
            }
        }
    }
}
