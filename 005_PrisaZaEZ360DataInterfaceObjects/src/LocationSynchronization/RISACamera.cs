/*
 * Links a request to one camera by ID and camera number, with audit fields.
 */
using System;

namespace PrisaZa.EZ360DataInterface.Objects.LocationSynchronization
{
    public class RISACamera
    {
        public long RequestCameraId { get; set; }
        public long RequestId { get; set; }
        public long CameraId { get; set; }
        public short CameraNumber { get; set; }
        public DateTime CreatedOn { get; set; }
        public long CreatedBy { get; set; }
        public DateTime? ModifiedOn { get; set; }
        public long? ModifiedBy { get; set; }
    }

    /// <summary>
    /// Adds a display name and description, plus download and upload fields, tracked separately for
    /// each camera.
    /// </summary>
    public class RISAExtendedCamera : RISACamera
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public bool? DownloadAvailable { get; set; }
        public short UploadProgress { get; set; }
        public int? StatusId { get; set; }
        public string ObjectKey { get; set; }
        public string DownloadLink { get; set; }
    }
}
