/*
 * Entry point that decides how the executable runs. If there is any argument, or the process runs
 * in an interactive session, CommandLineParser picks a handler and executes it. Otherwise, as when
 * the service control manager launches it, StartAsServiceHandler runs.
 */
using PrisaZa.EZ360Parser.PreParserService.CommandLineHandlers;
using PrisaZa.EZ360Parser.PreParserService.CommandLineParsers;
using System;

namespace PrisaZa.EZ360Parser.PreParserService
{
    internal class Program
    {
        [STAThread]
        private static void Main(string[] args)
        {
            string serviceName = PrisaZa.EZ360Parser.PreParserService.Properties.Settings.Default.ServiceName;
            string significantArgs = string.Empty;
            foreach (string item in args)
            {
                // Builds a space-prefixed string only for the log line; for example, {"-console"}
                // gives " -console".
                significantArgs += " " + item;
            }
            Log.Info($"Starting {serviceName}. Arguments: {significantArgs}.");

            // && binds tighter than ||, so an interactive start with no arguments still goes to
            // the parser, which then shows help.
            if (args != null && args.Length > 0 || Environment.UserInteractive)
            {
                ICommandLineParser _commandLineParser = new CommandLineParser(serviceName, args);
                _commandLineParser.Parse().Execute();
            }
            else
            {
                ICommandLineHandler _handler = new StartAsServiceHandler(serviceName);
                _handler.Execute();
            }
        }
    }
}
