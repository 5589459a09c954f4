/*
 * Snapshot of one controller drive at RecordDate: its name, type, total size and free space, plus
 * nullable sizes for three folder groups.
 */
using System;

namespace PrisaZa.EZ360DataInterface.Objects.MonitoringReports
{
    public class ControllerDrives
    {
        public String Name { get; set; }
        public string DriveType { get; set; }

        //Data properties for ControllerDrives.Raw table:
        public DateTimeOffset RecordDate { get; set; }
        public long TotalSize { get; set; }
        public long FreeSpace { get; set; }


        //Datapoints for FoldersDistribution
        public long? DbCameraSize { get; set; }
        public long? AviSize { get; set; }
        public long? EzvideoPlayerMoviesSize { get; set; }

      
    }
}
