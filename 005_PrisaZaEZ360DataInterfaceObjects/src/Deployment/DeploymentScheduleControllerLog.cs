/*
 * Log entry that records a status ID, timestamp, message and exception text against one schedule
 * and controller pair.
 */
using System;

namespace PrisaZa.EZ360DataInterface.Objects.Deployment
{
    public class DeploymentScheduleControllerLog
    {
        public long ScheduleId { get; set; }
        public long ControllerId { get; set; }
        public long StatusId { get; set; }
        public DateTime LogDate { get; set; }
        public string Message { get; set; }
        public string Exception { get; set; }
    }
}
