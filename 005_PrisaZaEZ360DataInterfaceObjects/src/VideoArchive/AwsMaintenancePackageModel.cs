/*
 * Holds one download package for a controller: a record GUID, an object key, a download link with
 * its expiration time, and a creation time.
 */
using System;

namespace PrisaZa.EZ360DataInterface.Objects.VideoArchive
{
    public class AwsMaintenancePackageModel
    {
        public long DownloadPackageId { get; set; }
        public long ControllerId { get; set; }
        public Guid RecordId { get; set; }
        public string ObjectKey { get; set; }
        public string DownloadLink { get; set; }
        public DateTime DownloadLinkExpirationDate { get; set; }
        public DateTime CreatedOn { get; set; }
    }
}
