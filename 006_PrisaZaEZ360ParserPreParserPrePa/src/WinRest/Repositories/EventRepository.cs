/*
 * Keeps WinRest action events in memory until a transaction from the same process claims them. It
 * drops events whose message local time is more than one day behind the current UTC time. Cleanup
 * is limited by a cooldown, which the caller checks before calling RemoveOldMessages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PrisaZa.EZ360Parser.PreParser.PreParsers.WinRest.Models;
using PrisaZa.BriteFen.Objects.Logging;
using PrisaZa.BriteFen.Objects.Logging.Abstraction;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.WinRest.Repositories
{
    internal class EventRepository : IEventRepository
    {
        private const int EVENT_LIFETIME_IN_DAYS = 1;
        private const int CLEANUP_COOLDOWN_IN_HOURS = 6;
        private readonly List<IWinRestObject> _eventList;
        private readonly ILogging _logger;
        private DateTime _lastCleanupTime;

        /// <summary>
        /// True when more than six hours have passed since the last cleanup. Construction counts as
        /// a cleanup, so the first one can run six hours after creation.
        /// </summary>
        public bool CleanupCooldownExpired => (DateTime.UtcNow - _lastCleanupTime).TotalHours > CLEANUP_COOLDOWN_IN_HOURS;
        private static DateTime CleanupDate => DateTime.UtcNow.AddDays(-EVENT_LIFETIME_IN_DAYS);
        public EventRepository()
        {
            _eventList = new List<IWinRestObject>();
            _logger = MainLogger.GetLogger;
            _lastCleanupTime = DateTime.UtcNow;
        }

        public void AddEvent(IWinRestObject winRestEvent)
        {
            // Duplicates are judged by List.Contains equality; they are only traced and never
            // stored twice.
            if(_eventList.Contains(winRestEvent))
            {
                _logger.Trace("Cannot add duplicated event to repository");
                return;
            }
            _eventList.Add(winRestEvent);
        }

        public List<IWinRestObject> GetEventsByProcess(long process)
        {
            // Matching events are copied out and then removed, so each event goes to at most one
            // transaction.
            var events = _eventList.Where(e => e.Process == process).ToList();
            RemoveEventsByProcessId(process);
            return events;
        }

        public void RemoveOldMessages()
        {
            _lastCleanupTime = DateTime.UtcNow;
            var disposedTransactionsCount = _eventList.RemoveAll(e => e.Message.LocalTime < CleanupDate);
            if (disposedTransactionsCount > 0)
            {
                _logger.Information($"Repository cleanup: {disposedTransactionsCount} transactions were disposed.");
            }
        }

        private void RemoveEventsByProcessId(long process)
        {
            _eventList.RemoveAll(e => e.Process == process);
        }
    }
}
