/*
 * Describes a search over stored video: one location and controller, a set of camera numbers and a
 * date range. CameraNumbers starts as null.
 */
using System;

namespace PrisaZa.EZ360DataInterface.Objects.VideoArchive
{
    public class OffsiteStorageSearch
    {
        public int LocationId { get; set; }
        public int ControllerId { get; set; }
        public int[] CameraNumbers { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
    }
}
