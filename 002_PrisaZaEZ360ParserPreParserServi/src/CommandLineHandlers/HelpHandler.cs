/*
 * Prints a usage list to the console, one line for each command it was given, each prefixed by the
 * file name of the running assembly's manifest module.
 */
using System;
using System.Reflection;

namespace PrisaZa.EZ360Parser.PreParserService.CommandLineHandlers
{
    internal class HelpHandler : ICommandLineHandler
    {
        internal HelpHandler(string serviceName, string[] commands)
        {
            ServiceName = serviceName;
            Commands = commands;
        }

        internal string ServiceName { get; }
        internal string[] Commands { get; }

        public void Execute()
        {
            // Uses the module file name rather than the service name, so the lines show what to
            // type to run the executable.
            string moduleName = Assembly.GetExecutingAssembly().ManifestModule.Name;
            
            Console.WriteLine("Usage:");
            Array.ForEach(Commands, s =>
            {
                Console.WriteLine($" {moduleName} {s}");
            });
        }
    }
}
