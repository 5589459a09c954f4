/*
 * A SoftwareLog entry that also records the package ID it concerns.
 */
namespace PrisaZa.EZ360DataInterface.Objects.Software
{
    public class SoftwareInstallationLog : SoftwareLog
    {
        public long PackageID { get; set; }
    }
}
