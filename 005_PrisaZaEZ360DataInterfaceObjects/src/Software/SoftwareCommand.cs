/*
 * Describes one tool invocation: the tool, its parameters, an execution order, its arguments and a
 * setup flag.
 */
namespace PrisaZa.EZ360DataInterface.Objects.Software
{
    public class SoftwareCommand
    {
        public long ToolID { get; set; }
        public string ToolName { get; set; }
        public string ToolParameters { get; set; }

        public int ExecutionOrder { get; set; }
        public string ExecutionArguments { get; set; }
        public bool Setup { get; set; }
    }
}
