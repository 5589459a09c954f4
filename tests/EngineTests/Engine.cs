using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Newtonsoft.Json;
using PrisaZa.Stubs.SqlServer;
using Xunit;

// The engine's event modules are process-wide singletons, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PrisaZa.EngineTests
{
    /// <summary>
    /// The machine the engine runs against in these tests: the SQL Server and web-service stand-ins
    /// on loopback ports, and configuration.json next to the program.
    /// </summary>
    internal sealed class Engine : IDisposable
    {
        public readonly SqlServerStandIn Sql = new SqlServerStandIn();
        public readonly Stubs.WebServices.WebServiceStandIn WebServices = new Stubs.WebServices.WebServiceStandIn();
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "enginetests-" + Guid.NewGuid().ToString("N"));

        /// <param name="rawData">Rows of [IN].[_RAWDATA] as (Type, Data).</param>
        public Engine(bool autoRecognize, string parserType, params (string Type, string Data)[] rawData)
        {
            Directory.CreateDirectory(_folder);
            var seed = new Dictionary<string, object>
            {
                ["Brand.Brands"] = new[] { new { BrandID = 1, Name = "Brand" } },
                ["Controller.Models"] = new[] { new { ModelID = 2, Name = "Controller" } },
                ["Register.Models"] = new[] { new { ModelID = 1, Name = "Register" } },
                ["Location.Locations"] = new[] { new { LocationID = 1, LocationGUID = Guid.NewGuid(), BrandID = 1, Name = "Store", DisplayAs = "Store", UTC = 0, Status = "A" } },
                ["Location.Controllers"] = new[] { new { ControllerID = 1, ControllerGUID = Guid.NewGuid(), LocationID = 1, ModelID = 2, Name = "Controller 1", Status = "A" } },
                ["Register.Registers"] = new[] { new { RegisterID = 1, RegisterGUID = Guid.NewGuid(), ControllerID = 1, ModelID = 1, Name = "Register 1", Number = 1, Status = "A" } },
                ["IN._RAWDATA"] = rawData.Select(r => new { Data = r.Data, UTC = 0, CreatedOn = new DateTime(2026, 12, 13, 10, 0, 0), Type = r.Type, Source = "Register 1" }).ToArray(),
                ["master.sys.databases"] = new[] { new { name = "EZ360Communication", is_broker_enabled = false } }
            };
            var seedPath = Path.Combine(_folder, "seed.json");
            File.WriteAllText(seedPath, JsonConvert.SerializeObject(seed));
            Sql.Start(0, seedPath);
            WebServices.Start(FreePort(), Path.Combine(_folder, "received.log"));

            string Connection(string catalog) => $"Data Source=127.0.0.1,{Sql.Port};Initial Catalog={catalog};User ID=sa;Password=stub;Encrypt=false";
            var configuration = new Dictionary<string, object>
            {
                ["AutoRecognize"] = autoRecognize,
                ["ProcessID"] = 4242,
                ["ParserType"] = parserType,
                ["ObjectsConnectionString"] = Connection("EZ360Objects"),
                ["CommunicationConnectionString"] = Connection("EZ360Communication"),
                ["EZPOSParserConnectionString"] = Connection("EZPOSParser"),
                ["VideoConnectionString"] = Connection("EZ360Video"),
                ["TransactionWebservice"] = WebServices.BaseAddress + "/Transactions",
                ["ActionWebservice"] = WebServices.BaseAddress + "/Actions",
                ["CashOperationWebservice"] = WebServices.BaseAddress + "/CashOperations",
                ["TimeClockWebservice"] = WebServices.BaseAddress + "/TimeClocks",
                ["DataWebservice"] = WebServices.BaseAddress + "/Data",
                ["ReportWebservice"] = WebServices.BaseAddress + "/Reports",
                ["SenderTimerInterval"] = 100,
                ["ControlCenterServiceURL"] = "http://127.0.0.1:18081"
            };
            // ConfigManager reads configuration.json beside its own assembly (which a test runner
            // may have shadow-copied).
            var programFolder = Path.GetDirectoryName(typeof(PrisaZa.BriteFen.Configurations.ConfigManager).Assembly.Location);
            File.WriteAllText(Path.Combine(programFolder, "configuration.json"), JsonConvert.SerializeObject(configuration, Formatting.Indented));
        }

        /// <summary>Snapshot of [IN].[_RAWDATA]: ID, Status, IsSent.</summary>
        public List<(long ID, int? Status, bool? IsSent)> RawData()
        {
            lock (Sql.Database.Lock)
            {
                return Sql.Database[Database.RawData].Rows
                    .Select(r => (Convert.ToInt64(r["INRawDataID"]), r["Status"] == null ? (int?)null : Convert.ToInt32(r["Status"]), r["IsSent"] == null ? (bool?)null : Convert.ToBoolean(r["IsSent"])))
                    .ToList();
            }
        }

        public static bool WaitUntil(Func<bool> condition, int milliseconds = 20000)
        {
            var end = DateTime.UtcNow.AddMilliseconds(milliseconds);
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
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public void Dispose()
        {
            WebServices.Stop();
            Sql.Stop();
            try
            {
                Directory.Delete(_folder, true);
            }
            catch (IOException)
            {
            }
        }
    }
}
