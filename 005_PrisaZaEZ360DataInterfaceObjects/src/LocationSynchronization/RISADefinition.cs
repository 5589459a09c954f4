/*
 * Shared fields for a request: its location and controller, a file name, a date range, an upload
 * server and a record GUID, plus audit fields. The two subclasses differ in where upload state
 * lives and in which camera type they list.
 */
using System;

namespace PrisaZa.EZ360DataInterface.Objects.LocationSynchronization
{
    public abstract class RISADefinition
    {
        public long RequestId { get; set; }
        public long? LocationId { get; set; }
        public long? ControllerId { get; set; }
        public string FileName { get; set; }
        public string Description { get; set; }
        public DateTime DateFrom { get; set; }
        public DateTime DateTo { get; set; }
        public long? UploadServerID { get; set; }
        public Guid? RecordID { get; set; }
        public DateTime CreatedOn { get; set; }
        public long CreatedBy { get; set; }
        public DateTime? ModifiedOn { get; set; }
        public long? ModifiedBy { get; set; }
    }

    /// <summary>
    /// Keeps the mail, download and upload-progress fields on the request itself and lists plain
    /// camera links.
    /// </summary>
    public class RISARequest : RISADefinition
    {
        public bool MailDeliverable { get; set; }
        public string Address { get; set; }
        public bool DownloadAvailable { get; set; }
        public int? StatusId { get; set; }
        public string ObjectKey { get; set; }
        public short UploadProgress { get; set; }
        public string DownloadLink { get; set; }
        public RISACamera[] Cameras { get; set; }
    }

    /// <summary>
    /// Lists extended cameras instead, each carrying its own download and upload fields.
    /// </summary>
    public class RISAExtendedRequest : RISADefinition
    {
        public RISAExtendedCamera[] Cameras { get; set; }
    }
}
