using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Dortedex.Genius.GeniusExcel;
using Dortedex.Genius.GeniusExcel.DataAccess;
using GeniusExcel.Core;
using GeniusExcel.Core.Cache;
using Xunit;

namespace GeniusExcel.Tests
{
    public class MetadataUpdateTests
    {
        internal static string DnaFile
        {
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
                File.Delete(DnaFile);
                UpdateManager manager = new UpdateManager(server);
                List<UpdateEvent> progress = new List<UpdateEvent>();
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
                Assert.Equal("System.DateTime", prices.InputParameters[1].DataType);
                Assert.Equal(new[] { "Date", "Currency", "Price" }, prices.Columns.Values.Select(c => c.Name));
                Assert.Equal(OperationType.Function, server.GetOperation(stand.Finance, "Divide").OperationType);
                Assert.Empty(server.GetOperation(stand.Finance, "Divide").Columns);

                Server stored = GeniusDataDALC.GetServers().Single(s => s.Namespace == stand.Namespace);
                Assert.Equal(7200, stored.GetOperation(stand.Finance, "Divide").CacheDuration);
                Assert.Contains("Divide(", File.ReadAllText(DnaFile));

                UpdateManager again = new UpdateManager(server);
                again.Update();
                Assert.False(again.Modified, again.Report);
                Assert.False(again.DnaFileModified);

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
        public void NewerInvalidationsAreTakenAndSaved()
        {
            using (StandInServer stand = new StandInServer())
            {
                Server server = MetadataUpdateTests.SaveAndUpdate(stand);
                Operation divide = server.GetOperation(stand.Finance, "Divide");
                divide.LastInvalidated = new DateTime(2019, 1, 1, 0, 0, 0, DateTimeKind.Utc);

                List<Operation> updated = new CacheUpdater().UpdateCache();
                Assert.Equal(new[] { divide }, updated);
                Assert.Equal(new DateTime(2020, 1, 1, 0, 0, 0, DateTimeKind.Utc), divide.LastInvalidated);
                Server stored = GeniusDataDALC.GetServers().Single(s => s.Namespace == stand.Namespace);
                Assert.Equal(new DateTime(2020, 1, 1), stored.GetOperation(stand.Finance, "Divide").LastInvalidated.Value.ToUniversalTime());

                // Nothing newer than what the operations know.
                Assert.Empty(new CacheUpdater().UpdateCache(server));

                stand.EditCatalog(c => c.Add(new XElement("invalidation", new XAttribute("webMethodId", "102"), new XAttribute("date", "2021-05-01T00:00:00Z"))));
                server.SupportsCache = false;
                Assert.Empty(new CacheUpdater().UpdateCache());
                server.SupportsCache = true;
                Assert.Equal("IsoDate", new CacheUpdater().UpdateCache(server).Single().Name);
            }
        }
    }
}
