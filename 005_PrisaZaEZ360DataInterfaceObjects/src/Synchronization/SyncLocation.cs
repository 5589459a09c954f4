namespace PrisaZa.EZ360DataInterface.Objects.Synchronization
{
    /// <summary>
    /// Identifies one location that takes part in synchronization, together with its server and its
    /// organization.
    /// </summary>
    public class SyncLocation
    {
        /// <summary>Gets and sets the server (system) name.</summary>
        /// <value>The server name.</value>
        public string ServerName { get; set; }

        /// <summary>Gets and sets the organization ID.</summary>
        /// <value>Organization identifier.</value>
        public long OrganizationID { get; set; }

        /// <summary>Gets and sets the location (virteil) ID.</summary>
        /// <value>Virteil ID.</value>
        public long LocationID { get; set; }

        /// <summary>Gets and sets the location (virteil) name.</summary>
        /// <value>Location name.</value>
        public string LocationName { get; set; }
    }
}
