using PrisaZa.EZ360DataInterface.Objects.LocationSynchronization;
using System.Collections.Generic;

namespace PrisaZa.EZ360DataInterface.Objects.Commands.LocationSynchronization
{
    /// <summary>
    /// Este comando de sincroniza con la base de datos
    /// </summary>
    public class SynchronizeControllerApplicationsCommand
    {
        /// <summary>
        /// Gets or sets the controller identifier.
        /// StoreId set the id controller of the table Controllers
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
        /// Gets or sets the applications information.
        /// List of the applications information
        /// </summary>
        /// <value>The applications information.</value>
        public List<ApplicationInformation> ApplicationsInformation { get; set; }
    }
}
