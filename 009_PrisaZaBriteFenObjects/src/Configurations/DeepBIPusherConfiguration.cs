namespace PrisaZa.BriteFen.Objects.Configurations
{
    /// <summary>
    /// object to show deepBi Pusher Configurations
    /// </summary>
    public class DeepBIPusherConfiguration
    {
        /// <summary>
        /// Gets or sets the pushing interval.
        /// </summary>
        /// <value>
        /// The pushing interval.
        /// </value>
        public int? PushingInterval { get; set; }

        /// <summary>
        /// Gets or sets the API address.
        /// </summary>
        /// <value>
        /// The API address.
        /// </value>
        public string ApiAddress { get; set; }

        /// <summary>
        /// Gets or sets the data set key.
        /// </summary>
        /// <value>
        /// The data set key.
        /// </value>
        public string DataSetKey { get; set; }

        /// <summary>
        /// Gets or sets the ingestion key.
        /// </summary>
        /// <value>
        /// The ingestion key.
        /// </value>
        public string IngestionKey { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [is enabled].
        /// </summary>
        /// <value>
        /// <c>true</c> if [is enabled]; otherwise, <c>false</c>.
        /// </value>
        public bool? Enabled { get; set; }

        /// <summary>
        /// Gets or sets the size of the maximum JSON message.
        /// </summary>
        /// <value>
        /// The size of the maximum JSON message.
        /// </value>
        public int? MaxJsonMessageSize { get; set; }

        /// <summary>
        /// Clones this instance.
        /// </summary>
        /// <returns>A clone of the config</returns>
        public DeepBIPusherConfiguration Clone()
        {
            return new DeepBIPusherConfiguration
            {
                PushingInterval = this.PushingInterval,
                ApiAddress = this.ApiAddress,
                DataSetKey = this.DataSetKey,
                IngestionKey = this.IngestionKey,
                Enabled = this.Enabled,
                MaxJsonMessageSize = this.MaxJsonMessageSize
            };
        }

        /// <summary>
        /// Merges the specified deep bi pusher configuration.
        /// </summary>
        /// <param name="deepBIPusherConfiguration">The deep bi pusher configuration.</param>
        /// <returns></returns>
        internal DeepBIPusherConfiguration Merge(DeepBIPusherConfiguration deepBIPusherConfiguration)
        {
            // A new object is returned and neither input is changed. A null argument throws, even
            // when every value here is set.
            var result = new DeepBIPusherConfiguration();

            // Values set here win; unset ones come from the argument.
            result.Enabled = this.Enabled ?? deepBIPusherConfiguration.Enabled;
            result.MaxJsonMessageSize = this.MaxJsonMessageSize ?? deepBIPusherConfiguration.MaxJsonMessageSize;
            result.PushingInterval = this.PushingInterval ?? deepBIPusherConfiguration.PushingInterval;
            // Whitespace-only text counts as unset, so "  " is replaced by the argument's value.
            result.ApiAddress = string.IsNullOrWhiteSpace(this.ApiAddress) ? deepBIPusherConfiguration.ApiAddress : this.ApiAddress;
            result.DataSetKey = string.IsNullOrWhiteSpace(this.DataSetKey) ? deepBIPusherConfiguration.DataSetKey : this.DataSetKey;
            result.IngestionKey = string.IsNullOrWhiteSpace(this.IngestionKey) ? deepBIPusherConfiguration.IngestionKey : this.IngestionKey;

            return result;
        }
    }
}
