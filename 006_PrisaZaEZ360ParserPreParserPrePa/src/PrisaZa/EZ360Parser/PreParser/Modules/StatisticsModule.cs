using PrisaZa.BriteFen.Objects;
using PrisaZa.BriteFen.Objects.Parsers;

using System;

namespace PrisaZa.EZ360Parser.PreParser.Modules
{
    /// <summary>
    /// This module is used for creating instance of Statistics module and fill statistics variables
    /// by data from parser and sender.
    /// </summary>
    internal class StatisticsModule
    {
        private const string ModuleName = "STATS";

        private Statistics _statistics;

        public StatisticsModule()
        {
            InitializeStatistics();
        }

        /// <summary>
        /// Create initial instance of statistics to be used for statistics collection.
        /// </summary>
        public void InitializeStatistics()
        {
            // Creates a fresh Statistics object; any reference earlier obtained from GetStatistics
            // keeps the old one.
            _statistics = new Statistics(ParserType.UNKNOWN, 0);
        }

        /// <summary>
        /// Add time when this statistics was stared.
        /// </summary>
        public void LogStart()
        {
            // Counters are cleared before the start time is set, so each run begins from zero.
            _statistics.Clear();
            _statistics.Started = DateTime.Now;
        }

        /// <summary>
        /// Add messages from sender to log current sent messages in sender
        /// </summary>
        /// <param name="actions"></param>
        /// <param name="cashOperations"></param>
        /// <param name="timeClocks"></param>
        /// <param name="transactions"></param>
        /// <param name="requests"></param>
        public void LogSentMessages(int actions, int cashOperations, int timeClocks, int transactions,int requests)
        {
            // Counts are added, not assigned, so they grow over a run until LogStart clears them;
            // callers pass per-event amounts.
            _statistics.SentActions += actions;
            _statistics.SentCashOperations += cashOperations;
            _statistics.SentTimeClocks += timeClocks;
            _statistics.SentTransactions += transactions;
            _statistics.SentRequests += requests;
        }

        /// <summary>
        /// Add messages from sender to log current queue messages in sender.
        /// </summary>
        /// <param name="actions"></param>
        /// <param name="cashOperations"></param>
        /// <param name="timeClocks"></param>
        /// <param name="transactions"></param>
        /// <param name="data"></param>
        public void LogQueueMessages(int actions, int cashOperations, int timeClocks, int transactions,int data)
        {
            // Queue sizes are also summed across events, so this holds a running total rather than
            // the current queue length.
            _statistics.QueueAction += actions;
            _statistics.QueueCashOperation += cashOperations;
            _statistics.QueueTimeClock += timeClocks;
            _statistics.QueueTransaction += transactions;
            _statistics.QueueData += data;
        }

        /// <summary>
        /// Add number of messages that was parsed by parser.
        /// </summary>
        /// <param name="rawDataCount">Parsed raw messages.</param>
        public void LogParsedRawData(long rawDataCount)
        {
            // The count is a long, so the running total does not overflow as soon as an int would.
            _statistics.ParsedRawData += rawDataCount;
        }

        /// <summary>
        /// Add time when this statistics was stopped.
        /// </summary>
        public void LogStop()
        {
            _statistics.Stopped = DateTime.Now;
        }

        /// <summary>
        /// Returns the live object that is still being updated, not a snapshot.
        /// </summary>
        public Statistics GetStatistics { get { return _statistics; } }
    }
}
