namespace PrisaZa.EZ360DataInterface.Objects.Commands.LocationSynchronization
{
    /// <summary>
    /// Command to get location
    /// StoreId get the id controller of the table Controllers
    /// </summary>
    public class GetLocationRISAExtendedRequestsCommand
    {
        /// <summary>
        /// Gets or sets the controller identifier.
        /// </summary>
        public long ControllerId { get; set; }
    }
}
