namespace PrisaZa.EZ360Parser.PreParser
{
    using System;
    using System.Threading;
    using global::PrisaZa.BriteFen.Objects;
    using global::PrisaZa.BriteFen.Objects.Communication;
    using global::PrisaZa.BriteFen.Objects.Logging.Abstraction;
    using Modules;

    /// <summary>
    /// Creates the engine's modules and drives them: Initialize loads configuration and repository
    /// and prepares sender, text overlay and camera synchronisation; Start and Stop run the parser.
    /// </summary>
    public class MainProcess : IDisposable
    {
        private const string ModuleName = "MAIN";
        private const int StopPollInterval = 100;

        private readonly ILogging _logger;

        private readonly ConfigurationModule _configurationModule;
        private readonly RepositoryControllerModule _repositoryControllerModule;
        private readonly StatisticsModule _statisticsModule;
        private readonly AutoRecognitionModule _autoRecognitionModule;
        private readonly ParserControllerModule _parserControllerModule;
        private readonly SenderControllerModule _senderControllerModule;
        private readonly TextOverlayModule _textOverlayModule;
        private SynchronizationModule _synchronizationModule;

        public MainProcess()
        {
            _logger = new ModuleLogger(ModuleName);

            EventModule.GetInstance();
            ParserEventModule.GetInstance();

            _configurationModule = new ConfigurationModule();
            _repositoryControllerModule = new RepositoryControllerModule();
            _statisticsModule = new StatisticsModule();
            _autoRecognitionModule = new AutoRecognitionModule(_repositoryControllerModule, _configurationModule);
            _parserControllerModule = new ParserControllerModule(_repositoryControllerModule, _autoRecognitionModule, _configurationModule, _statisticsModule);
            _senderControllerModule = new SenderControllerModule(_repositoryControllerModule, _statisticsModule);
            // Subscribes to the parsers' local text overlay for the life of the process.
            _textOverlayModule = new TextOverlayModule(_repositoryControllerModule);
            _synchronizationModule = new SynchronizationModule(_repositoryControllerModule);
        }

        #region Properties

        public bool IsInitialized => _parserControllerModule.ParserIsInitialized && _senderControllerModule.SenderIsInitialized;

        public bool IsProcessing => _parserControllerModule.ParserIsRunning;

        public Statistics Statistics => _statisticsModule.GetStatistics;

        public string ControlCenterServiceURL => _configurationModule.GetConfiguration?.ControlCenterServiceURL;

        public string HubName => _configurationModule.GetConfiguration?.HubName;

        public int HubReconnectionTries => _configurationModule.GetConfiguration?.HubReconnectionTries ?? 0;

        public int HubReconnectionDelay => _configurationModule.GetConfiguration?.HubReconnectionDelay ?? 0;

        public bool UseWebSocket => _configurationModule.GetConfiguration?.UseWebSocket ?? false;

        #endregion

        #region Public methods

        /// <summary>
        /// Loads configuration and repository (raising ConfigurationLoaded and RepositoryLoaded on
        /// this thread), then creates the sender and starts text overlay and camera
        /// synchronisation.
        /// </summary>
        public bool Initialize()
        {
            _logger.Information("Initializing.");

            if (!_configurationModule.LoadConfiguration())
            {
                _logger.Error("Configuration was not loaded.");
                return false;
            }

            var config = _configurationModule.GetConfiguration;

            // Before any parser event: CreateXMessage reads the configuration through it.
            ParserEventModule.GetInstance().InitializeConfigModule(_configurationModule);

            if (!_repositoryControllerModule.LoadRepository(config))
            {
                _logger.Error("Repository was not loaded.");
                return false;
            }

            _senderControllerModule.CreateSender(config);
            _textOverlayModule.Initialize(config);
            _synchronizationModule.Initialize(config);

            _logger.Information($"Initialized: {IsInitialized}.");

            return IsInitialized;
        }

        /// <summary>
        /// Cleans up and loads everything again on this instance.
        /// </summary>
        public bool Reinitialize()
        {
            _logger.Information("Reinitializing.");

            CleanUp();
            // A cleaned-up synchronisation module cannot restart: its token is cancelled.
            _synchronizationModule = new SynchronizationModule(_repositoryControllerModule);

            return Initialize();
        }

        public bool Start()
        {
            return _parserControllerModule.StartParser();
        }

        /// <summary>
        /// Stops the parser and waits until its loop has ended, then stops the sender.
        /// </summary>
        public void Stop()
        {
            _parserControllerModule.StopParser();

            while (_parserControllerModule.ParserIsRunning)
            {
                Thread.Sleep(StopPollInterval);
            }

            _senderControllerModule.StopSender();
            _statisticsModule.LogStop();
        }

        public void SendTextOverlay(TextOverlayMessageExtended textOverlayMessage)
        {
            _textOverlayModule.SendTextOverlay(textOverlayMessage);
        }

        public void Dispose()
        {
            if (IsProcessing)
            {
                Stop();
            }

            CleanUp();
        }

        #endregion

        #region Private methods

        private void CleanUp()
        {
            _parserControllerModule.CleanUp();
            _senderControllerModule.CleanUp();
            _synchronizationModule.CleanUp();
            _repositoryControllerModule.CleanUp();
        }

        #endregion
    }
}
