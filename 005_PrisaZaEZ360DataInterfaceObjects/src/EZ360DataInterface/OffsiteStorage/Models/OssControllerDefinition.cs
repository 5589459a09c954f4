/*
 * Groups one controller's offsite-storage definition with its per-camera definitions. The
 * definition, location, upload server and time zone fields appear once here, while OssDefinition
 * repeats them on each camera record.
 */
using PrisaZa.EZ360DataInterface.Objects.VideoArchive;
using System;
using System.Collections.Generic;

namespace EZ360DataInterface.OffsiteStorage.Models
{
    public class OssControllerDefinition
    {
        public long DefinitionId { get; set; }
        public long LocationId { get; set; }
        public long ControllerId { get; set; }
        public string DefinitionName { get; set; }
        public long UploadServerId { get; set; }
        public Guid RecordId { get; set; }
        public string TimezoneName { get; set; }
        public DateTime? LocalTime { get; set; }
        public DateTime CreatedOn { get; set; }
        /// <summary>
        /// Cameras has no initializer, so it is null until it is assigned.
        /// </summary>
        public List<OssCameraDefinition> Cameras { get; set; }
    }
}
