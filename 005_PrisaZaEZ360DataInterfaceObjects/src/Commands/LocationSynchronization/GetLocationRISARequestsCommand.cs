namespace PrisaZa.EZ360DataInterface.Objects.Commands.LocationSynchronization
{
    /// <summary>
    /// Command to get location
    /// TenantId = 0
    /// LocationId = 0
    /// StoreId get the id controller of the table Controllers
    /// </summary>
    public class GetLocationRISARequestsCommand
    {
        /// <summary>
        /// Gets or sets the controller identifier.
        /// </summary>
        public long ControllerId { get; set; }
    }
}
