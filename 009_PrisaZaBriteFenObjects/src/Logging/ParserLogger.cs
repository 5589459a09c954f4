/*
 * Gives one parser a logger that needs no tag arguments. The constructor takes a parser type and
 * process ID once, and each plain call adds them before passing the message to the shared
 * MainLogger's tagged overload. The overloads that take an explicit tag pass their own arguments
 * through unchanged and ignore the bound pair. That lets a caller log for another parser through
 * the same object.
 */
using System;
using PrisaZa.BriteFen.Objects.Logging.Abstraction;
using PrisaZa.BriteFen.Objects.Parsers;

namespace PrisaZa.BriteFen.Objects.Logging
{
    /// <summary>
    /// A logger bound to one parser type and process ID: every message goes to the main logger
    /// tagged with them.
    /// </summary>
    public class ParserLogger : ILogging
    {
        /// <summary>
        /// Read once when the object is built; every instance gets the same singleton.
        /// </summary>
        private readonly MainLogger _mainLogger = MainLogger.GetLogger;
        private readonly ParserType _parserType;
        private readonly long _processID;

        public ParserLogger(ParserType parserType, long processID)
        {
            _parserType = parserType;
            _processID = processID;
        }

        /// <summary>
        /// Plain overloads call MainLogger's tagged overloads, so the output starts with
        /// "[parserType:processID]".
        /// </summary>
        public void Information(string informationMessage)
        {
            _mainLogger.Information(informationMessage, _parserType, _processID);
        }

        /// <summary>
        /// The arguments given here win over the ones bound in the constructor.
        /// </summary>
        public void Information(string informationMessage, ParserType parserType, long processID)
        {
            _mainLogger.Information(informationMessage, parserType, processID);
        }

        public void Trace(string traceMessage)
        {
            _mainLogger.Trace(traceMessage, _parserType, _processID);
        }

        public void Trace(string traceMessage, ParserType parserType, long processID)
        {
            _mainLogger.Trace(traceMessage, parserType, processID);
        }

        public void Warning(string warningMessage)
        {
            _mainLogger.Warning(warningMessage, _parserType, _processID);
        }

        public void Warning(string warningMessage, ParserType parserType, long processID)
        {
            _mainLogger.Warning(warningMessage, parserType, processID);
        }

        /// <summary>
        /// The exception moves to the last position to fit MainLogger's tagged signature; a null
        /// exception logs only the message.
        /// </summary>
        public void Error(string errorMessage, Exception exception = null)
        {
            _mainLogger.Error(errorMessage, _parserType, _processID, exception);
        }

        public void Error(string errorMessage, ParserType parserType, long processID, Exception exception = null)
        {
            _mainLogger.Error(errorMessage, parserType, processID, exception);
        }

        public void Fatal(string fatalMessage, Exception exception = null)
        {
            _mainLogger.Fatal(fatalMessage, _parserType, _processID, exception);
        }

        public void Fatal(string fatalMessage, ParserType parserType, long processID, Exception exception = null)
        {
            _mainLogger.Fatal(fatalMessage, parserType, processID, exception);
        }
    }
}
