/*
 * Holds a camera configuration type: an optional ID, an internal name, a display text and nullable
 * audit fields.
 */
using System;

namespace PrisaZa.EZ360DataInterface.Objects.Registration
{
    /// <summary>Camera Configuration Type settings object</summary>
    public class CameraConfigurationType
    {
        /// <summary>
        /// Nullable, so an instance can exist without a key.
        /// </summary>
        public Nullable<long> ConfigurationTypeID { get; set; }

        public string Name { get; set; }

        public string DisplayAs { get; set; }

        public Nullable<DateTime> CreatedOn { get; set; }

        public Nullable<long> CreatedBy { get; set; }

        public Nullable<DateTime> ModifiedOn { get; set; }

        public Nullable<long> ModifiedBy { get; set; }
    }
}
