/*
 * Checks how ServiceLogsManager reports lines of the current NLog file. ReadLogs loads the last
 * lines once, and after StartWatching, NewLogsSaved carries each batch of new complete lines. The
 * constructor points an NLog FileTarget at a temp folder, and the manager is expected to follow
 * that target. Changing the target's FileName imitates the switch to a new daily file.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using NLog;
using NLog.Config;
using NLog.Targets;
using PrisaZa.BriteFen.Objects.Logging;
using Xunit;

namespace PrisaZa.UiTests
{
    /// <summary>
    /// The UI's Logs tab follows the service's NLog file through ServiceLogsManager. The file is
    /// written here by hand, as the service process would append to it.
    /// </summary>
    public class ServiceLogsManagerTests : IDisposable
    {
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "UiTests-" + Guid.NewGuid().ToString("N"));
        private readonly FileTarget _target;
        /// <summary>
        /// Holds one entry per NewLogsSaved event, each with that event's lines.
        /// </summary>
        private readonly List<List<string>> _events = new List<List<string>>();

        public ServiceLogsManagerTests()
        {
            Directory.CreateDirectory(_dir);
            _target = new FileTarget("file") { FileName = Path.Combine(_dir, "day1.log") };
            var config = new LoggingConfiguration();
            config.AddTarget(_target);
            LogManager.Configuration = config;
        }

        public void Dispose()
        {
            // Clearing the NLog configuration keeps this test's target out of later tests.
            LogManager.Configuration = null;
            Directory.Delete(_dir, true);
        }

        private ServiceLogsManager StartWatching(int initialCount)
        {
            var manager = new ServiceLogsManager();
            // ReadLogs runs before the handler is attached, yet the first test expects its lines
            // as the first event once watching starts.
            manager.ReadLogs(initialCount);
            manager.NewLogsSaved += (s, e) => { lock (_events) _events.Add(e.NewLogs); };
            manager.StartWatching();
            return manager;
        }

        private List<string> WaitForLines(int count)
        {
            var watch = Stopwatch.StartNew();
            while (true)
            {
                var lines = new List<string>();
                lock (_events) _events.ForEach(lines.AddRange);
                // Returns once count lines have arrived or after 10 seconds, whichever comes
                // first, so a failing test reports the lines seen so far.
                if (lines.Count >= count || watch.ElapsedMilliseconds > 10000)
                    return lines;
                Thread.Sleep(50);
            }
        }

        [Fact]
        public void FirstEventCarriesTheInitialBatchThenOnlyCompleteNewLinesFollow()
        {
            var log = Path.Combine(_dir, "day1.log");
            // Line endings are mixed between \r\n and \n; an initial count of 2 keeps only the
            // last two lines, WARN two and ERROR three.
            File.WriteAllText(log, "INFO one\r\nWARN two\nERROR three\n");

            StartWatching(2);
            // FATAL fi has no line ending yet, so it must be held back until the rest of the line
            // arrives.
            File.AppendAllText(log, "TRACE four\nFATAL fi");

            Assert.Equal(new[] { "WARN two", "ERROR three", "TRACE four" }, WaitForLines(3));
            Assert.Equal("WARN two", _events[0][0]);

            File.AppendAllText(log, "ve\n");
            Assert.Equal(new[] { "WARN two", "ERROR three", "TRACE four", "FATAL five" }, WaitForLines(4));
        }

        [Fact]
        public void NewDailyFileIsFollowedFromItsStartAfterTheRestOfTheOldOne()
        {
            var day1 = Path.Combine(_dir, "day1.log");
            var day2 = Path.Combine(_dir, "day2.log");
            File.WriteAllText(day1, "INFO old\n");

            // A count larger than the file's line count simply returns every line.
            StartWatching(1000);
            Assert.Equal(new[] { "INFO old" }, WaitForLines(1));

            File.AppendAllText(day1, "INFO before midnight\n");
            File.WriteAllText(day2, "INFO after midnight\n");
            _target.FileName = day2;

            // The old file's last line must still arrive before the new file's content.
            Assert.Equal(new[] { "INFO old", "INFO before midnight", "INFO after midnight" }, WaitForLines(3));
        }
    }
}
