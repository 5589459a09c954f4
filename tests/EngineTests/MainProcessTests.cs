/*
 * End-to-end tests that run the parser engine against an Engine fixture. The fixture seeds a stub
 * SQL database with raw messages, exposes those rows through RawData, and records posted
 * web-service requests in WebServices.Received. The tests drive MainProcess, or its modules one at
 * a time, and then read the stub rows to see what status and sent flag each message ended with.
 * Shared state lives in the stub database, which is guarded by Database.Lock, and in the instances
 * returned by EventModule.GetInstance and ParserEventModule.GetInstance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using PrisaZa.BriteFen.Database.Repository2;
using PrisaZa.BriteFen.Objects;
using PrisaZa.BriteFen.Objects.Communication;
using PrisaZa.BriteFen.Objects.Messages;
using PrisaZa.BriteFen.Objects.Parsers;
using PrisaZa.BriteFen.Objects.Parsers.Events;
using PrisaZa.EZ360DataInterface.Objects;
using PrisaZa.EZ360Parser.PreParser;
using PrisaZa.EZ360Parser.PreParser.Modules;
using PrisaZa.Stubs.SqlServer;
using Xunit;

namespace PrisaZa.EngineTests
{
    public class MainProcessTests
    {
        [Fact]
        public void StartedProcess_ParsesClaimedMessages_PostsThem_MarksThemSent_AndMarksForeignOnesInvalid()
        {
            // The engine is configured for APPLEBEES and seeded with one APPLEBEES message and one
            // SICOM message. The SICOM message should end up rejected rather than posted.
            using (var engine = new Engine(false, "APPLEBEES", ("APPLEBEES", "<Check Number=\"17\">1.00</Check>"), ("SICOM", "<Order/>")))
            {
                var ids = engine.RawData().Select(r => r.ID).ToArray();

                using (var process = new MainProcess())
                {
                    // Initialize must succeed before Start, because Start runs the processing that
                    // claims and parses the seeded rows.
                    Assert.True(process.Initialize());
                    Assert.True(process.Start());

                    // Processing runs on other threads, so the test polls until the first row is
                    // sent and the second has any nonzero status. The assertion fails if WaitUntil
                    // returns false.
                    Assert.True(Engine.WaitUntil(() => engine.RawData().Any(r => r.ID == ids[0] && r.IsSent == true)
                                                       && engine.RawData().Any(r => r.ID == ids[1] && r.Status != 0)));
                    process.Stop();
                    Assert.False(process.IsProcessing);
                }

                var rows = engine.RawData();
                // The expected tuples are cast to nullable types so they compare equal to the
                // nullable Status and IsSent columns of the row.
                Assert.Equal(((int?)(int)MessageStatus.PARSED, (bool?)true), rows.Where(r => r.ID == ids[0]).Select(r => (r.Status, r.IsSent)).Single());
                // The foreign message keeps a null IsSent, which shows it was never posted.
                Assert.Equal(((int?)(int)MessageStatus.PREPARSER_ERROR_INVAILD_INPUT_DATA, (bool?)null), rows.Where(r => r.ID == ids[1]).Select(r => (r.Status, r.IsSent)).Single());

                var request = Assert.Single(engine.WebServices.Received);
                Assert.Equal("/Data", request.Path);
                Assert.Equal(XParserType.APPLEBEES, request.Request.Parser);
                var message = Assert.Single(request.Request.Messages);
                Assert.Equal(new[] { ids[0] }, message.RawDataIDs);
                // The posted body may carry the attribute quotes as &quot;, so they are turned
                // back into quotes before the search.
                Assert.Contains("Number=\"17\"", message.Body.Replace("&quot;", "\""));
            }
        }

        [Fact]
        public void AutoRecognition_MovesAnUnknownTypeOutOfTheQueue_AndLeavesTheRecognisedMessageToBeParsed()
        {
            // The first message has a type that matches no parser, and the second spells APPLEBEES
            // in mixed case. The second should still be recognised, which shows the match ignores
            // case.
            using (var engine = new Engine(true, "APPLEBEES", ("NOSUCHPOS", "<x/>"), ("Applebees", "<Check/>")))
            {
                var ids = engine.RawData().Select(r => r.ID).ToArray();
                var configurationModule = new ConfigurationModule();
                Assert.True(configurationModule.LoadConfiguration());
                var repositoryControllerModule = new RepositoryControllerModule();
                Assert.True(repositoryControllerModule.LoadRepository(configurationModule.GetConfiguration));
                try
                {
                    // The modules are built and loaded in the same order MainProcess needs:
                    // configuration first, then the repository loaded from that configuration,
                    // then recognition that uses both.
                    var parserType = new AutoRecognitionModule(repositoryControllerModule, configurationModule).GetParserType(CancellationToken.None);

                    Assert.Equal(ParserType.APPLEBEES, parserType);
                    var rows = engine.RawData();
                    // The unrecognised row is marked with the unknown-type error, which takes it
                    // out of the queue. The recognised row stays in PROCESSING so the parser can
                    // claim it later.
                    Assert.Equal((int)MessageStatus.PREPARSER_ERROR_UNKNOWN_PREPARSER_TYPE, rows.Single(r => r.ID == ids[0]).Status);
                    Assert.Equal((int)MessageStatus.PROCESSING, rows.Single(r => r.ID == ids[1]).Status);
                }
                finally
                {
                    // CleanUp runs in finally so the loaded repository module is released even
                    // when an assertion above fails.
                    repositoryControllerModule.CleanUp();
                }
            }
        }

        [Fact]
        public void CameraAddedToTheDatabaseAfterTheRepositoryLoaded_IsSynchronizedIntoIt_AndItsHqLqVideoGetsTheOverlayRowOnCameraPlus100()
        {
            using (var engine = new Engine(false, "SICOM"))
            {
                // This configuration turns on the local text overlay and sets camera 8 as the
                // default camera. Camera 8 is the number the overlay rows are expected on.
                Engine.WriteConfiguration(engine.Sql.Port, null, new Dictionary<string, object>
                {
                    ["ProcessID"] = 4242, ["ParserType"] = "SICOM", ["TO_UseOldSystem"] = false, ["EnableLocalHistoricalTextOverlay"] = true, ["DefaultCameraNumber"] = 8
                });
                // Initialize reads the repository (RepositoryLoaded), then starts synchronisation:
                // camera 8 is added to the database in between, so only synchronisation brings it in.
                Repository repository = null;
                // The handler runs when RepositoryLoaded is raised during Initialize. It keeps the
                // loaded repository so the test can check it later, and it adds the camera row
                // under the database lock because other threads read the same stub tables.
                EventHandler<ParserRepositoryEventArgs> addCamera = (s, e) =>
                {
                    repository = e.Repository;
                    lock (engine.Sql.Database.Lock)
                        engine.Sql.Database["Camera.Cameras"].Rows.Add(new Row { ["CameraID"] = 2L, ["Number"] = (short)8, ["VideoHQ"] = true, ["VideoLQ"] = true, ["Status"] = "A" });
                };
                EventModule.GetInstance().RepositoryLoaded += addCamera;
                using (var process = new MainProcess())
                {
                    Assert.True(process.Initialize());
                    // The handler is removed right after Initialize so it does not stay attached
                    // to the shared event instance and add the camera again.
                    EventModule.GetInstance().RepositoryLoaded -= addCamera;

                    // CameraID 2 is not in the repository that was loaded, so this wait only
                    // succeeds once synchronisation has copied it in.
                    Assert.True(Engine.WaitUntil(() => repository.Cameras.ContainsKey(2)));
                    // The text is pushed only after the camera is present, so the overlay has a
                    // camera to write to.
                    ParserEventModule.GetInstance().OnPushDataToTextOverlay("TOTAL 5.00", "1", new DateTime(2026, 12, 13, 10, 0, 0), TextOverlayMode.Default);
                }

                // Two rows are expected: one on camera 8 and one on camera 108, which is the HQ/LQ
                // camera number plus 100.
                lock (engine.Sql.Database.Lock)
                    Assert.Equal(new[] { (8, "TOTAL 5.00"), (108, "TOTAL 5.00") }, engine.Sql.Database[Database.VideoText].Rows.Select(r => (Convert.ToInt32(r["CameraID"]), (string)r["Message"])));
            }
        }

        [Fact]
        public void CommunicationContext_MarksTheGivenRowsSent_AndLeavesOtherClaimsAlone()
        {
            using (var engine = new Engine(false, "SICOM", ("SICOM", "<a/>"), ("SICOM", "<b/>")))
            {
                var ids = engine.RawData().Select(r => r.ID).ToArray();
                // Every row is marked as claimed by process 7 in status 1 before the context runs.
                // This lets the check below show that only the sent flag changes.
                lock (engine.Sql.Database.Lock)
                    foreach (var row in engine.Sql.Database[Database.RawData].Rows) { row["ProcessID"] = 7L; row["Status"] = 1; }
                var context = new CommunicationDbContext(4242, $"Data Source=127.0.0.1,{engine.Sql.Port};Initial Catalog=EZ360Communication;User ID=sa;Password=stub;Encrypt=false", 30, 0, ParserType.SICOM, 1, 0);

                // The -1 key matches no row. The call must still return true and must change only
                // the row whose ID was given.
                Assert.True(context.UpdateLocalMessagesAsSent(new[] { ids[0], -1L }));

                // The second row keeps its claim and status and has a null sent flag, so rows not
                // listed in the call are not touched.
                Assert.Equal(new[] { (ids[0], (int?)1, (bool?)true), (ids[1], (int?)1, (bool?)null) }, engine.RawData());
            }
        }
    }
}
