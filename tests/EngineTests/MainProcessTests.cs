using System.Linq;
using System.Threading;
using PrisaZa.BriteFen.Objects.Messages;
using PrisaZa.BriteFen.Objects.Parsers;
using PrisaZa.EZ360DataInterface.Objects;
using PrisaZa.EZ360Parser.PreParser;
using PrisaZa.EZ360Parser.PreParser.Modules;
using Xunit;

namespace PrisaZa.EngineTests
{
    public class MainProcessTests
    {
        [Fact]
        public void StartedProcess_ParsesClaimedMessages_PostsThem_MarksThemSent_AndMarksForeignOnesInvalid()
        {
            using (var engine = new Engine(false, "APPLEBEES", ("APPLEBEES", "<Check Number=\"17\">1.00</Check>"), ("SICOM", "<Order/>")))
            {
                var ids = engine.RawData().Select(r => r.ID).ToArray();

                using (var process = new MainProcess())
                {
                    Assert.True(process.Initialize());
                    Assert.True(process.Start());

                    Assert.True(Engine.WaitUntil(() => engine.RawData().Any(r => r.ID == ids[0] && r.IsSent == true)
                                                       && engine.RawData().Any(r => r.ID == ids[1] && r.Status != 0)));
                    process.Stop();
                    Assert.False(process.IsProcessing);
                }

                var rows = engine.RawData();
                Assert.Equal(((int?)(int)MessageStatus.PARSED, (bool?)true), rows.Where(r => r.ID == ids[0]).Select(r => (r.Status, r.IsSent)).Single());
                Assert.Equal(((int?)(int)MessageStatus.PREPARSER_ERROR_INVAILD_INPUT_DATA, (bool?)null), rows.Where(r => r.ID == ids[1]).Select(r => (r.Status, r.IsSent)).Single());

                var request = Assert.Single(engine.WebServices.Received);
                Assert.Equal("/Data", request.Path);
                Assert.Equal(XParserType.APPLEBEES, request.Request.Parser);
                var message = Assert.Single(request.Request.Messages);
                Assert.Equal(new[] { ids[0] }, message.RawDataIDs);
                Assert.Contains("Number=\"17\"", message.Body.Replace("&quot;", "\""));
            }
        }

        [Fact]
        public void AutoRecognition_MovesAnUnknownTypeOutOfTheQueue_AndLeavesTheRecognisedMessageToBeParsed()
        {
            using (var engine = new Engine(true, "APPLEBEES", ("NOSUCHPOS", "<x/>"), ("Applebees", "<Check/>")))
            {
                var ids = engine.RawData().Select(r => r.ID).ToArray();
                var configurationModule = new ConfigurationModule();
                Assert.True(configurationModule.LoadConfiguration());
                var repositoryControllerModule = new RepositoryControllerModule();
                Assert.True(repositoryControllerModule.LoadRepository(configurationModule.GetConfiguration));
                try
                {
                    var parserType = new AutoRecognitionModule(repositoryControllerModule, configurationModule).GetParserType(CancellationToken.None);

                    Assert.Equal(ParserType.APPLEBEES, parserType);
                    var rows = engine.RawData();
                    Assert.Equal((int)MessageStatus.PREPARSER_ERROR_UNKNOWN_PREPARSER_TYPE, rows.Single(r => r.ID == ids[0]).Status);
                    Assert.Equal((int)MessageStatus.PROCESSING, rows.Single(r => r.ID == ids[1]).Status);
                }
                finally
                {
                    repositoryControllerModule.CleanUp();
                }
            }
        }
    }
}
