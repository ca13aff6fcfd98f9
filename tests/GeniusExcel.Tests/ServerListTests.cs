/*
 * Tests that servers saved through MetaDataManager can be read back through GeniusDataDALC,
 * disabled, deleted and searched for operations. Both tests share MetaDataManager's static state
 * and the stored server list. To keep their entries apart, each test uses its own namespace:
 * ListA, ListB or ListC. NewServer builds each entry with one Rates service holding one GetRate
 * operation with ID "11". Lists checks the operations table for a namespace.
 */
using System;
using System.Data;
using System.Linq;
using Dortedex.Genius.GeniusExcel;
using Dortedex.Genius.GeniusExcel.DataAccess;
using Xunit;

namespace GeniusExcel.Tests
{
    public class ServerListTests
    {
        internal static Server NewServer(string nameSpace, string url)
        {
            Server server = new Server { Enabled = true, Name = nameSpace + " server", Namespace = nameSpace, Url1 = url, Url2 = "" };
            Service service = new Service(nameSpace, "1", "Rates", "Rates service");
            service.Operations.Add("GetRate", new Operation(nameSpace, "Rates", "11", "GetRate", "A rate", "System.Double", true, 60));
            server.Services.Add(service.Name, service);
            return server;
        }

        private static bool Lists(string nameSpace)
        {
            // Rows are matched on the Server column against the namespace, not against the display
            // Name, which NewServer sets to the namespace plus " server".
            return MetaDataManager.GetOperationsDataTable().Rows.Cast<DataRow>().Any(row => (string)row["Server"] == nameSpace);
        }

        [Fact]
        public void SaveReloadToggleAndDelete()
        {
            MetaDataManager.SaveServer(NewServer("ListA", "http://a.invalid/webservices/excelservice.asmx"));
            MetaDataManager.SaveServer(NewServer("ListB", "http://b.invalid/webservices/excelservice.asmx"));

            // What a new start reads from GeniusData.xml.
            var stored = GeniusDataDALC.GetServers();
            Server storedA = stored.Single(s => s.Namespace == "ListA");
            // Reloading keeps the services and operations as well as the server fields, so the
            // operation ID set in NewServer comes back.
            Assert.Equal("11", storedA.GetOperation("Rates", "GetRate").ID);
            Assert.Contains(stored, s => s.Namespace == "ListB");

            Assert.True(Lists("ListA"));
            // Disabling a server removes its operations from the operations table and also writes
            // the disabled flag to storage, as the next asserts show.
            MetaDataManager.ToggleServerEnabled(MetaDataManager.GetServer("ListA"));
            Assert.False(Lists("ListA"));
            Assert.False(GeniusDataDALC.GetServers().Single(s => s.Namespace == "ListA").Enabled);

            // The host here differs in case from the saved URL, yet the entry still leaves both
            // storage and the Servers dictionary.
            MetaDataManager.DeleteServer("ListB", "http://B.invalid/webservices/excelservice.asmx");
            Assert.DoesNotContain(GeniusDataDALC.GetServers(), s => s.Namespace == "ListB");
            Assert.False(MetaDataManager.Servers.ContainsKey("ListB"));

            // Assert.Throws matches the exact type, so an unknown namespace raises a plain
            // Exception rather than a subclass.
            Exception ex = Assert.Throws<Exception>(() => MetaDataManager.GetServer("NoSuchServer"));
            Assert.Equal("Server does not exist. Check your settings.", ex.Message);
        }

        [Fact]
        public void OperationsAreLookedUpByConnectionAndByIds()
        {
            MetaDataManager.SaveServer(NewServer("ListC", "http://c.invalid/webservices/excelservice.asmx"));

            // The operation is found from the svr, svc and op query values. The extra p0 value
            // does not block the match.
            Operation operation = MetaDataManager.GetOperationByConnection("URL;http://localhost:7982/GeniusExcel/Default.aspx?svr=ListC&svc=Rates&op=GetRate&p0=1");
            Assert.Same(operation, MetaDataManager.GetOperationByIds("ListC", "Rates", "11"));
            // An unknown operation name gives null instead of throwing, unlike GetServer.
            Assert.Null(MetaDataManager.GetOperationByConnection("URL;http://localhost:7982/GeniusExcel/Default.aspx?svr=ListC&svc=Rates&op=Missing"));
            // Formula detection ignores case and finds a function nested inside another one.
            Assert.True(MetaDataManager.ContainsGeniusFormula("=SUM(getrate(A1))"));
        }
    }
}
