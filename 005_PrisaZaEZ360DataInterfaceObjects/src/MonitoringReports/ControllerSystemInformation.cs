/*
 * Hardware and system details for one controller at a location, such as operating system,
 * processor, GPU, RAM, host name, time zone and image version.
 */
namespace PrisaZa.EZ360DataInterface.Objects.MonitoringReports
{
    public class ControllerSystemInformation
    {

        public long LocationId { get; set; }
        public long ControllerId { get; set; }
        public string OperatingSystem { get; set; }
        public string SystemArchitecture { get; set; }
        public string Processor { get; set; }
        public string GPU { get; set; }
        public long RAM { get; set; }
        public string HostName { get; set; }
        public string Timezone { get; set; }
        public string ImageVersion { get; set; }
    }

}
