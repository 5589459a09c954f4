using PrisaZa.EZ360DataInterface.Objects.LocationSynchronization;

namespace PrisaZa.EZ360DataInterface.Objects.Commands.LocationSynchronization
{
    /// <summary>
    /// This command sends and update the cameras in the database
    /// </summary>
    public class SynchronizeLocationCamerasCommand
    {
        /// <summary>
        /// Gets or sets the controller identifier.
        /// StoreId get the id controller of the table Controllers
        /// </summary>
        /// <value>The controller identifier.</value>
        public long ControllerId { get; set; }
        /// <summary>
        /// Gets or sets the device cameras.
        /// List of cameras on the device
        /// </summary>
        /// <value>The device cameras.</value>
        public DeviceCamera[] DeviceCameras { get; set; }
    }
}
