/*
 * One command-line action, carried out by calling Execute with no arguments and no result.
 */
namespace PrisaZa.EZ360Parser.PreParserService.CommandLineHandlers
{
    internal interface ICommandLineHandler
    {
        void Execute();
    }
}
