/*
 * Maps the first command-line argument to the handler that carries out that command. Only Args[0]
 * decides, after it is trimmed and lower-cased. The console and updateconfig handlers also receive
 * the full argument array. A missing or unknown argument falls through to the help handler.
 */
using PrisaZa.EZ360Parser.PreParserService.CommandLineHandlers;
using System;

namespace PrisaZa.EZ360Parser.PreParserService.CommandLineParsers
{
    internal class CommandLineParser : ICommandLineParser
    {
        /// <summary>
        /// Used only as the text of the help list. Nothing ties it to the switch cases in Parse, so
        /// any change to one has to be made to the other by hand.
        /// </summary>
        private readonly string[] commands = { "-console", "-install", "-uninstall", "-start", "-stop", "-gui", "-updateconfig", "-help", "-h", "/?" };

        internal CommandLineParser(string serviceName, string[] args)
        {
            ServiceName = serviceName;
            Args = args;
        }

        internal string ServiceName { get; }
        internal string[] Args { get; }

        public ICommandLineHandler Parse()
        {
            // With no arguments the empty string matches no case and reaches default, so a bare
            // run prints help.
            string parameter = string.Empty;

            if (Args.Length > 0)
            {
                // For example, " -GUI " becomes "-gui" and opens the configuration dialog.
                parameter = Args[0].Trim().ToLowerInvariant();
            }

            switch (parameter)
            {
                case "-install":
                    return new InstallServiceHandler(ServiceName);

                case "-uninstall":
                    return new UninstallServiceHandler(ServiceName);

                case "-console":
                    return new StartAsConsoleHandler(ServiceName, Args);

                case "-start":
                    return new StartServiceHandler(ServiceName);

                case "-stop":
                    return new StopServiceHandler(ServiceName);

                case "-gui":
                    return new GuiHandler(ServiceName);

                case "-updateconfig":
                    return new UpdateConfigurationHandler(ServiceName, Args);

                case "-help":
                case "-h":
                case "/?":
                default:
                    return new HelpHandler(ServiceName, commands);
            }
        }
    }
}
