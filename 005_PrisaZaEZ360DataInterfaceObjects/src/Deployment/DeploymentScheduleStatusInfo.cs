/*
 * Pairs a schedule ID with its current deployment status value.
 */
namespace PrisaZa.EZ360DataInterface.Objects.Deployment
{
    public class DeploymentScheduleStatusInfo
    {
        public long ScheduleID { get; set; }
        public DeploymentScheduleStatus Status { get; set; }
    }
}
