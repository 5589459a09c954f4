/*
 * Definition scoped to a location and controller. It sets a time-of-day window, an upload server
 * and a camera limit, and lists its cameras. Each camera row points back through DefinitionId and
 * carries its own priority, retention period and quality or overlay flags.
 */
using System;

namespace PrisaZa.EZ360DataInterface.Objects.LocationSynchronization
{
    public class OSSDefinition
    {
        public long? DefinitionId { get; set; }
        public long LocationId { get; set; }
        public long ControllerId { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Nullable time spans, so a definition can leave either end of the window unset.
        /// </summary>
        public TimeSpan? TimeFrom { get; set; }
        public TimeSpan? TimeTo { get; set; }
        public long? UploadServerId { get; set; }
        /// <summary>
        /// Stored as a byte, so the limit can only range from 0 to 255.
        /// </summary>
        public byte? CamerasLimit { get; set; }
        public bool? IsEnabled { get; set; }
        public Guid? RecordId { get; set; }
        public DateTime CreatedOn { get; set; }
        public long CreatedBy { get; set; }
        public DateTime? ModifiedOn { get; set; }
        public long? ModifiedBy { get; set; }
        public OSSDefinitionCamera[] Cameras { get; set; }
    }

    public class OSSDefinitionCamera
    {
        public long? DefinitionCameraId { get; set; }
        public long DefinitionId { get; set; }
        public byte? Priority { get; set; }
        public long CameraId { get; set; }
        public short CameraNumber { get; set; }
        public long? RetentionPeriodId { get; set; }
        public bool? TextOverlayEnabled { get; set; }
        public bool? NormalQualityEnabled { get; set; }
        public bool? HighQualityEnabled { get; set; }
        public DateTime CreatedOn { get; set; }
        public long CreatedBy { get; set; }
        public long? ModifiedBy { get; set; }
        public DateTime? ModifiedOn { get; set; }
    }
}
