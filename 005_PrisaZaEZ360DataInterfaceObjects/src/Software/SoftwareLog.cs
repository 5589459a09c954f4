/*
 * Base log entry for software work on a controller. It carries an optional schedule, a result
 * code, the installer's name and version, message and exception text, and nullable dates.
 */
using System;

namespace PrisaZa.EZ360DataInterface.Objects.Software
{
    public class SoftwareLog
    {
        public long ControllerID { get; set; }
        public long? ScheduleID { get; set; }
        public InstallationResultCode ErrorCode { get; set; }
        public string InstallerName { get; set; }
        public string InstallerVersion { get; set; }

        public DateTime? LogDate { get; set; }
        public string Message { get; set; }
        public string Exception { get; set; }

        public DateTime? CreatedOn { get; set; }
        public long? CreatedBy { get; set; }
    }
}
