/*
 * Produces the ICommandLineHandler to run through a parameterless Parse.
 */
using PrisaZa.EZ360Parser.PreParserService.CommandLineHandlers;

namespace PrisaZa.EZ360Parser.PreParserService.CommandLineParsers
{
    interface ICommandLineParser
    {
        ICommandLineHandler Parse();
    }
}
