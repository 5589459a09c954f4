/*
 * Loads the pre-parser configuration with retries and a backup fallback. The primary configuration
 * is requested up to five times, with a 30-second wait after each failed attempt. After a
 * successful load, the configuration is copied to configuration.bak. After total failure,
 * configuration.bak is loaded and written back over configuration.json. Subscribers of the event
 * module are notified only when a load succeeds, and GetConfiguration returns null until one has.
 */
using PrisaZa.BriteFen.Configurations;
using PrisaZa.BriteFen.Objects;
using PrisaZa.BriteFen.Objects.Configurations;
using PrisaZa.BriteFen.Objects.Logging.Abstraction;
using System;
using System.Threading;
namespace PrisaZa.EZ360Parser.PreParser.Modules
{
    /// <summary>
    /// Component for configuration controll.
    /// </summary>
    internal class ConfigurationModule
    {
        private const string ModuleName = "CONFIG";
        private const int MaxLoadAttempts = 5;
        /// <summary>
        /// Milliseconds: five failed attempts sleep 5 × 30000 ms, so 150 s pass before the backup
        /// is tried.
        /// </summary>
        private const int LoadDelay = 30000;
        private readonly ILogging _logger;
        private PreParserConfiguration _configuration;
        private EventModule _eventModule;
        
        /// <summary>
        /// Construct configuration module.
        /// </summary>
        public ConfigurationModule()
        {
            _logger = new ModuleLogger(ModuleName);
            _eventModule = EventModule.GetInstance();
        }

        /// <summary>
        /// Is configuration loaded.
        /// </summary>
        public bool ConfigurationIsLoaded => _configuration != null;

        /// <summary>
        /// Get configration.
        /// </summary>
        public PreParserConfiguration GetConfiguration => _configuration;

        /// <summary>
        /// Load configuration.
        /// </summary>
        public bool LoadConfiguration()
        {
            _logger.Information("Load configuration.");
            bool result = false;
            int count = 0;
            // Load configuration.
            while (!result && count < MaxLoadAttempts)
            {
                count++;
                _logger.Information($"Loading configuration, loop={count}.");
                try
                {
                    // The field is assigned before Verify and Save run, so an exception in them
                    // still leaves this value in place while the attempt counts as failed.
                    _configuration = ConfigManager.GetPreParserConfiguration();
                    // When Verify returns true, the configuration is written back to
                    // configuration.json before the attempt is counted as successful.
                    if (ConfigManager.Verify(_configuration))
                    {
                        _logger.Warning("Configuration file has been changed.");
                        ConfigManager.Save(_configuration, "configuration.json");
                        _logger.Information("Configuration file has been updated.");
                    }
                    result = true;
                    _logger.Information("Configuration file loaded.");
                }
                catch (Exception e)
                {
                    _logger.Warning($"Can't read configuration from file: configuration.json: {e.Message}");
                    // The wait also follows the fifth failure, just before the backup path starts.
                    Thread.Sleep(LoadDelay);
                }
            }
            // Create backup configuration.
            if (result)
            {
                try
                {
                    // The backup is refreshed only from a successfully loaded primary, and a
                    // failed write does not change the result.
                    ConfigManager.Save(_configuration, "configuration.bak");
                    _logger.Information($"Configuration file backup has been created.");
                }
                catch (Exception)
                {
                    _logger.Warning("Can't write backup configuration file: configuration.bak.");
                }
            }
            // Load backup configuration.
            else
            {
                _logger.Information($"Loading backup configuration file.");
                try
                {
                    // The backup is read once, with no retry or delay.
                    _configuration = ConfigManager.Load<PreParserConfiguration>("configuration.bak");
                    result = true;
                    _logger.Information($"Backup configuration file loaded.");
                }
                catch (Exception)
                {
                    _logger.Warning("Can't read backup configuration from file: configuration.bak.");
                }
                if (result)
                {
                    try
                    {
                        // Restores the primary file from the backup, and a failed write here
                        // leaves the result true.
                        ConfigManager.Save(_configuration, "configuration.json");
                        _logger.Information($"Configuration file has been saved (from backup).");
                    }
                    catch (Exception)
                    {
                        _logger.Warning("Can't write configuration file (from backup): configuration.json.");
                    }
                }
            }
            _logger.Information($"Load configuration: result={result}, loops={count}.");
            if (result)
            {
                // Fires with either the primary or the backup configuration, whichever loaded.
                _eventModule.OnConfigurationLoaded(_configuration);
            }
            return result;
        }

    }
}
