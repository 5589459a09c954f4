/*
 * Logging contract with five severity levels, each in two overloads: a message alone, or a message
 * tagged with the ParserType and process ID it concerns. Only the Error and Fatal overloads accept
 * an exception, which defaults to null and so can be omitted.
 */
using System;
using PrisaZa.BriteFen.Objects.Parsers;

namespace PrisaZa.BriteFen.Objects.Logging.Abstraction
{
    public interface ILogging
    {
        void Information(string informationMessage);
        void Information(string informationMessage, ParserType parserType, long processID);
        void Trace(string traceMessage);
        void Trace(string traceMessage, ParserType parserType, long processID);
        void Warning(string warningMessage);
        void Warning(string warningMessage, ParserType parserType, long processID);
        void Error(string errorMessage, Exception exception = null);
        void Error(string errorMessage, ParserType parserType, long processID, Exception exception = null);
        void Fatal(string fatalMessage, Exception exception = null);
        void Fatal(string fatalMessage, ParserType parserType, long processID, Exception exception = null);
    }
}
