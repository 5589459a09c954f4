/*
 * Remote management details for one controller at a location, held as plain properties for several
 * remote access tools, along with a synchronization flag and audit fields.
 */
using System;

namespace PrisaZa.EZ360DataInterface.Objects.Registration
{
    public class ControllerManagementDetails
    {
        public long? ControllerDetailID { get; set; }
        public long LocationID { get; set; }
        public long ControllerID { get; set; }
        public int? TeamviewerNumber { get; set; }
        public string TeamviewerPassword { get; set; }
        public string OpenVPNAddress { get; set; }
        public string OpenVPNHostname { get; set; }
        public string LogmeinIdentifier { get; set; }
        /// <summary>
        /// IsSynchronized is a plain bool, so it defaults to false on a new instance.
        /// </summary>
        public bool IsSynchronized { get; set; }
        public DateTime? CreatedOn { get; set; }
        public long? CreatedBy { get; set; }
        public DateTime? ModifiedOn { get; set; }
        public long? ModifiedBy { get; set; }

    }
}
