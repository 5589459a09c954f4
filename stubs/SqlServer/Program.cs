// SQL Server stand-in (see SqlServerStandIn.cs): the command line.
//   mono SqlServerStandIn.exe [--port 14330] [--dump FILE] SEED.json
// Runs until Ctrl+C; the rows of IN._RAWDATA and of the TextInformation tables
// are written to the dump file after every change and on exit.
using System;
using System.IO;
using System.Threading;

namespace PrisaZa.Stubs.SqlServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var port = 14330;
            var dump = Path.Combine(Path.GetTempPath(), "sqlserver-standin.state.txt");
            string seed = null;
            for (var i = 0; i < args.Length; i++)
            {
                if (args[i] == "--port" && i + 1 < args.Length) port = int.Parse(args[++i]);
                else if (args[i] == "--dump" && i + 1 < args.Length) dump = args[++i];
                else seed = args[i];
            }
            if (seed == null)
            {
                Console.Error.WriteLine("usage: mono SqlServerStandIn.exe [--port 14330] [--dump FILE] SEED.json");
                return 2;
            }

            var server = new SqlServerStandIn { DumpPath = Path.GetFullPath(dump), Log = Console.WriteLine };
            server.Start(port, seed);
            Console.WriteLine($"SQL Server stand-in listening on 127.0.0.1,{server.Port} (seed {seed}); dump: {server.DumpPath}");

            var stop = new ManualResetEvent(false);
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
            stop.WaitOne();
            server.Stop();
            Console.WriteLine("stopped; final dump written to " + server.DumpPath);
            return 0;
        }
    }
}
