/*
 * A SoftwareLog entry that also records the deployment script it concerns.
 */
namespace PrisaZa.EZ360DataInterface.Objects.Software
{
    public class DeploymentScriptLog : SoftwareLog
    {
        public long ScriptID { get; set; }
    }
}
