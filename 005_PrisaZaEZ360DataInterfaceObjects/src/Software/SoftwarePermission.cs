/*
 * Holds one software permission entry for a service. It can be narrowed to a package, whose
 * version is plain text, and it has allow and deny schedule flags.
 */
namespace PrisaZa.EZ360DataInterface.Objects.Software
{
    public class SoftwarePermission
    {
        public long ServiceID { get; set; }
        public string ServiceName { get; set; }
        public long TypeOrder { get; set; }

        public long? PackageID { get; set; }
        public string PackageName { get; set; }
        public string PackageVersion { get; set; }

        public bool AllowSchedule { get; set; }
        public bool DenySchedule { get; set; }
    }
}
