/*
 * Runs the UI program's entry point on its own STA thread against a seeded SqlServerStandIn and
 * WebServiceStandIn, then clicks the MainForm toolbar in order: Initialize, Start, Stop, Exit.
 * Each click waits for a visible effect before the next one. After Initialize, Start becomes
 * enabled. After Start, the row is marked sent and the Parsed label reads 1. After Stop, Start is
 * enabled again, and after Exit the thread ends.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using PrisaZa.EZ360Parser.PreParserUI;
using PrisaZa.Stubs.SqlServer;
using PrisaZa.Stubs.WebServices;
using static PrisaZa.Tests.Shared.StandIns;
using Xunit;

// NLog's configuration (set by ServiceLogsManagerTests) and the engine's singletons rule out parallel runs.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PrisaZa.UiTests
{
    /// <summary>
    /// The UI window as 010's Program.Main opens it, driven through its toolbar buttons.
    /// </summary>
    public class MainFormTests
    {
        [Fact]
        public void InitializeThenStart_ParsesTheSeededRow_PostsIt_MarksItSent_AndCountsItParsed()
        {
            var folder = Path.Combine(Path.GetTempPath(), "uitests-" + Guid.NewGuid().ToString("N"));
            var sql = new SqlServerStandIn();
            var webServices = new WebServiceStandIn();
            StartSql(sql, folder, new { RegisterID = 1, RegisterGUID = Guid.NewGuid(), ControllerID = 1, ModelID = 1, Name = "Register 2", Number = 2, Status = "A" },
                new[] { new { Data = "<Msg terminal=\"2\" employee_badge=\"7\"><Skim amount=\"2550\" manager=\"9\"/></Msg>", UTC = 0, CreatedOn = DateTime.UtcNow, Type = "SICOM", Source = "pos1:2" } });
            webServices.Start(FreePort(), Path.Combine(folder, "received.log"));
            try
            {
                WriteConfiguration(sql.Port, webServices.BaseAddress, new Dictionary<string, object> { ["ProcessID"] = 1001, ["ParserType"] = "SICOM" });
                // Invoking EntryPoint by reflection runs Main as a program start would, and the
                // background flag keeps a hung window from holding the test process open.
                var ui = new Thread(() => typeof(MainForm).Assembly.EntryPoint.Invoke(null, null)) { IsBackground = true };
                ui.SetApartmentState(ApartmentState.STA);
                ui.Start();

                MainForm form = null;
                Assert.True(WaitUntil(() => (form = Application.OpenForms.Count > 0 ? Application.OpenForms[0] as MainForm : null)?.Visible == true));
                // Reads a private toolbar field by reflection and runs use on the form's own
                // thread through Invoke, returning its result.
                object OnUi(string field, Func<ToolStripItem, object> use) => form.Invoke(new Func<object>(() => use((ToolStripItem)typeof(MainForm).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form))));
                void Click(string button) => OnUi(button, b => { b.PerformClick(); return null; });

                Click("tsbInitialize");
                // The test treats an enabled Start button as the sign that initialization has
                // finished.
                Assert.True(WaitUntil(() => (bool)OnUi("tsbStart", b => b.Enabled)));
                Click("tsbStart");
                Assert.True(WaitUntil(() => { lock (sql.Database.Lock) return sql.Database[Database.RawData].Rows.All(r => Equals(r["IsSent"], true)); }));
                // The label must read exactly Parsed: 1, the count for the one seeded row.
                Assert.True(WaitUntil(() => (string)OnUi("tsslParsed", l => l.Text) == "Parsed: 1"));
                Click("tsbStop");
                Assert.True(WaitUntil(() => (bool)OnUi("tsbStart", b => b.Enabled)));
                Click("tsbExit");
                // Exit must end Main, and with it the thread, within 20 seconds.
                Assert.True(ui.Join(20000));

                Assert.Equal("/CashOperations", Assert.Single(webServices.Received).Path);
            }
            finally
            {
                webServices.Stop();
                sql.Stop();
                Directory.Delete(folder, true);
            }
        }
    }
}
