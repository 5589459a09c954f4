/*
 * Describes the software setup of one controller: its identity, its location, an optional schedule
 * and software level, and lists of installation packages and deployment scripts.
 */
using System;
using System.Collections.Generic;

namespace PrisaZa.EZ360DataInterface.Objects.Software
{
    public class ControllerSoftware
    {
        public long ControllerID { get; set; }
        public Guid ControllerGuid { get; set; }
        public string ControllerName { get; set; }

        public long LocationID { get; set; }
        public Guid LocationGuid { get; set; }
        public string LocationName { get; set; }

        public long? ScheduleID { get; set; }
        public long? SoftwareLevelID { get; set; }
        public string SoftwareLevelName { get; set; }
        /// <summary>
        /// Neither list is initialized here, so both are null until they are assigned.
        /// </summary>
        public IList<SoftwarePackage> InstallationPackages { get; set; }
        public IList<DeploymentScript> DeploymentScripts { get; set; }
    }
}
