using PrisaZa.EZ360DataInterface.Objects.Registration.TableTypes;
using System.Collections.Generic;

namespace PrisaZa.EZ360DataInterface.Objects.Registration
{
    /// <summary>
    /// One controller with everything tied to it; each member may be null.
    /// </summary>
    public class ControllerInstance
    {
        public Location Location { get; set; }
        public Controller Controller { get; set; }

        /// <summary>
        /// Registration information about the Controller
        /// </summary>
        public RegistrationInfo Registration { get; set; }

        /// <summary>
        /// Management details about the Controller
        /// </summary>
        public ControllerManagementDetails ManagementDetails { get; set; }

        /// <summary>
        /// List of Software types
        /// </summary>
        public ControllerSoftwareTypes InstallerParameters { get; set; }

        /// <summary>
        /// List of connected cameras of the Controller
        /// </summary>
        public Camera[] Cameras { get; set; }

        /// <summary>
        /// List of registers (POSs) of the Controller
        /// </summary>
        public Register[] Registers { get; set; }

        /// <summary>
        /// List of sensors of the Controller
        /// </summary>
        public Sensor[] Sensors { get; set; }

        /// <summary>
        /// List of organizations assigned with the Controller
        /// </summary>
        public Organization[] Organizations { get; set; }
    }
}
