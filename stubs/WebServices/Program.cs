// STAND-IN: the web services the pre-parser posts to, run as a console program (see
// WebServiceStandIn.cs for what it does).
//   mono WebServicesStandIn.exe [port] [--out FILE]
// port defaults to 18080 (127.0.0.1 only); FILE defaults to webservices-received.log in the current
// folder. Type "quit" on standard input to stop; without a console it runs until killed.
namespace PrisaZa.Stubs.WebServices
{
    using System;
    using System.Threading;

    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = 18080;
            string output = "webservices-received.log";

            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--out" && i + 1 < args.Length)
                {
                    output = args[++i];
                }
                else if (!int.TryParse(args[i], out port))
                {
                    Console.Error.WriteLine("usage: WebServicesStandIn.exe [port] [--out FILE]");
                    return 2;
                }
            }

            using (var server = new WebServiceStandIn { Log = Console.WriteLine })
            {
                server.Start(port, output);
                Console.WriteLine($"Web services stand-in on {server.BaseAddress}, writing to {server.OutputPath}");
                foreach (var service in WebServiceStandIn.Services)
                {
                    Console.WriteLine($"  {server.BaseAddress}/{service}");
                }

                string line;
                while ((line = Console.ReadLine()) != null)
                {
                    if (line.Trim() == "quit")
                    {
                        return 0;
                    }
                }
                Thread.Sleep(Timeout.Infinite);
            }
            return 0;
        }
    }
}
