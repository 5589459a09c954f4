/*
 * Runs the pre-parsing loop: it picks a preparser for the configured or auto-recognised POS type,
 * pulls batches of local messages, marks unsupported ones, parses the rest and writes every
 * fetched message back. StartParser verifies stored messages, tries to attach a database change
 * notifier and launches DoWork on a background task; StopParser cancels the shared token source
 * and blocks until DoWork signals it has left its loop. Each DoWork pass calls RecreateParser,
 * which swaps preparsers and moves the shared ParserEventModule handlers onto the newly active
 * one. When there is nothing to do, WaitExtension sleeps until new data is signalled, cancellation
 * is requested or a fixed delay ends.
 */
namespace PrisaZa.EZ360Parser.PreParser.Modules
{
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;
    using global::PrisaZa.BriteFen.Configurations;
    using global::PrisaZa.BriteFen.Objects;
    using global::PrisaZa.BriteFen.Objects.Configurations;
    using global::PrisaZa.BriteFen.Objects.Logging.Abstraction;
    using global::PrisaZa.BriteFen.Objects.Messages;
    using global::PrisaZa.BriteFen.Objects.Parsers;
    using global::PrisaZa.BriteFen.Objects.Parsers.Events;
    using global::PrisaZa.EZ360Parser.PreParser.PreParsers;
    using PreParsers.Aloha;
    using PreParsers.Capri;
    using PreParsers.Comtrex;
    using PreParsers.Micros;
    using PreParsers.Panasonic7900;
    using PreParsers.ProfiTrack;
    using PreParsers.RadiantDTT;
    using PreParsers.Revel;
    using PreParsers.Sicom;
    using PreParsers.Speedline;
    using PreParsers.MaitreD;
    using PreParsers.Focus;
    using PreParsers.Gilbarco;
    using PreParsers.Par;
    using PreParsers.Toshiba;
    using PreParsers.Verifone;
    using PreParsers.SoftPOS;
    using PreParsers.Revention;
    using PreParsers.SubwayPOS;
    using PreParsers.MicrosSimphony;
    using PreParsers.Micros3700;
    using PreParsers.Applebees;
    using PreParsers.POSiTouch;
    using PreParsers.Uniwell;
    using PreParsers.WinRest;
    using PreParsers.Xpient;
    using System.Linq;
    using global::PrisaZa.BriteFen.Objects.Tokens;
    using PrisaZa.EZ360Parser.PreParser.PreParsers.DATAEXCHANGEAPI;
    using DataCaptureNotifications.Notifiers;
    using System.Data.SqlClient;
    using DatabaseNotifications;

    /// <summary>
    /// Owns the active preparser and the worker loop; the repository, configuration,
    /// auto-recognition and statistics modules are supplied by the caller, while the event modules
    /// are process-wide singletons.
    /// </summary>
    internal class ParserControllerModule
    {
        #region Module Logger

        private const string ModuleName = "PARSER";
        private static ILogging _logger;

        #endregion

        #region Private fields

        /// <summary>
        /// Preparser currently receiving messages; null until the first successful RecreateParser
        /// and again after CleanUp.
        /// </summary>
        private PreParser _parser;

        /// <summary>
        /// Preparsers that were active earlier and were swapped out, kept so that returning to
        /// their type reuses the same object. RecreateParser only adds a preparser whose type
        /// differs from the new one and removes any entry it reactivates, so the list holds at most
        /// one entry per ParserType.
        /// </summary>
        private List<PreParser> _inactiveParsers;
        #endregion

        #region Modules

        private RepositoryControllerModule _repositoryControllerModule;

        private AutoRecognitionModule _autoRecognitionModule;

        private ConfigurationModule _configurationModule;

        private StatisticsModule _statisticsModule;

        private EventModule _eventModule;

        private ParserEventModule _parserEventModule;

        #endregion

        #region Properties

        /// <summary>
        /// True only once both the configuration and the repository report being loaded;
        /// StartParser refuses to start otherwise.
        /// </summary>
        public bool ParserIsInitialized
        {
            get
            {
                return _configurationModule.ConfigurationIsLoaded && _repositoryControllerModule.RepositoryIsLoaded;
            }
        }

        /// <summary>
        /// Set and cleared by DoWork itself rather than by StartParser, so it reflects whether the
        /// worker loop is actually executing.
        /// </summary>
        public bool ParserIsRunning { get; private set; }

        #endregion

        /// <summary>
        /// Starts unsignalled and is set by SimpleQueryChange. Being auto-reset, one Set releases a
        /// single WaitAny and then resets; a Set that arrives while nobody is waiting stays
        /// pending, so the next wait returns at once.
        /// </summary>
        readonly AutoResetEvent newDataNotification = new AutoResetEvent(false);

        public ParserControllerModule(RepositoryControllerModule repositoryControllerModule,
                                       AutoRecognitionModule autoRecognitionModule,
                                       ConfigurationModule configurationModule,
                                       StatisticsModule statisticsModule)
        {
            // Assigns the static logger, so every instance of this class logs under the same
            // module name.
            _logger = new ModuleLogger(ModuleName);

            _inactiveParsers = new List<PreParser>();

            _repositoryControllerModule = repositoryControllerModule;
            _autoRecognitionModule = autoRecognitionModule;
            _configurationModule = configurationModule;
            _statisticsModule = statisticsModule;

            _eventModule = EventModule.GetInstance();
            _parserEventModule = ParserEventModule.GetInstance();
        }

        #region Public methods

        #region Create PreParser

        /// <summary>
        /// Maps a ParserType to a new preparser built on the current repository and configuration.
        /// Any exception, including NotSupportedException for an unmapped type, is logged and
        /// turned into a null return. RecreateParser treats that null as "nothing to do".
        /// </summary>
        public PreParser CreatePreParser(ParserType activeParserType)
        {
            _logger.Information("Create preparser.");
            _logger.Information($"Preparser type = {activeParserType}.");

            try
            {
                var repository = _repositoryControllerModule.GetRepository;
                var configuration = _configurationModule.GetConfiguration;

                switch (activeParserType)
                {
                    case ParserType.SICOM:
                        return new SicomPreParser(repository, configuration.ProcessID);

                    case ParserType.SUBWAYPOS:
                        return new SubwayPosPreParser(repository, configuration.ProcessID);

                    case ParserType.PAR:
                        // PAR needs its token patterns loaded from a config file. The language
                        // code is taken from the first repository location, so a repository with
                        // no locations makes First throw and the method returns null.
                        var tokensDescription = ConfigManager.Load<IList<TokenDescription>>(ConfigFile.PAR_REGEX_PATTERNS_FILE_NAME);
                        var lang = repository.Locations.First().Value.LanguageCode;

                        // Descriptions for the location language are split by IsMessage into
                        // message-level and raw token definitions. Both sequences are lazy LINQ
                        // queries that are evaluated only when the preparser enumerates them.
                        var mtxList = tokensDescription.Where(i => i.Language == lang && i.IsMessage)
                                                       .Select(j => new TokenDefinition(j.Type, j.Language, j.Pattern));

                        var rawList = tokensDescription.Where(i => i.Language == lang && !i.IsMessage)
                                                       .Select(j => new TokenDefinition(j.Type, j.Language, j.Pattern));

                        return new ParPreParser(repository, configuration.ProcessID, mtxList, rawList);

                    case ParserType.ALOHA:
                        // Aloha, RadiantDTT and MicrosSimphony receive the whole configuration
                        // object and not only the process ID.
                        return new AlohaPreParser(repository, configuration, configuration.ProcessID);

                    case ParserType.REVEL:
                        return new RevelPreParser(repository, configuration.ProcessID);

                    case ParserType.COMTREX:
                        return new ComtrexPreParser(repository, configuration.ProcessID);

                    case ParserType.GILBARCO:
                        return new GilbarcoPreParser(repository, configuration.ProcessID);

                    case ParserType.RADIANT:
                        return new RadiantPreParser(repository, configuration.ProcessID);

                    case ParserType.RADIANTDTT:
                        // RadiantDTT also gets the token source of the current run, so cancelling
                        // the parser through StopParser also reaches this preparser.
                        return new RadiantDTTPreParser(repository, configuration, configuration.ProcessID, _tokenSource);

                    case ParserType.MICROS:
                        return new MicrosPreParser(repository, configuration.ProcessID);

                    case ParserType.SUBSHOP2000:
                        return new Subshop2000PreParser(repository, configuration.ProcessID);

                    case ParserType.PANASONIC7900:
                        return new Panasonic7900PreParser(repository, configuration.ProcessID);

                    case ParserType.SOFTPOS:
                        return new SoftPOSPreParser(repository, configuration.ProcessID);

                    case ParserType.PROFITRACK:
                        return new ProfiTrackPreParser(repository, configuration.ProcessID);

                    case ParserType.CAPRI:
                        return new CapriPreParser(repository, configuration.ProcessID);

                    case ParserType.DATAEXCHANGEAPI:
                        return new DATAEXCHANGEAPIPreParser(repository, configuration.ProcessID);

                    case ParserType.MAITRED:
                        return new MaitreDPreParser(repository, configuration.ProcessID);

                    case ParserType.MICROS3700:
                        return new Micros3700PreParser(repository, configuration.ProcessID);

                    case ParserType.MICROSSIMPHONY:
                        return new MicrosSimphonyPreParser(repository, configuration);

                    case ParserType.XPIENT:
                        return new XpientPreParser(repository, configuration.ProcessID);

                    case ParserType.VERIFONE:
                        return new VerifonePreParser(repository, configuration.ProcessID);

                    case ParserType.TOSHIBA:
                        return new ToshibaPreParser(repository, configuration.ProcessID);

                    case ParserType.SPEEDLINE:
                        return new SpeedlinePreParser(repository, configuration.ProcessID);

                    case ParserType.UNIWELL:
                        return new UniwellPreParser(repository, configuration.ProcessID);

                    case ParserType.FOCUS:
                        return new FocusPreParser(repository, configuration.ProcessID);

                    case ParserType.POSITOUCH:
                        return new PositouchPreParser(repository, configuration.ProcessID);

                    case ParserType.REVENTION:
                        return new ReventionPreParser(repository, configuration.ProcessID);

                    case ParserType.APPLEBEES:
                        return new ApplebeesPreParser(repository, configuration.ProcessID);

                    case ParserType.WINREST:
                        return new WinRestPreParser(repository, configuration.ProcessID);

                    default:
                        throw new NotSupportedException(string.Format("Preparser is not supported: {0}", activeParserType));
                }
            }
            catch (Exception e)
            {
                _logger.Error("Error occured", e);
                _logger.Error(string.Format("Can't create preparser: {0}.", activeParserType));
                return null;
            }
        }

        /// <summary>
        /// Background retry loop used when the first notifier setup in StartParser fails. It waits
        /// NotificationInitializationDelay seconds (86400 × 1000 = 86,400,000 ms, logged as 1440
        /// minutes) and then retries InitializeNewDataNotifier. It repeats until a retry succeeds
        /// or cancellation is requested.
        /// </summary>
        private async void TryInitializeNewDataNotifier(CancellationToken cancellationToken)
        {
            do
            {
                if (cancellationToken.IsCancellationRequested)
                    break;

                _logger.Warning($"Notifier for new data not initialized. Waiting {NotificationInitializationDelay / 60} minutes for next attempt.");

                try
                {
                    // Cancellation makes Task.Delay throw TaskCanceledException. That is only
                    // traced here; the while condition then ends the loop without another init
                    // attempt.
                    await Task.Delay(NotificationInitializationDelay * 1000, cancellationToken);
                }
                catch (TaskCanceledException e)
                {
                    _logger.Trace($"New data notification: {e.Message}");
                }
                catch (Exception e)
                {
                    _logger.Error("Error occurred.", e);
                }
            }
            while (!cancellationToken.IsCancellationRequested && !InitializeNewDataNotifier());
        }

        /// <summary>
        /// Creates the change notifier only if Service Broker is enabled for the communication
        /// database. It returns true on success; a disabled broker or any exception returns false,
        /// and the loop then falls back to polling every WaitDelay.
        /// </summary>
        private bool InitializeNewDataNotifier()
        {
            try
            {
                bool result = false;

                string dbCommunicationConnectionString = _configurationModule.GetConfiguration?.CommunicationConnectionString;

                // The database name is the InitialCatalog of the communication connection string.
                // PARSENAME(@Database, 1) keeps only the rightmost part of a dotted name before it
                // is matched against sys.databases.
                if (DBNotificationManager.QuerySingle<bool>(dbCommunicationConnectionString, @"
SELECT TOP( 1 )
    [is_broker_enabled]
FROM
    [master].[sys].[databases]
WHERE
    [name] = PARSENAME( @Database, 1 )
;", new { Database = new SqlConnectionStringBuilder(dbCommunicationConnectionString).InitialCatalog }))
                {
                    // The notifier watches queryForChangeNotification. Its Change event sets
                    // newDataNotification, and its Error event is only logged.
                    simpleQueryChangeNotifier = new SimpleQueryChangeNotifier(dbCommunicationConnectionString, queryForChangeNotification);
                    simpleQueryChangeNotifier.Change += SimpleQueryChange;
                    simpleQueryChangeNotifier.Error += SimpleQueryError;

                    _logger.Trace("Notifier for new data initialized.");

                    result = true;
                }
                else
                    _logger.Warning($"Notifier for new data not initialized. Broker not enabled on {new SqlConnectionStringBuilder(dbCommunicationConnectionString).InitialCatalog}.");

                return result;
            }
            catch (Exception e)
            {
                _logger.Warning($"Notifier for new data not initilized: {e.Message}");
                return false;
            }
        }

        #endregion
        #region Parser controlling methods

        /// <summary>
        /// Starts the worker only when initialized and not already running, and returns true only
        /// when the worker task was launched. Each start gets a fresh CancellationTokenSource, so a
        /// source cancelled by an earlier StopParser is not reused.
        /// </summary>
        public bool StartParser()
        {
            if (ParserIsInitialized)
            {
                if (!ParserIsRunning)
                {
                    _tokenSource = new CancellationTokenSource();

                    try
                    {
                        // VerifyMessages runs before the worker starts and swallows its own
                        // database errors, so a failure there does not prevent starting.
                        VerifyMessages();

                        // If the broker check fails now, the retry loop runs in the background and
                        // the worker starts anyway, relying on the 30-second wait until a notifier
                        // exists.
                        if (!InitializeNewDataNotifier())
                        {
                            _newDataNotifierInitialization = Task.Factory.StartNew(() => TryInitializeNewDataNotifier(_tokenSource.Token));
                        }

                        // DoWork is async void, so _mainTask completes as soon as DoWork reaches
                        // its first await and does not track the whole loop; _workerStopped does
                        // that.
                        _mainTask = Task.Factory.StartNew(() => DoWork(_tokenSource.Token));

                        _logger.Information("Parser was started successfully.");
                        _statisticsModule.LogStart();

                        return true;
                    }
                    catch (Exception e)
                    {
                        _logger.Error("Parser cannot be started because of an internal error.", e);
                        return false;
                    }
                }
                else
                {
                    _logger.Information("Parser is already running.");
                    return false;
                }
            }
            else
            {
                _logger.Information("Parser is not initialized.");
                return false;
            }
        }

        /// <summary>
        /// Blocks the caller until the worker loop has exited. The token stops both the worker and
        /// the notifier retry loop.
        /// </summary>
        public void StopParser()
        {
            _logger.Warning("PreParser stop was requested.");

            if (ParserIsRunning)
            {
                _tokenSource.Cancel();
                // Waiting on _mainTask alone is not enough because it ends at DoWork's first
                // await. _workerStopped is set only after the loop has exited, so the second wait
                // is the one that guarantees the worker has finished.
                _mainTask.Wait();
                _workerStopped.Wait();
            }
            else
            {
                _logger.Warning("PreParser is not running.");
            }
        }

        /// <summary>
        /// All values are in milliseconds except NotificationInitializationDelay, which is in
        /// seconds (86400 s = 24 h): a 1 s pause after each processed pass and at most 30 s of idle
        /// waiting.
        /// </summary>
        private const int TaskInterval = 1000;
        private const int WaitDelay = 30000;
        private const int NotificationInitializationDelay = 86400;

        private Task _mainTask;
        private Task _newDataNotifierInitialization;
        private CancellationTokenSource _tokenSource;
        /// <summary>
        /// Starts signalled so that waiting on it before any run returns immediately. DoWork resets
        /// it on entry and sets it on exit.
        /// </summary>
        private readonly ManualResetEventSlim _workerStopped = new ManualResetEventSlim(true);

        /// <summary>
        /// Worker loop. Each pass ensures a preparser for the current type, then fetches, checks,
        /// parses and stores a batch; when there is no preparser or no messages it waits instead.
        /// </summary>
        private async void DoWork(CancellationToken cancellationToken)
        {
            _workerStopped.Reset();
            ParserIsRunning = true;

            try
            {
                while (true)
                {
                    if (cancellationToken.IsCancellationRequested)
                    {
                        // ThrowIfCancellationRequested turns cancellation into
                        // OperationCanceledException. The catch below logs it as a requested stop
                        // rather than an error.
                        cancellationToken.ThrowIfCancellationRequested();
                    }

                    if (!RecreateParser(cancellationToken))
                    {
                        _logger.Information($"Nothing to do. Waiting {WaitDelay / 1000} seconds.");

                        // A false result covers an UNKNOWN type and a failed preparser creation;
                        // both wait for new data, cancellation or 30 seconds, then try again.
                        WaitExtension(cancellationToken);
                    }
                    else
                    {
                        var messages = GetMessages();

                        if (messages.Any())
                        {
                            var config = _configurationModule.GetConfiguration;
                            // Runs before the filter on purpose: messages it marks as errors lose
                            // PROCESSING status. The filter is lazy, so they drop out of
                            // filteredMessages without being parsed.
                            CheckMessagesCompatibility(config, messages);

                            var filteredMessages = messages.Where(m => m.Status == MessageStatus.PROCESSING);

                            _logger.Trace($"{filteredMessages.Count()} messages to parse.");

                            ParseMessages(filteredMessages);

                            // Writes back the full fetched list, not only the filtered one, so
                            // statuses set by the compatibility check are persisted too.
                            UpdateMessages(messages);

                            _logger.Trace("Parsing messages complete.");
                        }
                        else
                        {
                            _logger.Trace($"No messages to parse. Waiting {WaitDelay / 1000} seconds.");
                            WaitExtension(cancellationToken);
                        }

                        // Cancellation during this delay throws TaskCanceledException, which
                        // derives from OperationCanceledException and is handled as a requested
                        // stop.
                        await Task.Delay(TaskInterval, cancellationToken);
                    }
                }
            }
            catch (OperationCanceledException)
            {
                _logger.Information("PreParser was stopped at request.");
            }
            catch (Exception e)
            {
                _logger.Error("Error occured", e);
                _logger.Error("PreParser was stopped because of an error.");
            }

            // Both cancellation and errors fall through to these two lines, so ParserIsRunning is
            // cleared and StopParser is released on every catch path.
            ParserIsRunning = false;
            _workerStopped.Set();
        }

        private global::PrisaZa.DataCaptureNotifications.Notifiers.SimpleQueryChangeNotifier simpleQueryChangeNotifier = null;
        /// <summary>
        /// The notifier watches the CreatedOn column of [IN].[_RAWDATA], so rows written there wake
        /// an idle worker.
        /// </summary>
        private const string queryForChangeNotification = "SELECT [CreatedOn] FROM [IN].[_RAWDATA]";

        /// <summary>
        /// Idle wait used by DoWork. The notifier, if any, is started only for the duration of the
        /// wait, and Start or Stop failures are logged without skipping the wait. WaitAny returns 0
        /// for new data, 1 for cancellation and WaitTimeout after 30 s; the method returns in all
        /// three cases and DoWork checks the token on its next pass.
        /// </summary>
        private void WaitExtension(CancellationToken cancellationToken)
        {
            if (simpleQueryChangeNotifier != null)
            {
                try
                {
                    simpleQueryChangeNotifier.Start();
                }
                catch (Exception e)
                {
                    _logger.Warning($"New data notifier not started. Exception:{e.Message}");
                }
            }
            if (WaitHandle.WaitAny(new WaitHandle[] { newDataNotification, cancellationToken.WaitHandle }, WaitDelay) == 0)
            {
                _logger.Trace("New data available.");
            }
            else if (cancellationToken.IsCancellationRequested)
            {
                _logger.Trace("Stopping parser...");
            }
            if (simpleQueryChangeNotifier != null)
            {
                try
                {
                    simpleQueryChangeNotifier.Stop();
                }
                catch (Exception e)
                {
                    _logger.Warning($"New data notifier couldn't be stopped. Exception:{e.Message}");
                }
            }
        }

        /// <summary>
        /// Detaches the event handlers of the active preparser and drops it. Preparsers in
        /// _inactiveParsers remain stored.
        /// </summary>
        public void CleanUp()
        {
            if (_parser != null)
            {
                _parserEventModule.ReceiveMessages -= ParserReceiveMessages;
                _parserEventModule.ReceiveHistoricalMessages -= ParserReceiveHistoricalMessages;
                _parser = null;
            }
        }
        #endregion

        #endregion

        #region Private methods

        /// <summary>
        /// Returns false when the type is UNKNOWN or a needed preparser cannot be created, and true
        /// otherwise. On a type change it reuses a stored preparser when one exists and stores the
        /// outgoing one. It keeps each handler subscribed exactly once: on the first run historical
        /// becomes 1 and ReceiveMessages becomes 1. On a later switch, historical rises to 2, drops
        /// back to 1 when the old preparser is suspended, and ReceiveMessages goes 1, 0, 1.
        /// </summary>
        private bool RecreateParser(CancellationToken cancellationToken)
        {
            // Get actual SDK type.
            var preParserType = GetParserType(_configurationModule.GetConfiguration, cancellationToken);

            if (preParserType == ParserType.UNKNOWN)
            {
                return false;
            }

            // Change SDK if necessary.
            if (_parser == null || preParserType != _parser.ParserType)
            {
                // Is SDK parser in list of inactive parsers?
                var parser = _inactiveParsers.Where(p => p.ParserType == preParserType)
                                             .FirstOrDefault();

                if (parser == null)
                {
                    // Create new SDK parser.
                    _parserEventModule.ReceiveHistoricalMessages += ParserReceiveHistoricalMessages;
                    // The historical handler is attached before construction, so it is already in
                    // place while the new preparser is built; it is detached again if creation
                    // returns null.
                    parser = CreatePreParser(preParserType);

                    if (parser == null)
                    {
                        _parserEventModule.ReceiveHistoricalMessages -= ParserReceiveHistoricalMessages;
                        return false;
                    }
                }
                else
                {
                    // Reactivate stored SDK parser.
                    _inactiveParsers.Remove(parser);
                    _parserEventModule.ReceiveHistoricalMessages += ParserReceiveHistoricalMessages;
                    _logger.Trace("Stored preparser reactivated.");
                }

                // Suspend current SDK parser.
                if (_parser != null)
                {
                    // Store current SDK parser.
                    _inactiveParsers.Add(_parser);

                    _parserEventModule.ReceiveMessages -= ParserReceiveMessages;
                    _parserEventModule.ReceiveHistoricalMessages -= ParserReceiveHistoricalMessages;
                    _parser = null;
                }

                _parserEventModule.ReceiveMessages += ParserReceiveMessages;
                _parser = parser;
            }

            return true;
        }

        /// <summary>
        /// With AutoRecognize off, the configured type is returned as is; otherwise detection is
        /// delegated to AutoRecognitionModule with the worker token.
        /// </summary>
        private ParserType GetParserType(PreParserConfiguration config, CancellationToken cancellationToken)
        {
            if (!config.AutoRecognize)
            {
                return config.ParserType;
            }

            return _autoRecognitionModule.GetParserType(cancellationToken);
        }

        /// <summary>
        /// Fetches a batch sized by the configured Rows value. A database error is logged and
        /// yields an empty list, which DoWork treats as "no messages" and answers by waiting.
        /// </summary>
        private IEnumerable<Message> GetMessages()
        {
            try
            {
                return _repositoryControllerModule.GetDBCommunication.GetLocalMessages(_configurationModule.GetConfiguration.Rows);
            }
            catch (Exception)
            {
                _logger.Fatal("Can't read messages from database.");
                return new List<Message>();
            }
        }

        /// <summary>
        /// Marks every message whose body the active preparser type does not support. The error
        /// status depends on the mode: NOT_SPECIFIC_PARSER_DATA when auto-recognising,
        /// INVAILD_INPUT_DATA when the type is fixed by configuration.
        /// </summary>
        private void CheckMessagesCompatibility(PreParserConfiguration config, IEnumerable<Message> messages)
        {
            _logger.Information($"Checking message compatibility for {_parser.ParserType.ToString()}.");

            foreach (var message in messages)
            {
                if (!_autoRecognitionModule.IsMessageSupported(message, _parser.ParserType))
                {
                    message.Status = config.AutoRecognize ? MessageStatus.PREPARSER_ERROR_NOT_SPECIFIC_PARSER_DATA : MessageStatus.PREPARSER_ERROR_INVAILD_INPUT_DATA;
                    _logger.Information($"Message body does not match {_parser.ParserType.ToString()} body syntax. (Messageid: {message.ID})");
                }
            }
        }

        private void ParseMessages(IEnumerable<Message> messages)
        {
            // Counted before parsing: parsed messages leave the filtered sequence.
            _statisticsModule.LogParsedRawData(messages.LongCount());

            // Runs the three phases in order on the same lazy sequence, so each phase re-evaluates
            // the PROCESSING filter.
            _parser.BeforeParse(messages);
            _parser.Parse(messages);
            _parser.AfterParse(messages);
        }

        /// <summary>
        /// DoWork waits for the write to finish; failures are logged here and not passed on.
        /// </summary>
        private void UpdateMessages(IEnumerable<Message> messages)
        {
            try
            {
                // Wait blocks until the asynchronous write completes; errors from it reach the
                // catch below, wrapped in an AggregateException.
                _repositoryControllerModule.GetDBCommunication.UpdateLocalMessagesAsync(messages).Wait();
            }
            catch (Exception e)
            {
                _logger.Error("Can't update messages in database.", e);
            }
        }

        /// <summary>
        /// Verifies stored local messages once before each start. The ContinueAfterTimeout flags on
        /// both database objects are set only when verification succeeds; a failure returns early
        /// and leaves them unchanged.
        /// </summary>
        private void VerifyMessages()
        {
            _logger.Information("Start verifing messages.");

            try
            {
                _repositoryControllerModule.GetDBCommunication.VerifyLocalMessages();
            }
            catch (Exception)
            {
                _logger.Fatal("Can't verify messages.");
                return;
            }

            _logger.Information("Finish verifing messages.");

            _repositoryControllerModule.GetDBCommunication.ContinueAfterTimeout = true;
            _repositoryControllerModule.GetDBObjects.ContinueAfterTimeout = true;
        }
        #endregion

        #region Event handlers

        /// <summary>
        /// Answers a preparser's ReceiveMessages request by filling eventArgs.Messages with
        /// messages for the reopen check since LastActionDate. A null result leaves
        /// eventArgs.Messages as the preparser set it.
        /// </summary>
        private void ParserReceiveMessages(object sender, PreParserMessagesEventArgs eventArgs)
        {
            _logger.Information($"Read messages from db: LastActionDate={eventArgs.LastActionDate}.");

            var messages = _repositoryControllerModule.GetDBCommunication.GetMessagesForReopenCheck(eventArgs.LastActionDate);
            if (messages != null)
            {
                eventArgs.Messages = messages.ToList();
                _logger.Information("Messages have been read successfully.");
            }
            else
            {
                _logger.Information("Messages have not been read.");
            }
        }

        /// <summary>
        /// Answers a preparser's request for history. If a GND message exists, everything since its
        /// UTC time is loaded; otherwise the last PastHours hours are loaded.
        /// </summary>
        private void ParserReceiveHistoricalMessages(object sender, PreParserHistoricalMessagesEventArgs eventArgs)
        {
            var lastGndMessage = _repositoryControllerModule.GetDBCommunication.GetLastGndMessage();
            if (lastGndMessage != null)
            {
                eventArgs.Messages = _repositoryControllerModule.GetDBCommunication.GetHistoricalMessagesGnd(lastGndMessage.UtcTime).ToList();
                _logger.Information($"Loaded {eventArgs.Messages.Count} historical messages since last GND message: Gnd date: {lastGndMessage.UtcTime}.");
            }
            else
            {
                eventArgs.Messages = _repositoryControllerModule.GetDBCommunication.GetHistoricalMessagesNoGnd(eventArgs.PastHours).ToList();
                _logger.Information($"No GND message has been found. Loaded {eventArgs.Messages.Count} messages from past {eventArgs.PastHours} hours.");
            }

            if (eventArgs.Messages == null)
            {
                _logger.Information("No messages have been loaded to repository.");
            }
        }
        /// <summary>
        /// Wakes a waiting WaitExtension by signalling newDataNotification; the notification
        /// details are not inspected.
        /// </summary>
        private void SimpleQueryChange(object sender, SqlNotificationInfo e)
        {
            newDataNotification.Set();
        }

        /// <summary>
        /// Only logs the failure; the notifier object is kept, and WaitExtension keeps calling
        /// Start on it before each wait.
        /// </summary>
        private void SimpleQueryError(object sender, UnhandledExceptionEventArgs e)
        {
            _logger.Warning($"New data notifier stopped by error: {e.ExceptionObject.ToString()}.");
        }
        #endregion
    }
}
