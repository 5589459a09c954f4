using PrisaZa.EZ360DataInterface.Objects.LocationSynchronization;

namespace PrisaZa.EZ360DataInterface.Objects.Commands.LocationSynchronization
{
    /// <summary>
    /// This command update database
    /// </summary>
    public class SynchronizeLocationServiceConfigurationCommand
    {
        /// <summary>
        /// Gets or sets the controller identifier.
        /// ControllerId set the id controller of the table Controllers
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
        /// Gets or sets the service configuration.
        /// List of services which are running in the resource storage device
        /// </summary>
        /// <value>The service configuration.</value>
        public ServiceConfiguration ServiceConfiguration { get; set; }
    }
}
