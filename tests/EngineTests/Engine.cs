using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PrisaZa.Stubs.SqlServer;
using PrisaZa.Tests.Shared;
using Xunit;

// The engine's event modules are process-wide singletons, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PrisaZa.EngineTests
{
    /// <summary>
    /// The machine the engine runs against in these tests: the SQL Server and web-service stand-ins
    /// on loopback ports, and configuration.json next to the program.
    /// </summary>
    internal sealed class Engine : StandIns, IDisposable
    {
        public readonly SqlServerStandIn Sql = new SqlServerStandIn();
        public readonly Stubs.WebServices.WebServiceStandIn WebServices = new Stubs.WebServices.WebServiceStandIn();
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "enginetests-" + Guid.NewGuid().ToString("N"));

        /// <param name="rawData">Rows of [IN].[_RAWDATA] as (Type, Data).</param>
        public Engine(bool autoRecognize, string parserType, params (string Type, string Data)[] rawData)
        {
            StartSql(Sql, _folder, new { RegisterID = 1, RegisterGUID = Guid.NewGuid(), ControllerID = 1, ModelID = 1, Name = "Register 1", Number = 1, Status = "A" },
                rawData.Select(r => new { Data = r.Data, UTC = 0, CreatedOn = new DateTime(2026, 12, 13, 10, 0, 0), Type = r.Type, Source = "Register 1" }).ToArray());
            WebServices.Start(FreePort(), Path.Combine(_folder, "received.log"));
            WriteConfiguration(Sql.Port, WebServices.BaseAddress, new Dictionary<string, object>
            {
                ["AutoRecognize"] = autoRecognize,
                ["ProcessID"] = 4242,
                ["ParserType"] = parserType,
                ["ControlCenterServiceURL"] = "http://127.0.0.1:18081"
            });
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
