/*
 * Sets up what the service and UI tests run against: a SQL server seeded from a JSON file, a
 * configuration.json that points the program at it and at the web services, plus polling and
 * free-port helpers. The server must be started first, because the configuration needs sql.Port,
 * which is read after Start.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Newtonsoft.Json;
using PrisaZa.Stubs.SqlServer;

namespace PrisaZa.Tests.Shared
{
    /// <summary>
    /// Starts the SQL Server stand-in on one store (location 1, controller 1, the given register and
    /// raw data) and writes configuration.json beside the program pointing the engine at it.
    /// </summary>
    internal class StandIns
    {
        /// <param name="rawData">Rows of [IN].[_RAWDATA]; more: further tables and their rows.</param>
        public static void StartSql(SqlServerStandIn sql, string folder, object register, object rawData, params (string Table, object Rows)[] more)
        {
            Directory.CreateDirectory(folder);
            // Each key names a table and holds its rows as anonymous objects, which are serialized
            // to JSON with their property names as field names.
            var seed = new Dictionary<string, object>
            {
                ["Brand.Brands"] = new[] { new { BrandID = 1, Name = "Brand" } },
                ["Controller.Models"] = new[] { new { ModelID = 2, Name = "Controller" } },
                ["Register.Models"] = new[] { new { ModelID = 1, Name = "Register" } },
                ["Location.Locations"] = new[] { new { LocationID = 1, LocationGUID = Guid.NewGuid(), BrandID = 1, Name = "Store", DisplayAs = "Store", UTC = 0, Status = "A" } },
                ["Location.Controllers"] = new[] { new { ControllerID = 1, ControllerGUID = Guid.NewGuid(), LocationID = 1, ModelID = 2, Name = "Controller 1", Status = "A" } },
                ["Register.Registers"] = new[] { register },
                ["IN._RAWDATA"] = rawData,
                ["master.sys.databases"] = new[] { new { name = "EZ360Communication", is_broker_enabled = false } }
            };
            // Extra tables are applied last, so a table named again replaces its default rows.
            foreach (var table in more)
            {
                seed[table.Table] = table.Rows;
            }

            var seedPath = Path.Combine(folder, "seed.json");
            File.WriteAllText(seedPath, JsonConvert.SerializeObject(seed));
            sql.Start(0, seedPath);
        }

        /// <summary>
        /// configuration.json beside ConfigManager's assembly (which a test runner may have
        /// shadow-copied): connection strings to the SQL stand-in, the web services at webServices
        /// (if given), SenderTimerInterval 100, and the given settings over them.
        /// </summary>
        public static void WriteConfiguration(int sqlPort, string webServices, Dictionary<string, object> settings)
        {
            // Every database uses the same server and differs only in Initial Catalog.
            string Connection(string catalog) => $"Data Source=127.0.0.1,{sqlPort};Initial Catalog={catalog};User ID=sa;Password=stub;Encrypt=false";
            var configuration = new Dictionary<string, object>
            {
                ["ObjectsConnectionString"] = Connection("EZ360Objects"),
                ["CommunicationConnectionString"] = Connection("EZ360Communication"),
                ["EZPOSParserConnectionString"] = Connection("EZPOSParser"),
                ["VideoConnectionString"] = Connection("EZ360Video"),
                ["SenderTimerInterval"] = 100
            };
            // When no base address is given, no web service URLs are written at all.
            if (webServices != null)
            {
                configuration["TransactionWebservice"] = webServices + "/Transactions";
                configuration["ActionWebservice"] = webServices + "/Actions";
                configuration["CashOperationWebservice"] = webServices + "/CashOperations";
                configuration["TimeClockWebservice"] = webServices + "/TimeClocks";
                configuration["DataWebservice"] = webServices + "/Data";
                configuration["ReportWebservice"] = webServices + "/Reports";
            }
            // Caller settings are applied last and override any default or URL above; for example,
            // a SenderTimerInterval in settings replaces 100.
            foreach (var setting in settings)
            {
                configuration[setting.Key] = setting.Value;
            }

            // The path is resolved from ConfigManager's assembly location, which may differ from
            // the test's base directory.
            var programFolder = Path.GetDirectoryName(typeof(PrisaZa.BriteFen.Configurations.ConfigManager).Assembly.Location);
            File.WriteAllText(Path.Combine(programFolder, "configuration.json"), JsonConvert.SerializeObject(configuration, Formatting.Indented));
        }

        public static bool WaitUntil(Func<bool> condition, int milliseconds = 20000)
        {
            // The deadline is measured in UtcNow, so local clock changes do not stretch or cut it
            // short.
            var end = DateTime.UtcNow.AddMilliseconds(milliseconds);
            // If the condition is already true, this returns true without sleeping; with the
            // default 20000 ms and 50 ms sleeps, the condition is tried about 400 times.
            while (!condition())
            {
                if (DateTime.UtcNow > end)
                {
                    return false;
                }
                Thread.Sleep(50);
            }
            return true;
        }

        public static int FreePort()
        {
            // Port 0 lets the operating system pick a free loopback port, and the listener is
            // stopped at once so the caller can bind that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }
}
