/*
 * Runs the service inside the current console instead of under the service manager, until the user
 * presses Ctrl+C. It starts a MainService with the given arguments, blocks while reading keys, and
 * calls Stop once Ctrl+C arrives.
 */
using System;
using System.ServiceProcess;
using PrisaZa.EZ360Parser.PreParserService.CommandLineParsers;

namespace PrisaZa.EZ360Parser.PreParserService.CommandLineHandlers
{
    internal class StartAsConsoleHandler : ICommandLineHandler
    {
        public StartAsConsoleHandler(string serviceName, string[] args)
        {
            ServiceName = serviceName;
            Args = args;
        }

        internal string ServiceName { get; }
        internal string[] Args { get; }

        public void Execute()
        {
            Log.Info($"Service {ServiceName} has been run in console.");
            var service = new MainService { ServiceName = ServiceName };
            service.StartService(Args);

            // Without this, Ctrl+C would end the process at once and Stop below would never run.
            // With it, the key combination reaches ReadKey like any other key.
            Console.TreatControlCAsInput = true;

            ConsoleColours.Foreground(ConsoleColor.Gray, () => Console.WriteLine("Press CTRL+C to quit."));

            while (true)
            {
                // Keys are read without echo, and every key other than Ctrl+C is ignored.
                var key = Console.ReadKey(true);
                if (key.Key == ConsoleKey.C && key.Modifiers == ConsoleModifiers.Control)
                {
                    break;
                }
            }

            service.Stop();
        }
    }
}
