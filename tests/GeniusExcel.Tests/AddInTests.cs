using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Dortedex.Genius.GeniusExcel;
using Dortedex.Genius.GeniusExcel.Helpers;
using ExcelDna.Integration;
using GeniusExcel.TaskPanes;
using Xunit;
using Excel = Microsoft.Office.Interop.Excel;

namespace GeniusExcel.Tests
{
    public class AddInTests
    {
        /// <summary>
        /// Excel with the add-in started and the generated functions of the stand-in's server
        /// registered.
        /// </summary>
        internal static ThisAddIn StartExcel(StandInServer stand, out Server server)
        {
            FunctionTests.Start(stand, out server);
            Excel.Application application = new Excel.Application();
            ThisAddIn addIn = new ThisAddIn(application);
            addIn.Startup();
            application.RegisterXLL(MetadataUpdateTests.DnaFile);
            return addIn;
        }

        [Fact]
        public void MacrosControlTheFunctions()
        {
            using (StandInServer stand = new StandInServer())
            {
                Server server;
                ThisAddIn addIn = StartExcel(stand, out server);
                try
                {
                    Excel.Application excel = addIn.Application;

                    VBAAgent.SetHideErrors(true);
                    Assert.Equal(string.Empty, excel.Evaluate("=Divide(1,0)"));
                    VBAAgent.SetHideErrors(false);
                    Assert.Equal(ExcelError.ExcelErrorValue, excel.Evaluate("=Divide(1,0)"));

                    VBAAgent.SetLogOperationCalls(true);
                    excel.Evaluate("=Greeting(\"Cy\")");
                    VBAAgent.SetLogOperationCalls(false);

                    // This is a cache round trip. 8/2 is cached, then the server answers nothing
                    // yet 4 still comes back. ClearFunctions empties the cache, so the call yields
                    // #NULL!. After computing is restored and the operation invalidated, the
                    // server answers 4 again.
                    Assert.Equal(4m, excel.Evaluate("=Divide(8,2)"));
                    FunctionTests.SetCompute(stand, "101", "none");
                    Assert.Equal(4m, excel.Evaluate("=Divide(8,2)"));
                    VBAAgent.ClearFunctions();
                    Assert.Equal(ExcelError.ExcelErrorNull, excel.Evaluate("=Divide(8,2)"));
                    FunctionTests.SetCompute(stand, "101", "divide");
                    VBAAgent.InvalidateCache(new Operation(stand.Namespace, stand.Finance, "101", "Divide", "", "System.Double", true, 0));
                    Assert.Equal(4m, excel.Evaluate("=Divide(8,2)"));

                    // The add-in's own copy of the operation, with new cache settings.
                    Operation edited = new Operation(stand.Namespace, stand.Finance, "101", "Divide", "", "System.Double", true, 1) { ExpirationTime = "", CachePastDatesOnly = true };
                    VBAAgent.ChangeCache(edited);
                    // GetOperation returns the server's operation, so these asserts check that
                    // ChangeCache carried the new settings over from the edited copy.
                    Operation used = server.GetOperation(stand.Finance, "Divide");
                    Assert.Equal(1, used.CacheDuration);
                    Assert.True(used.CachePastDatesOnly);
                    Assert.Equal(3m, excel.Evaluate("=Divide(9,3)"));
                    FunctionTests.SetCompute(stand, "101", "none");
                    // 2100 ms outlasts the 1-second duration by 1.1 s, so 9/3 is no longer cached
                    // and the server, answering nothing, gives #NULL!.
                    Thread.Sleep(2100);
                    Assert.Equal(ExcelError.ExcelErrorNull, excel.Evaluate("=Divide(9,3)"));
                    FunctionTests.SetCompute(stand, "101", "divide");

                    VBAAgent.ChangeCache(new Operation(stand.Namespace, stand.Finance, "101", "Divide", "", "System.Double", true, 7200) { ExpirationTime = "" });
                    Assert.Equal(5m, excel.Evaluate("=Divide(10,2)"));
                    string cacheFile = Folders.FunctionCache + stand.Finance + ".Divide.json";
                    // Deleting first means the file can only exist afterwards if Shutdown wrote
                    // it; 7200 seconds is over the one hour that CacheTests shows results must
                    // live to be saved.
                    File.Delete(cacheFile);
                    addIn.Shutdown();
                    Assert.True(File.Exists(cacheFile));
                    Assert.Contains(OperationLogger.GetOperationCalls().Tables[0].Rows.Cast<System.Data.DataRow>(), r => (string)r["Operation"] == "Greeting" && (string)r["Parameters"] == "Cy");
                }
                finally
                {
                    addIn.Shutdown();
                }
            }
        }

        [Fact]
        public void AMacroThatIsNotThereIsLoggedOrShown()
        {
            // Only constructed: nothing is registered with this application, so the macros
            // VBAAgent calls are not there.
            new ThisAddIn(new Excel.Application());
            VBAAgent.SetLogOperationCalls(true);
            // A missing macro behind SetLogOperationCalls only goes to the event log, while
            // SetHideErrors lets the COMException through.
            Assert.Contains("Error calling SetLogOperationCalls - System.Runtime.InteropServices.COMException", File.ReadAllText(LogFiles.EventLogsFile));
            Assert.Throws<System.Runtime.InteropServices.COMException>(() => VBAAgent.SetHideErrors(true));

            string shown = null;
            // A Windows Forms timer ticks through the message loop, which a modal dialog keeps
            // running while ClearFunctions waits. Every 200 ms it records the open forms' texts
            // and closes them, letting ClearFunctions return.
            System.Windows.Forms.Timer closer = new System.Windows.Forms.Timer { Interval = 200 };
            closer.Tick += (sender, e) =>
            {
                foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                {
                    shown = string.Join(" ", form.Controls.Cast<Control>().Select(c => c.Text)) + " " + form.Text;
                    form.Close();
                }
            };
            closer.Start();
            VBAAgent.ClearFunctions();
            closer.Stop();
            Assert.Contains("Genius Excel", shown);
        }

        [Fact]
        public void OperationTypeColumnShowsTheTypeImage()
        {
            // Reads the private static images by reflection, so the asserts below can compare by
            // reference: the cell must hand out these very instances.
            Image queryImage = (Image)typeof(OperationTypeImageCell).GetField("queryImage", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            Image functionImage = (Image)typeof(OperationTypeImageCell).GetField("functionImage", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            Assert.NotNull(queryImage);
            Assert.NotNull(functionImage);

            using (Form form = new Form())
            {
                DataGridView grid = new DataGridView { AllowUserToAddRows = true };
                grid.Columns.Add(new OperationTypeImageColumn { Name = "Type" });
                form.Controls.Add(grid);
                form.Show();
                grid.Rows.Add("Query");
                grid.Rows.Add("Function");

                Assert.Same(queryImage, grid.Rows[0].Cells[0].FormattedValue);
                Assert.Same(functionImage, grid.Rows[1].Cells[0].FormattedValue);
                // The row added by AllowUserToAddRows sits at NewRowIndex, after the two added
                // rows, and its default value is expected to be "Function".
                Assert.Equal("Function", grid.Rows[grid.NewRowIndex].Cells[0].DefaultNewRowValue);
            }
        }

        [Fact]
        public void HostProgramEvaluatesAFormula()
        {
            using (StandInServer stand = new StandInServer())
            {
                ProcessStartInfo info = new ProcessStartInfo("mono", "ExcelHost.exe server " + stand.Server.Url + " demo demo-password =Divide(2,3)") { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
                // Points XDG_CONFIG_HOME at a new temp folder that does not yet exist, so settings
                // the host keeps in Mono's application data folder start empty and stay apart from
                // the user's.
                info.EnvironmentVariables["XDG_CONFIG_HOME"] = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
                Process host = Process.Start(info);
                // Reading the output to its end before WaitForExit keeps the host from stalling on
                // a full output pipe.
                string output = host.StandardOutput.ReadToEnd();
                host.WaitForExit(60000);
                // 2/3 prints as 0.6666..., and the check needs only that prefix; on failure the
                // message carries both the output and the error text.
                Assert.True(output.Contains("=Divide(2,3) -> 0.666666"), output + host.StandardError.ReadToEnd());
                Assert.Equal(0, host.ExitCode);
            }
        }
    }
}
