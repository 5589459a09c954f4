using PrisaZa.BriteFen.Objects;
using PrisaZa.BriteFen.Objects.Logging;
using PrisaZa.BriteFen.Objects.Logging.Abstraction;
using PrisaZa.BriteFen.Objects.Parsers;
using System;
namespace PrisaZa.EZ360Parser.PreParser.Modules
{
    /// <summary>
    /// Prefix module logger.
    /// </summary>
    internal class ModuleLogger : ILogging
    {
        private readonly MainLogger _mainLogger;
        private string _componentName;

        /// <summary>
        /// Construct module logger.
        /// </summary>
        public ModuleLogger(string componentName)
        {
            _componentName = componentName;
            // All module loggers write through the single shared main logger instance.
            _mainLogger = MainLogger.GetLogger;
        }

        /// <summary>
        /// Log as Error.
        /// </summary>
        /// <param name="errorMessage">Error message.</param>
        /// <param name="exception"><see cref="Exception"/>.</param>
        public void Error(string errorMessage, Exception exception = null)
        {
            // Prefix format is "NAME : message", e.g. "CONFIG : Load configuration.".
            _mainLogger.Error($"{_componentName} : {errorMessage}", exception);
        }

        /// <summary>
        /// Log as Error.
        /// </summary>
        /// <param name="errorMessage">Error message.</param>
        /// <param name="parserType">Parser type.</param>
        /// <param name="processID">Process ID.</param>
        /// <param name="exception"><see cref="Exception"/>.</param>
        public void Error(string errorMessage, ParserType parserType, long processID, Exception exception = null)
        {
            // The overloads taking a parser type and process ID pass the message through without
            // the component prefix; that context goes to the main logger as separate arguments.
            _mainLogger.Error(errorMessage, parserType, processID, exception);
        }

        /// <summary>
        /// Log as Fatal.
        /// </summary>
        /// <param name="fatalMessage">Fatal message.</param>
        /// <param name="exception"><see cref="Exception"/>.</param>
        public void Fatal(string fatalMessage, Exception exception = null)
        {
            _mainLogger.Fatal($"{_componentName} : {fatalMessage}", exception);
        }

        /// <summary>
        /// Log as Fatal.
        /// </summary>
        /// <param name="fatalMessage">Fatal message.</param>
        /// <param name="parserType">Parser type.</param>
        /// <param name="processID">Process ID.</param>
        /// <param name="exception"><see cref="Exception"/>.</param>
        public void Fatal(string fatalMessage, ParserType parserType, long processID, Exception exception = null)
        {
            _mainLogger.Fatal(fatalMessage, parserType, processID, exception);
        }

        /// <summary>
        /// Log as Information.
        /// </summary>
        /// <param name="informationMessage">Information message.</param>
        public void Information(string informationMessage)
        {
            _mainLogger.Information($"{_componentName} : {informationMessage}");
        }

        /// <summary>
        /// Log as Information.
        /// </summary>
        /// <param name="informationMessage">Information message.</param>
        /// <param name="parserType">Parser type.</param>
        /// <param name="processID">Process ID.</param>
        public void Information(string informationMessage, ParserType parserType, long processID)
        {
            _mainLogger.Information(informationMessage, parserType, processID);
        }

        /// <summary>
        /// Log as Trace.
        /// </summary>
        /// <param name="traceMessage">Trace message.</param>
        public void Trace(string traceMessage)
        {
            _mainLogger.Trace($"{_componentName} : {traceMessage}");
        }

        /// <summary>
        /// Log as Trace.
        /// </summary>
        /// <param name="traceMessage">Trace message.</param>
        /// <param name="parserType">Parser type.</param>
        /// <param name="processID">Process ID.</param>
        public void Trace(string traceMessage, ParserType parserType, long processID)
        {
            _mainLogger.Trace(traceMessage, parserType, processID);
        }

        /// <summary>
        /// Log as Warning.
        /// </summary>
        /// <param name="warningMessage">Warning message.</param>
        public void Warning(string warningMessage)
        {
            _mainLogger.Warning($"{_componentName} : {warningMessage}");
        }

        /// <summary>
        /// Log as Warning.
        /// </summary>
        /// <param name="warningMessage">Warning message.</param>
        /// <param name="parserType">Parser type.</param>
        /// <param name="processID">Process ID.</param>
        public void Warning(string warningMessage, ParserType parserType, long processID)
        {
            _mainLogger.Warning(warningMessage, parserType, processID);
        }

    }
}
