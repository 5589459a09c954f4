/*
 * Gives the service one shared settings instance whose ServiceName comes from the application
 * configuration, or from the declared default when none is set.
 */
namespace PrisaZa.EZ360Parser.PreParserService.Properties
{
    /// <summary>
    /// Application settings; the service name is the one ProjectInstaller registers.
    /// </summary>
    internal sealed class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized wraps the instance so that threads can share it.
        /// </summary>
        private static Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        [global::System.Configuration.ApplicationScopedSetting()]
        [global::System.Configuration.DefaultSettingValue("EZ360PreParser")]
        public string ServiceName
        {
            get { return (string)this["ServiceName"]; }
        }
    }
}
