using PrisaZa.EZ360DataInterface.Objects.LocationSynchronization;

namespace PrisaZa.EZ360DataInterface.Objects.Commands.LocationSynchronization
{
    /// <summary>
    /// This command updates database
    /// </summary>
    public class SynchronizeLocationDevicesCommand
    {
        /// <summary>
        /// Gets or sets the devices.
        /// List of device become corresponding to the equipment in the store with data such as serial number model etc
        /// </summary>
        /// <value>The devices.</value>
        public Device[] Devices { get; set; }
        /// <summary>
        /// Gets or sets the controller identifier.
        /// ControllerId get the identifier of the storage device corresponding to the resource
        /// </summary>
        /// <value>The controller identifier.</value>
        public long ControllerId { get; set; }
    }
}
