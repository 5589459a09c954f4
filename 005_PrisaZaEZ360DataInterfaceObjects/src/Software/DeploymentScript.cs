/*
 * Holds one deployment script: its ID, name, tool and script type keys, and command text.
 */
namespace PrisaZa.EZ360DataInterface.Objects.Software
{
    public class DeploymentScript
    {
        public long ScriptID { get; set; }
        public string Name { get; set; }
        public long ToolID { get; set; }
        public long ScriptTypeID { get; set; }
        public string Command { get; set; }
    }
}
