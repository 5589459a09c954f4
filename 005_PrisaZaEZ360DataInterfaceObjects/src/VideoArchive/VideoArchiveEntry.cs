/*
 * Holds one video archive file record: IDs for the file, system, location and controller, a camera
 * ID, status, size, type, record GUID, name, description, time range, storage link and upload
 * location.
 */
using System;

namespace PrisaZa.EZ360DataInterface.Objects.VideoArchive
{
    public class VideoArchiveEntry
    {
        public Nullable<long> VideoArchiveID { get; set; }

        public Nullable<long> SystemID { get; set; }

        public Nullable<long> LocationID { get; set; }

        public Nullable<long> ControllerID { get; set; }

        /// <summary>
        /// A string here, while the other video classes use numeric camera numbers.
        /// </summary>
        public String CameraID { get; set; }

        public Nullable<int> FileStatus { get; set; }

        public Nullable<long> FileSize { get; set; }

        public String FileType { get; set; }

        public Nullable<Guid> RecordID { get; set; }

        public String FileName { get; set; }

        public String Description { get; set; }

        public Nullable<DateTime> VideoStartTime { get; set; }

        public Nullable<DateTime> VideoEndTime { get; set; }

        public Nullable<DateTime> CreatedOn { get; set; }

        public Nullable<long> CreatedBy { get; set; }

        /// <summary>
        /// Nullable, so the value can be unknown as well as true or false.
        /// </summary>
        public Nullable<bool> IsMultiCamera { get; set; }

        public string StorageLink { get; set; }

        public long? UploadLocationID { get; set; }
    }
}
