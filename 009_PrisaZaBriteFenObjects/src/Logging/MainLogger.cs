/*
 * Sends all logging of the process through one NLog logger named "PrisaZa.BriteFen", held by a
 * lazily created singleton. Each level has a plain overload and a tagged one. The tagged overload
 * runs the message through Tag before writing it. ParserLogger depends on the tagged overloads, so
 * changing their format changes every parser's output.
 */
using System;
using NLog;
using PrisaZa.BriteFen.Objects.Logging.Abstraction;
using PrisaZa.BriteFen.Objects.Parsers;

namespace PrisaZa.BriteFen.Objects.Logging
{
    /// <summary>
    /// The process-wide logger, writing through NLog. Where the output goes is up to the NLog
    /// configuration of the program. The parser-tagged overloads prefix the message with
    /// "[PARSERTYPE:processID]" so that output from concurrent parsers can be told apart.
    /// </summary>
    public class MainLogger : ILogging
    {
        /// <summary>
        /// Lazy&lt;T&gt; is thread-safe by default, so concurrent first calls to GetLogger still
        /// build just one instance.
        /// </summary>
        private static readonly Lazy<MainLogger> _instance = new Lazy<MainLogger>(() => new MainLogger());

        private readonly Logger _logger;

        /// <summary>
        /// Private, so GetLogger is the only way to get an instance.
        /// </summary>
        private MainLogger()
        {
            _logger = LogManager.GetLogger("PrisaZa.BriteFen");
        }

        /// <summary>
        /// The single shared instance.
        /// </summary>
        public static MainLogger GetLogger => _instance.Value;

        /// <summary>
        /// For example, message "started" with process ID 42 becomes "[&lt;parserType&gt;:42]
        /// started", where the parser type is written by its ToString.
        /// </summary>
        private static string Tag(string message, ParserType parserType, long processID)
        {
            return $"[{parserType}:{processID}] {message}";
        }

        public void Information(string informationMessage)
        {
            _logger.Info(informationMessage);
        }

        public void Information(string informationMessage, ParserType parserType, long processID)
        {
            _logger.Info(Tag(informationMessage, parserType, processID));
        }

        public void Trace(string traceMessage)
        {
            _logger.Trace(traceMessage);
        }

        public void Trace(string traceMessage, ParserType parserType, long processID)
        {
            _logger.Trace(Tag(traceMessage, parserType, processID));
        }

        public void Warning(string warningMessage)
        {
            _logger.Warn(warningMessage);
        }

        public void Warning(string warningMessage, ParserType parserType, long processID)
        {
            _logger.Warn(Tag(warningMessage, parserType, processID));
        }

        /// <summary>
        /// NLog takes the exception first; with the default null, only the message is logged.
        /// </summary>
        public void Error(string errorMessage, Exception exception = null)
        {
            _logger.Error(exception, errorMessage);
        }

        public void Error(string errorMessage, ParserType parserType, long processID, Exception exception = null)
        {
            _logger.Error(exception, Tag(errorMessage, parserType, processID));
        }

        public void Fatal(string fatalMessage, Exception exception = null)
        {
            _logger.Fatal(exception, fatalMessage);
        }

        public void Fatal(string fatalMessage, ParserType parserType, long processID, Exception exception = null)
        {
            _logger.Fatal(exception, Tag(fatalMessage, parserType, processID));
        }
    }
}
