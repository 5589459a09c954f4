/*
 * Links one controller to a software type by id and name, with optional location and record ids
 * and audit fields.
 */
using System;

namespace PrisaZa.EZ360DataInterface.Objects.Registration
{
    public class ControllerSoftwareTypes
    {
        public long? ControllerSoftwareTypeID { get; set; }
        public long? LocationID { get; set; }
        /// <summary>
        /// ControllerID is the only id here that is not nullable, so it reads zero when unset.
        /// </summary>
        public long ControllerID { get; set; }

        

        public long? SoftwareTypeID { get; set; }
        public string SoftwareTypeName { get; set; }

        public DateTime? CreatedOn { get; set; }
        public long? CreatedBy { get; set; }
        public DateTime? ModifiedOn { get; set; }
        public long? ModifiedBy { get; set; }
    }
}
