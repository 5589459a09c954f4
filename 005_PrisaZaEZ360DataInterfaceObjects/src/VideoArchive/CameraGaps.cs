/*
 * Records a time span for one camera of a controller. The constructor is the only one, so every
 * instance needs all four values.
 */
using System;

namespace PrisaZa.EZ360DataInterface.Objects.VideoArchive
{
    public class CameraGaps
    {
        public long ControllerID { get; set; }
        public long CameraNumber { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }

        /// <summary>
        /// The values are stored as given; nothing checks that StartTime precedes EndTime.
        /// </summary>
        public CameraGaps(long controllerId, long cameraNumber, DateTime startTime, DateTime endTime)
        {
            this.ControllerID = controllerId;
            this.CameraNumber = cameraNumber;
            this.StartTime = startTime;
            this.EndTime = endTime;
        }
    }
}
