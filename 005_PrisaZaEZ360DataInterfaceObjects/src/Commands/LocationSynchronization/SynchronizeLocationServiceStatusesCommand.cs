using PrisaZa.EZ360DataInterface.Objects.LocationSynchronization;

namespace PrisaZa.EZ360DataInterface.Objects.Commands.LocationSynchronization
{
    /// <summary>
    /// This command update  database
    /// </summary>
    public class SynchronizeLocationServiceStatusesCommand
    {
        /// <summary>
        /// Gets or sets the controller identifier.
        /// ControllerId get the identifier of the storage device corresponding to the resource
        /// </summary>
        /// <value>The controller identifier.</value>
        public long ControllerId { get; set; }
        /// <summary>
        /// Gets or sets the location identifier.
        /// LocationId set the id location of the table Locations
        /// </summary>
        /// <value>The location identifier.</value>        
        public long LocationId { get; set; }
        /// <summary>
        /// Gets or sets the service status keys.
        /// ServiceStatusKeys it corresponds to service  is running in the storage device
        /// </summary>
        /// <value>The service status keys.</value>
        public ServiceStatusKey[] ServiceStatusKeys { get; set; }
    }
}
