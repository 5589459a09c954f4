using System.IO;
using Newtonsoft.Json.Linq;
using PrisaZa.BriteFen.Configurations;
using PrisaZa.BriteFen.Objects.Configurations;
using PrisaZa.BriteFen.Objects.Parsers;
using Xunit;

namespace PrisaZa.ModelTests
{
    /// <summary>
    /// The configuration job as the configuration module runs it: load configuration.json beside
    /// the program, Verify, save a repaired file back, keep configuration.bak, and fall back to the
    /// backup when the file cannot be read.
    /// </summary>
    public class ConfigurationTests
    {
        private static readonly string Dir = Path.GetDirectoryName(typeof(ConfigManager).Assembly.Location);
        private static string ConfigPath => Path.Combine(Dir, ConfigFile.CONFIGURATION_FILE_NAME);
        private static string BackupPath => Path.Combine(Dir, ConfigFile.CONFIGURATION_BACKUP_FILE_NAME);

        private const string HandMade = @"{
  ""ProcessID"": 0,
  ""ParserType"": ""UNKNOWN"",
  ""ObjectsConnectionString"": ""Data Source=127.0.0.1,14330;Initial Catalog=EZ360Objects;User ID=sa;Password=stub;Encrypt=false"",
  ""Rows"": 0
}";

        [Fact]
        public void LoadVerifySaveAndBackup()
        {
            File.WriteAllText(ConfigPath, HandMade);

            var config = ConfigManager.GetPreParserConfiguration();
            // ProcessID 0 gets a time-based id that is written back at once.
            Assert.NotEqual(0, config.ProcessID);
            Assert.Equal(config.ProcessID, (long)JObject.Parse(File.ReadAllText(ConfigPath))["ProcessID"]);

            Assert.True(ConfigManager.Verify(config));
            ConfigManager.Save(config, ConfigFile.CONFIGURATION_FILE_NAME);
            ConfigManager.Save(config, ConfigFile.CONFIGURATION_BACKUP_FILE_NAME);

            var saved = JObject.Parse(File.ReadAllText(ConfigPath));
            Assert.Equal("SICOM", (string)saved["ParserType"]);
            Assert.Equal(500, (int)saved["Rows"]);
            Assert.Equal("Service", (string)saved["HubName"]);
            Assert.Equal(config.ObjectsConnectionString, (string)saved["ObjectsConnectionString"]);

            // A second load of the repaired file needs no repair.
            Assert.False(ConfigManager.Verify(ConfigManager.GetPreParserConfiguration()));

            // The file is broken: reading it fails and the backup gives the last good configuration.
            File.WriteAllText(ConfigPath, "{ not json");
            Assert.ThrowsAny<System.Exception>(() => ConfigManager.GetPreParserConfiguration());
            var restored = ConfigManager.Load<PreParserConfiguration>(ConfigFile.CONFIGURATION_BACKUP_FILE_NAME);
            Assert.Equal(config.ProcessID, restored.ProcessID);
            Assert.Equal(ParserType.SICOM, restored.ParserType);
            Assert.Equal(500, restored.Rows);

            File.Delete(ConfigPath);
            File.Delete(BackupPath);
        }
    }
}
