// STAND-IN: the control-center hub, run as a console program (see HubServer.cs for what it speaks).
//   mono ControlCenterHub.exe [port] [--hub NAME] [--receipt FILE|JSON]
// port defaults to 18081 (loopback only); NAME defaults to "Service"; --receipt sends that
// TextOverlayMessageExtended body as a "Receipt" to each service right after its Auth.
// Commands on standard input: "receipt FILE|JSON" (send to every connected service now),
// "alive" (ask every service for an alive), "quit".
namespace PrisaZa.Stubs.ControlCenterHub
{
    using System;
    using System.IO;
    using System.Threading;

    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = 18081;
            string hubName = "Service";
            string receipt = null;

            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--hub" && i + 1 < args.Length)
                {
                    hubName = args[++i];
                }
                else if (args[i] == "--receipt" && i + 1 < args.Length)
                {
                    receipt = ReadBody(args[++i]);
                }
                else if (!int.TryParse(args[i], out port))
                {
                    Console.Error.WriteLine("usage: ControlCenterHub.exe [port] [--hub NAME] [--receipt FILE|JSON]");
                    return 2;
                }
            }

            var server = new HubServer(port, hubName, Console.Out) { ReceiptOnAuth = receipt };
            server.Start();

            var done = new ManualResetEvent(false);
            Console.CancelKeyPress += (s, e) =>
            {
                e.Cancel = true;
                done.Set();
            };

            var input = new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null)
                {
                    line = line.Trim();
                    try
                    {
                        if (line == "quit")
                        {
                            break;
                        }
                        else if (line == "alive")
                        {
                            Console.WriteLine($"asked {server.RequestAlive()} service(s) for an alive");
                        }
                        else if (line.StartsWith("receipt "))
                        {
                            Console.WriteLine($"receipt sent to {server.SendReceipt(ReadBody(line.Substring(8).Trim()))} service(s)");
                        }
                        else if (line.Length > 0)
                        {
                            Console.WriteLine("commands: receipt FILE|JSON, alive, quit");
                        }
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("error: " + ex.Message);
                    }
                }

                // Without a terminal (input closed) the hub keeps running until it is stopped.
                if (line == "quit")
                {
                    done.Set();
                }
            });
            input.IsBackground = true;
            input.Start();

            done.WaitOne();
            server.Stop();
            return 0;
        }

        /// <summary>
        /// A body is JSON given inline (starting with '{') or the path of a file holding it.
        /// </summary>
        private static string ReadBody(string value)
        {
            return value.StartsWith("{") ? value : File.ReadAllText(value);
        }
    }
}
