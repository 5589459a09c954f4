using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;
using PrisaZa.EZ360ControlCenterService.DataModel.Communication;
using PrisaZa.EZ360Parser.PreParser;
using PrisaZa.EZ360Parser.PreParserService.ControlCenterServiceInterface;
using PrisaZa.Stubs.SqlServer;
using PrisaZa.Tests.Shared;
using Xunit;

// configuration.json beside the program and the engine's event singletons rule out parallel runs.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PrisaZa.OverlayTests
{
    /// <summary>
    /// Text overlays as the service writes them: receipts from the hub through 002's
    /// ControlCenterService handler and MainProcess.SendTextOverlay, and a parser's local overlay
    /// through ParserEventModule, both ending as rows of the SQL Server stand-in's TextInformation
    /// tables. No hub is needed.
    /// </summary>
    public class TextOverlayTests
    {
        private static readonly Guid Register = new Guid("a3d5e0b1-7c2f-4f6b-9d1e-0b6c2f9e1003");

        [Theory]
        [InlineData(true, Database.EzCameraText, Database.VideoText)]
        [InlineData(false, Database.VideoText, Database.EzCameraText)]
        public void Receipt_WithoutCamera_LandsOnTheDefaultCamera_InTheTableTheConfigurationSelects(bool useOldSystem, string table, string otherTable)
        {
            using (var store = new Store(new Dictionary<string, object> { ["TO_UseOldSystem"] = useOldSystem, ["DefaultCameraNumber"] = 4 }))
            using (var process = store.Initialized())
            {
                Receive(process, "{ \"Receipt\": \"1 Burger 5.00\\n  TOTAL 5.00\", \"CameraNumber\": 0, \"RegisterGUID\": \"" + Register + "\", \"VideoDateTime\": \"2020-01-01T10:00:00\" }");

                Assert.Equal(new[] { (4, "t", "1 Burger 5.00\n  TOTAL 5.00") }, store.Rows(table));
                Assert.Empty(store.Rows(otherTable));
            }
        }

        [Fact]
        public void Receipt_WithHqAndLqVideo_GetsASecondRowOnCameraPlus100()
        {
            using (var store = new Store(new Dictionary<string, object>()))
            using (var process = store.Initialized())
            {
                Receive(process, "{ \"Receipt\": \"TOTAL 5.00\", \"CameraNumber\": 7, \"VideoHQ\": true, \"VideoLQ\": true, \"RegisterGUID\": \"" + Register + "\", \"VideoDateTime\": \"2020-01-01T10:00:00\" }");

                Assert.Equal(new[] { (7, "t", "TOTAL 5.00"), (107, "t", "TOTAL 5.00") }, store.Rows(Database.EzCameraText));
            }
        }

        [Fact]
        public void AlohaLocalOverlay_IsWrappedToTheMaxLineLength_OnTheRegistersCamera_AndItsHqLqCameraPlus100()
        {
            var settings = new Dictionary<string, object>
            {
                ["ParserType"] = "ALOHA",
                ["TO_UseOldSystem"] = false,
                ["EnableLocalHistoricalTextOverlay"] = true,
                ["TextOverlayMaxLineLength"] = 8,
                ["RegisterIdCameraNumberMatching"] = new Dictionary<string, short> { ["3"] = 7 }
            };
            var spy = "<SpyMessage CheckID=\"5\" TerminalID=\"3\" TransactionType=\"ADD_ITEM\" Description=\"Burger\" Quantity=\"1\" Amount=\"5.00\" EventTime=\"12:00:10\" ReceivedOn=\"2026-12-13T12:00:10\"/>";
            using (var store = new Store(settings, ("ALOHA", spy)))
            using (var process = store.Initialized())
            {
                Assert.True(process.Start());
                Assert.True(Store.WaitUntil(() => store.Rows(Database.VideoText).Count >= 6));
                process.Stop();

                // "1 Burger $5.00 5 T3" in lines of at most 8 characters, broken at spaces: the
                // earlier pieces are appended ("a"), the last one replaces the overlay ("t").
                var lines = new[] { ("1 Burger", "a"), ("$5.00 5", "a"), ("T3", "t") };
                var expected = lines.Select(l => (7, l.Item2, l.Item1)).Concat(lines.Select(l => (107, l.Item2, l.Item1)));
                Assert.Equal(expected.OrderBy(r => r.ToString()), store.Rows(Database.VideoText).OrderBy(r => r.ToString()));
                Assert.Empty(store.Rows(Database.EzCameraText));
            }
        }

        /// <summary>
        /// A hub message with subject "Receipt" through 002's handler, wired to the engine as
        /// MainService wires it (ControlCenterService_OnReceiptReceived).
        /// </summary>
        private static void Receive(MainProcess process, string body)
        {
            var service = new ControlCenterService(new ControlCenterServiceSettings(null, "Service", 1, 1, "EZ360PreParser", "1", false));
            service.OnReceiptReceived += (s, e) => process.SendTextOverlay(e.Message);
            var message = new MessageProtocol { MessageSubject = "Receipt", MessageBody = JToken.Parse(body) };
            typeof(ControlCenterService).GetMethod("Sci_OnReceiveAction", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(service, new object[] { message, null });
        }
    }

    /// <summary>
    /// The SQL Server stand-in with one store (register number 3; camera 7 with HQ and LQ video)
    /// and configuration.json beside the program pointing at it.
    /// </summary>
    internal sealed class Store : StandIns, IDisposable
    {
        private readonly SqlServerStandIn _sql = new SqlServerStandIn();
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "overlaytests-" + Guid.NewGuid().ToString("N"));

        public Store(Dictionary<string, object> settings, params (string Type, string Data)[] rawData)
        {
            StartSql(_sql, _folder, new { RegisterID = 3, RegisterGUID = Guid.NewGuid(), ControllerID = 1, ModelID = 1, Name = "Register 3", Number = 3, CameraID = 1, Status = "A" },
                rawData.Select(r => new { Data = r.Data, UTC = 0, CreatedOn = DateTime.Now, Type = r.Type, Source = "Register 3" }).ToArray(),
                ("Camera.Cameras", new[] { new { CameraID = 1, Number = 7, VideoHQ = true, VideoLQ = true, Status = "A" } }));
            var configuration = new Dictionary<string, object> { ["ProcessID"] = 4343, ["ParserType"] = "SICOM" };
            foreach (var setting in settings)
            {
                configuration[setting.Key] = setting.Value;
            }

            WriteConfiguration(_sql.Port, null, configuration);
        }

        public MainProcess Initialized()
        {
            var process = new MainProcess();
            Assert.True(process.Initialize());
            return process;
        }

        /// <summary>(CameraID, Command, Message) of a TextInformation table, in insertion order.</summary>
        public List<(int, string, string)> Rows(string table)
        {
            lock (_sql.Database.Lock)
            {
                return _sql.Database[table].Rows.Select(r => (Convert.ToInt32(r["CameraID"]), (string)r["Command"], (string)r["Message"])).ToList();
            }
        }

        public void Dispose()
        {
            _sql.Stop();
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
