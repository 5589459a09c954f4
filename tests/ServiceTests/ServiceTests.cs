/*
 * Runs the service's command line as the program would: CommandLineParser turns arguments into a
 * handler, and Execute carries it out. The tests cover the help text, -updateconfig and -gui edits
 * of configuration.json, and a -console run of MainService. In that run, the service takes a
 * seeded raw-data row from SqlServerStandIn, posts it to WebServiceStandIn and marks it sent.
 * Because tests write configuration.json, they rely on the assembly-wide switch that runs them one
 * at a time.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using PrisaZa.BriteFen.Configurations;
using PrisaZa.EZ360Parser.PreParserService;
using PrisaZa.EZ360Parser.PreParserService.CommandLineHandlers;
using PrisaZa.EZ360Parser.PreParserService.CommandLineParsers;
using PrisaZa.Stubs.SqlServer;
using PrisaZa.Stubs.WebServices;
using static PrisaZa.Tests.Shared.StandIns;
using Xunit;

// Both tests that write configuration.json and the engine's singletons rule out parallel runs.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PrisaZa.ServiceTests
{
    public class ServiceTests
    {
        private const string ServiceName = "EZ360PreParser";

        [Fact]
        public void UnknownWord_ShowsHelp_ListingEveryCommand()
        {
            // An unrecognised switch yields a HelpHandler rather than an error.
            var handler = new CommandLineParser(ServiceName, new[] { "-nosuch" }).Parse();
            Assert.IsType<HelpHandler>(handler);

            var output = new StringWriter();
            var console = Console.Out;
            // Console output is captured in a StringWriter, and the original writer is restored in
            // finally so a failing Execute cannot leave later output redirected.
            Console.SetOut(output);
            try
            {
                handler.Execute();
            }
            finally
            {
                Console.SetOut(console);
            }

            foreach (var command in new[] { "-console", "-install", "-uninstall", "-start", "-stop", "-gui", "-updateconfig", "-help" })
            {
                // A space before and a line break after each switch stop one switch from matching
                // inside a longer line of text.
                Assert.Contains(" " + command + Environment.NewLine, output.ToString());
            }
        }

        [Fact]
        public void UpdateConfig_WritesTheGivenValues_IntoConfigurationJsonBesideTheProgram()
        {
            var path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "configuration.json");
            // Seeds known values, including HubName, which the update must leave untouched.
            File.WriteAllText(path, "{ \"Rows\": 500, \"CompressWebRequest\": false, \"HubName\": \"Service\", \"Scale\": 1 }");

            // A machine whose culture writes decimals with a comma still reads "1.5" as 1.5.
            var culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                // Settings are separated by @@, and each name is separated from its value by ::.
                new CommandLineParser(ServiceName, new[] { "-updateconfig", "Rows::600@@CompressWebRequest::true@@Scale::1.5" }).Parse().Execute();
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }

            var json = JObject.Parse(File.ReadAllText(path));
            Assert.Equal(600, (int)json["Rows"]);
            Assert.True((bool)json["CompressWebRequest"]);
            Assert.Equal(1.5, (double)json["Scale"]);
            Assert.Equal("Service", (string)json["HubName"]);
        }

        [Fact]
        public void Gui_SavesTheValueEditedInTheDialogOnOk_WithVerifysDefaults_IntoConfigurationJson()
        {
            // The file is placed beside ConfigManager's assembly, which is also where the test
            // later reads back the saved result.
            var path = Path.Combine(Path.GetDirectoryName(typeof(ConfigManager).Assembly.Location), "configuration.json");
            File.WriteAllText(path, "{ \"ProcessID\": 77, \"Rows\": 500 }");
            // The -gui handler shows a Windows Forms dialog, which needs an STA thread of its own;
            // IsBackground keeps a hung dialog from holding the test process open.
            var gui = new Thread(new CommandLineParser(ServiceName, new[] { "-gui" }).Parse().Execute) { IsBackground = true };
            gui.SetApartmentState(ApartmentState.STA);
            gui.Start();

            ConfigDialog dialog = null;
            // Polls until the first open form is a visible ConfigDialog, capturing it in dialog.
            Assert.True(WaitUntil(() => (dialog = Application.OpenForms.Count > 0 ? Application.OpenForms[0] as ConfigDialog : null)?.Visible == true));
            // The edit and the OK click run on the dialog's own thread through Invoke, as Windows
            // Forms requires for its controls.
            dialog.Invoke(new Action(() =>
            {
                dialog.Configuration.Rows = 600;
                dialog.AcceptButton.PerformClick();
            }));
            Assert.True(gui.Join(20000));

            var json = JObject.Parse(File.ReadAllText(path));
            Assert.Equal(600, (int)json["Rows"]);
            Assert.Equal(77, (int)json["ProcessID"]);
            Assert.Equal("Data Source = .\\EZ360; User ID = BriteFen; Password = <password>; Initial Catalog = EZ360Objects;", (string)json["ObjectsConnectionString"]);
        }

        [Fact]
        public void ConsoleRun_ParsesAClaimedMessage_PostsIt_AndMarksItSent()
        {
            // A unique temp folder holds the seed file and the log of received requests, and it is
            // deleted in finally.
            var folder = Path.Combine(Path.GetTempPath(), "servicetests-" + Guid.NewGuid().ToString("N"));
            var sql = new SqlServerStandIn();
            var webServices = new WebServiceStandIn();
            // Seeds register number 3 and one raw-data row whose terminal attribute is also 3.
            StartSql(sql, folder, new { RegisterID = 1, RegisterGUID = Guid.NewGuid(), ControllerID = 1, ModelID = 1, Name = "Register 3", Number = 3, Status = "A" },
                new[] { new { Data = "<Msg terminal=\"3\" employee_badge=\"7\"><Skim amount=\"2550\" manager=\"9\"/></Msg>", UTC = 0, CreatedOn = DateTime.UtcNow, Type = "SICOM", Source = "pos1:1" } });
            webServices.Start(FreePort(), Path.Combine(folder, "received.log"));
            try
            {
                WriteConfiguration(sql.Port, webServices.BaseAddress, new Dictionary<string, object>
                {
                    ["ProcessID"] = 1001,
                    ["ParserType"] = "SICOM",
                    // No hub listens there: the service keeps parsing while it retries.
                    ["ControlCenterServiceURL"] = $"http://127.0.0.1:{FreePort()}"
                });

                var service = new MainService { ServiceName = ServiceName };
                service.StartService(new[] { "-console" });
                // The result is asserted only after Stop, so the service is stopped even when the
                // wait times out.
                var sent = WaitUntil(() => RawData(sql).All(r => r.IsSent == true));
                service.Stop();

                Assert.True(sent);
                Assert.Equal((1, (bool?)true), RawData(sql).Select(r => (r.Status, r.IsSent)).Single());
                var request = Assert.Single(webServices.Received);
                Assert.Equal("/CashOperations", request.Path);
                // The posted body may escape quotes as &quot;, so they are restored before looking
                // for the amount.
                Assert.Contains("amount=\"2550\"", Assert.Single(request.Request.Messages).Body.Replace("&quot;", "\""));
            }
            finally
            {
                webServices.Stop();
                sql.Stop();
                Directory.Delete(folder, true);
            }
        }

        private static List<(int? Status, bool? IsSent)> RawData(SqlServerStandIn sql)
        {
            // Rows are read under the database's lock and copied into a list, so the caller never
            // enumerates them while the server writes; a null Status or IsSent stays null instead
            // of being converted.
            lock (sql.Database.Lock)
            {
                return sql.Database[Database.RawData].Rows
                    .Select(r => (r["Status"] == null ? (int?)null : Convert.ToInt32(r["Status"]), r["IsSent"] == null ? (bool?)null : Convert.ToBoolean(r["IsSent"])))
                    .ToList();
            }
        }
    }
}
