using System;

namespace PrisaZa.EZ360DataInterface.Objects.LocationSynchronization
{
    /// <summary>
    /// Helper class which holds basic information about an application
    /// </summary>
    public class ApplicationInformation
    {
        /// <summary>
        /// ApplicationID from table Apps
        /// </summary>
        public long ApplicationId { get; set; }
        /// <summary>
        /// Location that the controller belongs to.
        /// </summary>
        public long LocationId { get; set; }
        /// <summary>
        /// Controller Computer ID
        /// </summary>
        public long ControllerId { get; set; }
        /// <summary>
        /// Application Name from table Apps
        /// </summary>
        public String Name { get; set; }
        /// <summary>
        /// Path where Application is deployed
        /// </summary>
        public String Fullpath { get; set; }
        /// <summary>
        /// Last Run time of the application
        /// </summary>
        public DateTime? ValidTo { get; set; }
    }
}
