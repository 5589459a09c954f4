/*
 * Holds one flat record that joins an offsite-storage definition with one of its cameras. It has
 * the definition fields of OssControllerDefinition plus the camera fields of OssCameraDefinition.
 * CameraCreatedOn keeps the camera's creation time apart from the definition's CreatedOn.
 */
using System;

namespace PrisaZa.EZ360DataInterface.Objects.VideoArchive
{
    public class OssDefinition
    {
        public long DefinitionId { get; set; }
        public long LocationId { get; set; }
        public long ControllerId { get; set; }
        public string DefinitionName { get; set; }
        public long UploadServerId { get; set; }
        public Guid RecordId { get; set; }
        public long DefinitionCameraId { get; set; }
        public int CameraNumber { get; set; }
        public string RetentionPeriod { get; set; }
        public DateTime? ExpirationDate { get; set; }
        public int MonthsCount { get; set; }
        public int WeeksCount { get; set; }
        public int DaysCount { get; set; }
        public string TimezoneName { get; set; }
        public DateTime? LocalTime { get; set; }
        public DateTime CreatedOn { get; set; }
        public DateTime CameraCreatedOn { get; set; }
    }
}
