using System;

namespace PrisaZa.EZ360DataInterface.Objects.Registration.TableTypes
{
    /// <summary>
    /// Organization table row; a null OrganizationID marks a new organization.
    /// </summary>
    public class OrganizationDatabaseModel
    {
        public long? OrganizationID { get; set; }
        public string Prefix { get; set; }
        public string Name { get; set; }
        public string DisplayAs { get; set; }
        public long? CustomerSegmentID { get; set; }

        /// <summary>
        /// Edge Server provided ID for synchronization purpose
        /// </summary>
        public long? SynchronizationID { get; set; }
        /// <summary>
        /// Indicates if <see cref="Organization"/> was synchronized with Edge Server
        /// </summary>
        public bool IsSynchronized { get; set; }
        public char? Status { get; set; }

        public DateTime? CreatedOn { get; set; }
        public long? CreatedBy { get; set; }
        public DateTime? ModifiedOn { get; set; }
        public long? ModifiedBy { get; set; }
    }
}
