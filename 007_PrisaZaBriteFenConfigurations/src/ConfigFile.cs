/*
 * Central list of the file names the configuration code reads and writes. The three Resources
 * entries are relative paths, built with Path.Combine so the separator matches the platform.
 */
using System.IO;

namespace PrisaZa.BriteFen.Configurations
{
    public static class ConfigFile
    {
        public const string CONFIGURATION_FILE_NAME = "configuration.json";
        public const string CONFIGURATION_BACKUP_FILE_NAME = "configuration.bak";
        public const string CONNECTIONS_FILE_NAME = "connections.json";
        public static readonly string PAR_REGEX_PATTERNS_FILE_NAME = Path.Combine("Resources", "par.tokens.json");
        public static readonly string KWI_COUPONS_FILE = Path.Combine("Resources", "kwi.coupons.json");
        public static readonly string PREPARSER_RECOGNITION_PATTERNS = Path.Combine("Resources", "autorecognition_patterns.json");
    }
}
