/*
 * Describes one package of a service: its keys and names, a SoftwareVersion, and the resource
 * files and commands it lists. Both lists start as null.
 */
using System.Collections.Generic;

namespace PrisaZa.EZ360DataInterface.Objects.Software
{
    public class SoftwarePackage
    {
        public long ServiceID { get; set; }
        public string ServiceName { get; set; }

        public long PackageID { get; set; }
        public string PackageName { get; set; }
        public SoftwareVersion PackageVersion { get; set; }

        public IList<SoftwareResource> Resources { get; set; }
        public IList<SoftwareCommand> Commands { get; set; }
    }
}
