/*
 * Holds a camera model record. Its ID, creator and creation date are non-nullable, while the
 * device type key and the modification fields may be null.
 */
using System;

namespace PrisaZa.EZ360DataInterface.Objects.Registration
{
    /// <summary>Surveling camera datas</summary>
    public class CameraModel
    {
        public long ModelId { get; set; }

        public string Name { get; set; }

        public string DisplayAs { get; set; }

        public Nullable<long> DeviceTypeId { get; set; }

        public long CreatedBy { get; set; }

        public Nullable<long> ModifiedBy { get; set; }

        public DateTime CreatedOn { get; set; }

        public Nullable<DateTime> ModifiedOn { get; set; }
    }
}
