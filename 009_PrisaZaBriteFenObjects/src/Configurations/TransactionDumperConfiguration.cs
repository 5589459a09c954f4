namespace PrisaZa.BriteFen.Objects.Configurations
{
    /// <summary>
    /// object to show transaction dumper configurations
    /// </summary>
    public class TransactionDumperConfiguration
    {
        /// <summary>
        /// Gets or sets the dump folder path.
        /// </summary>
        /// <value>
        /// The dump folder path.
        /// </value>
        public string DumpFolderPath { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="TransactionDumperConfiguration"/> is enabled.
        /// Enable/Disable Transactions dump
        /// </summary>
        /// <value>
        ///   <c>true</c> if enabled; otherwise, <c>false</c>.
        /// </value>
        public bool? Enabled { get; set; }

        /// <summary>
        /// Clones this instance.
        /// </summary>
        /// <returns>A clone of the config</returns>
        public TransactionDumperConfiguration Clone()
        {
            return new TransactionDumperConfiguration
            {
                DumpFolderPath = this.DumpFolderPath,
                Enabled = this.Enabled
            };
        }

        /// <summary>
        /// Merges the specified transaction dumper configuration.
        /// </summary>
        /// <param name="transactionDumperConfig">The transaction dumper configuration.</param>
        /// <returns>the merged information</returns>
        internal TransactionDumperConfiguration Merge(TransactionDumperConfiguration transactionDumperConfig)
        {
            // A new object is returned and neither input is changed. A null argument throws when
            // either value here is unset.
            var result = new TransactionDumperConfiguration();

            // An explicit false here wins over the argument; only null falls back to it.
            if (this.Enabled.HasValue)
            {
                result.Enabled = this.Enabled;
            }
            else
            {
                result.Enabled = transactionDumperConfig.Enabled;
            }

            // A whitespace-only path counts as unset and is replaced by the argument's path.
            if (!string.IsNullOrWhiteSpace(this.DumpFolderPath))
            {
                result.DumpFolderPath = this.DumpFolderPath;
            }
            else
            {
                result.DumpFolderPath = transactionDumperConfig.DumpFolderPath;
            }

            return result;
        }
    }
}
