/*
 * Holds one camera's entry in an offsite-storage definition: a retention period as text, an
 * optional expiration date, and month, week and day counts.
 */
using System;

namespace PrisaZa.EZ360DataInterface.Objects.VideoArchive
{
    public class OssCameraDefinition
    {
        public long DefinitionCameraId { get; set; }
        public long DefinitionId { get; set; }
        public int CameraNumber { get; set; }
        public string RetentionPeriod { get; set; }
        public DateTime? ExpirationDate { get; set; }
        public int MonthsCount { get; set; }
        public int WeeksCount { get; set; }
        public int DaysCount { get; set; }
        public DateTime CreatedOn { get; set; }
    }
}
