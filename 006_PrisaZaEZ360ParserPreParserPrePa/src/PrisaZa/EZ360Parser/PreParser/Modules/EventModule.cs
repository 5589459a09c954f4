/*
 * Lazily created single hub that other code calls to raise four notifications: configuration
 * loaded, repository loaded, sender statistics and sent message IDs. Each payload is wrapped in
 * its event-args type, and subscribers attach to the events on the instance returned by
 * GetInstance.
 */
using PrisaZa.DataCaptureNotifications;
using PrisaZa.DatabaseNotifications;
using PrisaZa.BriteFen.Objects;
using PrisaZa.BriteFen.Objects.Configurations;
using PrisaZa.BriteFen.Objects.Logging.Abstraction;
using PrisaZa.BriteFen.Objects.Parsers.Events;
using PrisaZa.EZ360Parser.PreParser.Senders;
using System;

namespace PrisaZa.EZ360Parser.PreParser.Modules
{
    public class EventModule
    {
        /// <summary>
        /// Stays null until the first GetInstance call builds it.
        /// </summary>
        private static EventModule _instance;
        private const String ModuleName = "EVENT";
        private static ILogging _logger;

        public event EventHandler<ParserConfigEventArgs> ConfigurationLoaded;
        public event EventHandler<ParserRepositoryEventArgs> RepositoryLoaded;
        public event EventHandler<SenderStatisticsEventArgs> ShowStatistics;
        public event EventHandler<SenderUpdateMessageStatusEventArgs> UpdateMessageStatus;

        private EventModule()
        {
            _logger = BriteFen.Objects.Logging.MainLogger.GetLogger;
        }

        /// <summary>
        /// Builds the instance on the first call; later calls return that same object.
        /// </summary>
        public static EventModule GetInstance() {
            if (_instance == null) {
                _instance = new EventModule();
            }
            return _instance;
        }

        public void OnConfigurationLoaded(PreParserConfiguration config) {
            // The null-conditional invoke makes this do nothing when no handler is attached; the
            // same holds for each raiser below.
            ConfigurationLoaded?.Invoke(this, new ParserConfigEventArgs(config));
        }

        public void OnRepositoryLoaded(Repository repository) {
            RepositoryLoaded?.Invoke(this, new ParserRepositoryEventArgs(repository));
        }

        /// <summary>
        /// Counts of sent items, then queued items, forwarded in this same order to the args
        /// constructor.
        /// </summary>
        public void OnStatisticsInformation(
            int sentActions, int sentCashOperations, int sentTimeClocks, int sentTransactions,
            int sentRequests, int queueActions, int queueCashOperations, int queueTimeClock,
            int queueTransactions, int queueData
        )
        {
            ShowStatistics?.Invoke(this, new SenderStatisticsEventArgs(
                sentActions, sentCashOperations, sentTimeClocks, sentTransactions,
                sentRequests, queueActions, queueCashOperations, queueTimeClock,
                queueTransactions, queueData)
            );
        }

        /// <summary>
        /// The ID array is passed to the args as given.
        /// </summary>
        public void OnSentMessages(Int64[] rawDataIDs) {
            UpdateMessageStatus?.Invoke(this, new SenderUpdateMessageStatusEventArgs(rawDataIDs));
        }
    }
}
