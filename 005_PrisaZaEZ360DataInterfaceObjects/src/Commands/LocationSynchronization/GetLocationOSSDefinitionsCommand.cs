namespace PrisaZa.EZ360DataInterface.Objects.Commands.LocationSynchronization
{
    /// <summary>
    /// Command to get location
    /// StoreId get the id controller of the table Controllers
    /// </summary>
    public class GetLocationOSSDefinitionsCommand
    {
        /// <summary>
        /// Gets or sets the controller identifier.
        /// </summary>
        /// <value>The controller identifier.</value>
        public long ControllerId { get; set; }
    }
}
