namespace PrisaZa.EZ360DataInterface.Objects.Synchronization
{
    /// <summary>The <c>SyncRequest</c> object defines inbound synchronization request.</summary>
    public class SyncRequest
    {
        /// <summary>Gets and sets the user name.</summary>
        /// <value>User identifier</value>
        public string UserName { get; set; }

        /// <summary>Gets and sets the security authentication token.</summary>
        /// <value>Security authentication token.</value>
        public string AutenthicationToken { get; set; }

        /// <summary>Gets and sets the target organization name from ControlCenter.</summary>
        /// <value>Destination organization identifier.</value>
        public string SyncOrganizationName { get; set; }
        
        /// <summary>Gets and sets the target sync package size. If empty, default value will be assigned.</summary>
        /// <value>Destination sync package size.</value>
        public int? SyncPackageSize { get; set; }

        /// <summary>Gets and sets the iterations limit. If empty, default value will be assigned.</summary>
        /// <value>Destination sync package size.</value>
        public int? SyncIterationLimit { get; set; }

        /// <summary>Set to true if sync request should include communication data (controllers, cameras, locations and so on).</summary>
        /// <value>Flag value. If set for true, sync requst will include communication data.</value>
        public bool IncludeCommunicationData { get; set; }

        /// <summary>Set to true if sync request should include reports data.</summary>
        /// <value>Flag value. If set for true, sync requst will include reports data.</value>
        public bool IncludeReportsData { get; set; }

        /// <summary>Set to true if sync request should include license places data.</summary>
        /// <value>Flag value. If set for true, sync requst will include license places data.</value>
        public bool IncludeLicensePlateData { get; set; }

        /// <summary>Returns a <see cref="System.String"/> that represents this instance.</summary>
        /// <returns>A <see cref="System.String"/> that represents this instance.</returns>
        public override string ToString()
        {
            // A null package size or iteration limit is printed as 0, so the log cannot tell an
            // unset value from an explicit zero. The labels follow the argument order: Data is
            // IncludeCommunicationData, then license plates, then reports.
            return string.Format("User: {0}. Organization: {1}. Package: {2}. Iterations:{3}. Data: {4}. License plates: {5}. Reports: {6}.",
                this.UserName,
                this.SyncOrganizationName,
                (this.SyncPackageSize == null ? 0 : this.SyncPackageSize),
                (this.SyncIterationLimit == null ? 0 : this.SyncIterationLimit),                
                this.IncludeCommunicationData,
                this.IncludeLicensePlateData,
                this.IncludeReportsData);
        }
    }
}
