/*
 * Splits version text into four integer parts and joins them back with dots.
 */
using System;

namespace PrisaZa.EZ360DataInterface.Objects.Software
{
    public class SoftwareVersion
    {
        public SoftwareVersion() : this(null)
        {
        }

        public SoftwareVersion(string versionText)
        {
            Version version = null;
            // TryParse fails on null, empty or malformed text, and the fallback new Version() is
            // 0.0 with Build and Revision -1. So the parameterless constructor prints "0.0.-1.-1",
            // and input "1.2" prints "1.2.-1.-1".
            if (!Version.TryParse(versionText, out version))
            {
                version = new Version();
            }

            Revision = version.Revision;
            Build = version.Build;
            Minor = version.Minor;
            Major = version.Major;
        }

        public int Revision { get; set; }
        public int Build { get; set; }
        public int Minor { get; set; }
        public int Major { get; set; }

        public override string ToString()
        {
            return string.Join(".",
              Major,
              Minor,
              Build,
              Revision);
        }
    }
}
