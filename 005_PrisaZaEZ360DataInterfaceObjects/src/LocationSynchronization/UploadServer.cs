/*
 * Upload target definition. It holds a type ID, a service URL, a region endpoint and a bucket
 * name, the user key and password used to reach it, and audit fields.
 */
using System;

namespace PrisaZa.EZ360DataInterface.Objects.LocationSynchronization
{
    public class UploadServer
    {
        public long? UploadServerId { get; set; }
        public string Name { get; set; }        
        public long UploadServerType { get; set; }
        public string DisplayAs { get; set; }
        public string ServiceURL { get; set; }
        public string RegionEndpoint { get; set; }
        public string BucketName { get; set; }
        public string UserKey { get; set; }
        public string Password { get; set; }
        public DateTime CreatedOn { get; set; }
        public long? CreatedBy { get; set; }
        public DateTime? ModifiedOn { get; set; }
        public long? ModfiedBy { get; set; }
    }
}
