using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using NLog;
using NLog.Targets;

namespace PrisaZa.BriteFen.Objects.Logging
{
    /// <summary>
    /// Follows the log file the service writes: the file of the first NLog file target of the
    /// program's configuration (the service and the UI share NLog.config, so it is the same
    /// file). The file is opened shared for every read, so the writer is never blocked. Only
    /// complete lines are handed on; a line still being written waits for the next read. The
    /// target's file name is rendered again on each read, so a new daily file is followed from
    /// its start once the date changes, after the rest of the old file has been read.
    /// </summary>
    public class ServiceLogsManager
    {
        private const int PollInterval = 500;

        private readonly object _sync = new object();
        private string _path;
        private long _position;
        private List<string> _initialLogs;
        private Thread _watcher;

        /// <summary>
        /// Raised from the watcher thread with the lines saved since the last event. The first
        /// event, one poll after <see cref="StartWatching"/>, carries the batch of
        /// <see cref="ReadLogs"/>, so a handler attached after ReadLogs still gets it.
        /// </summary>
        public event EventHandler<NewLogsSavedEventArgs> NewLogsSaved;

        /// <summary>
        /// Reads the last <paramref name="count"/> complete lines of the current log file and
        /// remembers where they end, so watching goes on from there. The lines are also kept
        /// for the first <see cref="NewLogsSaved"/> event of <see cref="StartWatching"/>.
        /// </summary>
        public List<string> ReadLogs(int count)
        {
            lock (_sync)
            {
                _path = GetLogFilePath();
                _position = 0;

                var lines = ReadNewLines();
                _initialLogs = lines.Skip(Math.Max(0, lines.Count - count)).ToList();

                return _initialLogs;
            }
        }

        /// <summary>
        /// Starts the background thread that raises <see cref="NewLogsSaved"/>: first with the
        /// lines of <see cref="ReadLogs"/>, then every time new lines are saved.
        /// </summary>
        public void StartWatching()
        {
            _watcher = new Thread(Watch) { IsBackground = true, Name = "ServiceLogsManager" };
            _watcher.Start();
        }

        private void Watch()
        {
            while (true)
            {
                Thread.Sleep(PollInterval);

                var newLogs = new List<string>();
                lock (_sync)
                {
                    if (_initialLogs != null)
                    {
                        newLogs.AddRange(_initialLogs);
                        _initialLogs = null;
                    }

                    newLogs.AddRange(ReadNewLines());

                    var path = GetLogFilePath();
                    if (path != _path)
                    {
                        _path = path;
                        _position = 0;
                        newLogs.AddRange(ReadNewLines());
                    }
                }

                if (newLogs.Count > 0)
                {
                    NewLogsSaved?.Invoke(this, new NewLogsSavedEventArgs(newLogs));
                }
            }
        }

        /// <summary>
        /// The complete lines of the current file after the remembered position; the position
        /// moves to the end of the last of them. A file shorter than the position was started
        /// anew and is read from its start.
        /// </summary>
        private List<string> ReadNewLines()
        {
            var lines = new List<string>();

            if (_path == null || !File.Exists(_path))
            {
                return lines;
            }

            using (var stream = new FileStream(_path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
            {
                if (stream.Length < _position)
                {
                    _position = 0;
                }

                stream.Seek(_position, SeekOrigin.Begin);
                var buffer = new byte[stream.Length - _position];
                var read = 0;
                while (read < buffer.Length)
                {
                    var n = stream.Read(buffer, read, buffer.Length - read);
                    if (n == 0)
                    {
                        break;
                    }
                    read += n;
                }

                var end = read > 0 ? Array.LastIndexOf(buffer, (byte)'\n', read - 1) : -1;
                if (end < 0)
                {
                    return lines;
                }

                var text = Encoding.UTF8.GetString(buffer, 0, end);
                lines.AddRange(text.Split('\n').Select(l => l.TrimEnd('\r')));
                _position += end + 1;
            }

            return lines;
        }

        /// <summary>
        /// The file the first file target of the NLog configuration writes now, or null when
        /// the configuration has none. A relative name is taken from the program's folder, as
        /// NLog does.
        /// </summary>
        private static string GetLogFilePath()
        {
            var target = LogManager.Configuration?.AllTargets.OfType<FileTarget>().FirstOrDefault();
            if (target == null)
            {
                return null;
            }

            var fileName = target.FileName.Render(new LogEventInfo { TimeStamp = DateTime.Now });
            return Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, fileName));
        }
    }
}
