/*
 * Customer segment with id, name and display name plus nullable audit fields; Location and
 * Organization each carry one of these.
 */
using PrisaZa.EZ360DataInterface.Objects.Registration.TableTypes;
using System;

namespace PrisaZa.EZ360DataInterface.Objects.Registration
{
    public class CustomerSegment
    {
        public long? CustomerSegmentID { get; set; }
        public string Name { get; set; }
        public string DisplayAs { get; set; }

        public DateTime? CreatedOn { get; set; }
        public long? CreatedBy { get; set; }
        public DateTime? ModifiedOn { get; set; }
        public long? ModifiedBy { get; set; }
    }
}
