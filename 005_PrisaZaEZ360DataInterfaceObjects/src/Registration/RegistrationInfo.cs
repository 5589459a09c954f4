/*
 * Registration details for one controller: code, phone number, hardware marker, local and external
 * IP, host and machine names, optional coordinates and audit fields.
 */
using System;

namespace PrisaZa.EZ360DataInterface.Objects.Registration
{
    public class RegistrationInfo
    {
        public long? LocationID { get; set; }
        public long? ControllerID { get; set; }
        public string Code { get; set; }
        public string PhoneNumber { get; set; }
        public string HardwareMarker { get; set; }

        public string LocalIP { get; set; }
        public string ExternalIP { get; set; }

        public string HostName { get; set; }
        public string MachineName { get; set; }

        /// <summary>
        /// Longitude and Latitude are nullable floats, so either may be absent.
        /// </summary>
        public float? Longitude { get; set; }
        public float? Latitude { get; set; }

        public DateTime? CreatedOn { get; set; }
        public long? CreatedBy { get; set; }
        public DateTime? ModifiedOn { get; set; }
        public long? ModifiedBy { get; set; }
    }
}
