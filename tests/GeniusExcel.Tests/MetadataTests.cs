/*
 * Tests for bringing a server's metadata in and for cache invalidations. UpdateManager.Update
 * reads the catalog served by a StandInServer into a Server object, stores it through
 * MetaDataManager and GeniusDataDALC, and writes the Excel-DNA file. It reports progress through
 * OnUpdate and its outcome through Modified, DnaFileModified, UpdateFailed and a text Report, and
 * running it again after the catalog changes shows what was removed. At add-in startup the
 * invalidation dates the server reports are applied to operations and saved, and CacheUpdater
 * returns only the operations that have a newer invalidation.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Dortedex.Genius.GeniusExcel;
using Dortedex.Genius.GeniusExcel.DataAccess;
using ExcelDna.Integration;
using GeniusExcel.Core;
using GeniusExcel.Core.Cache;
using GeniusExcel.Functions;
using Xunit;
using Excel = Microsoft.Office.Interop.Excel;

namespace GeniusExcel.Tests
{
    public class MetadataUpdateTests
    {
        internal static string DnaFile
        {
            // The DNA file that gets written depends on Excel's bitness: the 64-bit target or the
            // plain one.
            get { return ExcelUtils.Is64BitExcel ? Files.ExcelDna_Target_64 : Files.ExcelDna_Target; }
        }

        /// <summary>
        /// Saves a server entry for the stand-in and brings in its metadata.
        /// </summary>
        internal static Server SaveAndUpdate(StandInServer stand)
        {
            Server server = stand.NewServer();
            MetaDataManager.SaveServer(server);
            UpdateManager manager = new UpdateManager(server);
            manager.Update();
            // The report is the assertion message, so a failed update shows its cause in the test
            // output.
            Assert.False(manager.UpdateFailed, manager.Report);
            return server;
        }

        [Fact]
        public void UpdateBringsInServicesSavesAndWritesTheDna()
        {
            using (StandInServer stand = new StandInServer())
            {
                Server server = stand.NewServer();
                MetaDataManager.SaveServer(server);
                // With the DNA file deleted, the update must write it anew, so DnaFileModified has
                // to be true.
                File.Delete(DnaFile);
                UpdateManager manager = new UpdateManager(server);
                List<UpdateEvent> progress = new List<UpdateEvent>();
                // Every progress event is collected, and the last one must be "Updating Functions"
                // at 90 percent.
                manager.OnUpdate += progress.Add;
                manager.Update();

                Assert.False(manager.UpdateFailed, manager.Report);
                Assert.True(manager.Modified);
                Assert.True(manager.DnaFileModified);
                Assert.Equal("Updating Functions", progress.Last().Status);
                Assert.Equal(90, progress.Last().PercentComplete);
                Assert.True(server.SupportsCache);
                Assert.Equal("2.1.0", server.Version);

                Operation prices = server.GetOperation(stand.Finance, "Prices");
                Assert.Equal(OperationType.Query, prices.OperationType);
                Assert.Equal(new[] { "Currency", "From" }, prices.InputParameters.Values.Select(p => p.Name));
                // Input parameters are keyed by position: index 1 is From, typed System.DateTime.
                Assert.Equal("System.DateTime", prices.InputParameters[1].DataType);
                Assert.Equal(new[] { "Date", "Currency", "Price" }, prices.Columns.Values.Select(c => c.Name));
                Assert.Equal(OperationType.Function, server.GetOperation(stand.Finance, "Divide").OperationType);
                // An operation of type Function carries no columns.
                Assert.Empty(server.GetOperation(stand.Finance, "Divide").Columns);

                // The stored copy is read back rather than the live object, to check what the
                // update saved, such as Divide's cache duration of 7200.
                Server stored = GeniusDataDALC.GetServers().Single(s => s.Namespace == stand.Namespace);
                Assert.Equal(7200, stored.GetOperation(stand.Finance, "Divide").CacheDuration);
                // The stored first column of Prices must be equal to one of the live columns,
                // found through a HashSet of them.
                Assert.Contains(stored.GetOperation(stand.Finance, "Prices").Columns[0], new HashSet<Column>(prices.Columns.Values));
                Assert.Contains("Divide(", File.ReadAllText(DnaFile));

                // A second update against an unchanged catalog must change nothing and leave the
                // DNA file as it is.
                UpdateManager again = new UpdateManager(server);
                again.Update();
                Assert.False(again.Modified, again.Report);
                Assert.False(again.DnaFileModified);

                // With Touch removed from the catalog, the next update reports its removal and
                // drops it from both the live server and the stored data, where it sat under the
                // Text service.
                stand.EditCatalog(c => c.Descendants("operation").Single(o => (string)o.Attribute("name") == "Touch").Remove());
                UpdateManager afterDrop = new UpdateManager(server);
                afterDrop.Update();
                Assert.True(afterDrop.Modified);
                Assert.Contains("Removed Operation: Touch", afterDrop.Report);
                Assert.Null(server.GetOperation("Text", "Touch"));
                Assert.Null(GeniusDataDALC.GetServers().Single(s => s.Namespace == stand.Namespace).GetOperation("Text", "Touch"));
            }
        }

        [Fact]
        public void AServerThatDoesNotAnswerFailsTheUpdate()
        {
            // ClosedUrl gives an address where nothing answers, so the update fails and its report
            // names a WebException.
            Server server = new Server { Enabled = true, Namespace = "Closed", Name = "Closed", Url1 = StandInServer.ClosedUrl(), Username = "demo", Password = "demo-password" };
            UpdateManager manager = new UpdateManager(server);
            manager.Update();
            Assert.True(manager.UpdateFailed);
            Assert.Contains("WebException", manager.Report);
        }
    }

    public class CacheInvalidationTests
    {
        [Fact]
        public void NewerInvalidationsAreTakenAtStartAndSaved()
        {
            using (StandInServer stand = new StandInServer())
            {
                Server server;
                FunctionTests.Start(stand, out server);
                Operation divide = server.GetOperation(stand.Finance, "Divide");

                // A result kept on disk by an earlier session, which the server invalidates later.
                FunctionCache earlier = new FunctionCache();
                // Divide(2,3) is stored with the result 0.5, and ShutDown keeps it on disk for the
                // next session.
                earlier.Insert(divide, new object[] { 2.0, 3.0 }, 0.5);
                earlier.ShutDown();
                // The invalidation is dated two seconds ahead and cut to whole seconds, since the
                // catalog date format carries only seconds. Without the cut, the comparison with
                // the round-tripped LastInvalidated at the end would differ by the leftover ticks.
                DateTime invalidated = DateTime.UtcNow.AddSeconds(2);
                invalidated = new DateTime(invalidated.Ticks - invalidated.Ticks % TimeSpan.TicksPerSecond, DateTimeKind.Utc);
                stand.EditCatalog(c => c.Add(new XElement("invalidation", new XAttribute("webMethodId", "101"), new XAttribute("date", invalidated.ToString("yyyy-MM-ddTHH:mm:ssZ")))));
                // From here on, method 101 answers nothing, so any value returned has to come from
                // a cache.
                FunctionTests.SetCompute(stand, "101", "none");

                Excel.Application excel = new Excel.Application();
                ThisAddIn addIn = new ThisAddIn(excel);
                addIn.Startup();
                try
                {
                    // Registering the DNA file loads the add-in's functions into this Excel
                    // instance, so that Evaluate can call Divide.
                    excel.RegisterXLL(MetadataUpdateTests.DnaFile);
                    // The file is dropped, so the server is asked, and it now answers nothing.
                    Assert.Equal(ExcelError.ExcelErrorNull, excel.Evaluate("=Divide(2,3)"));
                }
                finally
                {
                    addIn.Shutdown();
                }
                // After shutdown the live operation holds the invalidation date, and the stored
                // copy holds it too, compared in UTC.
                Assert.Equal(invalidated, divide.LastInvalidated);
                Server stored = GeniusDataDALC.GetServers().Single(s => s.Namespace == stand.Namespace);
                Assert.Equal(invalidated, stored.GetOperation(stand.Finance, "Divide").LastInvalidated.Value.ToUniversalTime());

                // Nothing newer than what the operations know.
                Assert.Empty(new CacheUpdater().UpdateCache(server));

                // A later invalidation, one minute on, for method 102.
                stand.EditCatalog(c => c.Add(new XElement("invalidation", new XAttribute("webMethodId", "102"), new XAttribute("date", invalidated.AddMinutes(1).ToString("yyyy-MM-ddTHH:mm:ssZ")))));
                // While SupportsCache is false, the no-argument UpdateCache returns nothing.
                server.SupportsCache = false;
                Assert.Empty(new CacheUpdater().UpdateCache());
                server.SupportsCache = true;
                // IsoDate is the only operation whose invalidation is newer than its own
                // LastInvalidated.
                Assert.Equal("IsoDate", new CacheUpdater().UpdateCache(server).Single().Name);
            }
        }
    }
}
