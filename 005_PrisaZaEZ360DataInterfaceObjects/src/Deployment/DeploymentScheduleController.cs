/*
 * Pairs a scheduled deployment with one controller at one location. It carries the controller's
 * interface URL, the schedule date and the software type that the schedule covers.
 */
using System;

namespace PrisaZa.EZ360DataInterface.Objects.Deployment
{
    public class DeploymentScheduleController
    {
        public long LocationID { get; set; }
        public long ControllerID { get; set; }
        public string ControllerInterfaceURL { get; set; }
        public long ScheduleID { get; set; }
        public DateTime ScheduleDate { get; set; }
        public string SoftwareType { get; set; }
    }
}
