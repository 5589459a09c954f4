namespace PrisaZa.BriteFen.Objects.Configurations
{
    using Newtonsoft.Json;
    using System;

    /// <summary>
    /// Convert the Json file that store the notificaction Element.
    /// </summary>
    [Obsolete]
    public class DBNotifyElement : ICloneable
    {
        /// <summary>
        /// Gets or sets the kind, names this element. This element info for print in log or for dump to a text file in case the
        /// connection shuts down, so, when a DB get back up and running, we can reonnect and read the info in the 
        /// file before this "explodes"
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public DBChangeType Type { get; set; }

        /// <summary>
        /// Gets or sets the connection string.
        /// </summary>
        /// <value>
        /// The connection string.
        /// </value>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string ConnectionString { get; set; }

        /// <summary>
        /// Gets or sets the base name of the tabble to be observed on the database
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string Table { get; set; }

        /// <summary>
        /// Gets or sets the column pad to control if
        /// the change notification subscribes to a <see cref="DBChangeType.INSERT"/>
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string Column { get; set; }

        /// <summary>
        /// Gets or sets the filter pad to control if
        /// the change notification subscribes to a <see cref="DBChangeType.UPDATE"/>
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string Filter { get; set; }

        /// <summary>
        /// The nullable backing field lets Merge tell a missing Enabled value from an explicit
        /// false.
        /// </summary>
        private bool? enabled { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="DBNotifyElement"/> is enabled.
        /// </summary>
        /// <value>
        ///   <c>true</c> if enabled; otherwise, <c>false</c>.
        /// </value>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public bool Enabled
        {
            get { return this.enabled ?? false; }
            set { this.enabled = value; }
        }

        /// <summary>
        /// Clones this instance.
        /// </summary>
        /// <returns>A clone of the element</returns>
        public object Clone()
        {
            // All fields are strings, an enum or a bool, so this field-by-field copy shares no
            // mutable state. Reading Enabled turns an unset value into false on the copy.
            return new DBNotifyElement
            {
                Type = this.Type,
                ConnectionString = this.ConnectionString,
                Table = this.Table,
                Column = this.Column,
                Filter = this.Filter,
                Enabled = this.Enabled
            };
        }

        /// <summary>
        /// Merge the information from the update element to the existing element
        /// for ConnectionString, Table, Column, Filter and Enabled.
        /// </summary>
        /// <param name="update">The updated element.</param>
        public void Merge(DBNotifyElement update)
        {
            // Empty strings on the update never clear an existing value. A null update throws
            // here. Type is never merged.
            if (!string.IsNullOrEmpty(update.ConnectionString))
            {
                this.ConnectionString = update.ConnectionString;
            }

            if (!string.IsNullOrEmpty(update.Table))
            {
                this.Table = update.Table;
            }

            if (!string.IsNullOrEmpty(update.Column))
            {
                this.Column = update.Column;
            }

            if (!string.IsNullOrEmpty(update.Filter))
            {
                this.Filter = update.Filter;
            }

            // Enabled is copied only when the update actually set it, so an update that leaves it
            // out keeps the current value.
            if (update.enabled.HasValue)
            {
                this.Enabled = update.Enabled;
            }
        }

        /// <summary>
        /// To the string.
        /// </summary>
        /// <returns>A <see cref="System.String" /> that represents this instance.</returns>
        public override string ToString()
        {
            // The connection string and filter are left out of this text, so they do not appear
            // where the element is printed.
            return $"[{this.GetType().Name}: Type={this.Type}, Table={this.Table}, Column={this.Column}, Enabled={this.Enabled}]";
        }
    }
}
