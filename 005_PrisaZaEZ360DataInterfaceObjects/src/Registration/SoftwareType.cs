/*
 * Software type by id, name and display name, with audit fields.
 */
using PrisaZa.EZ360DataInterface.Objects.Registration.TableTypes;
using System;

namespace PrisaZa.EZ360DataInterface.Objects.Registration
{
    public class SoftwareType
    {
        /// <summary>
        /// Marked obsolete with the error flag set, so any compiled use of Id fails to build; it
        /// only forwards SoftwareTypeID.
        /// </summary>
        [Obsolete("Id is deprecated, please use SoftwareTypeID instead", true)]
        public long Id { get => this.SoftwareTypeID; }

        public long SoftwareTypeID { get; set; }
        public string Name { get; set; }
        public string DisplayAs { get; set; }
        public DateTime CreatedOn { get; set; }
        public long CreatedBy { get; set; }
        public DateTime? ModifiedOn { get; set; }
        public long? ModifiedBy { get; set; }
    }
}
