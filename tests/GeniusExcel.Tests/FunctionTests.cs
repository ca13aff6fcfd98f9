using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Xml.Linq;
using Dortedex.Genius.GeniusExcel;
using Dortedex.Genius.GeniusExcel.Helpers;
using ExcelDna.Integration;
using GeniusExcel.Functions;
using Xunit;

namespace GeniusExcel.Tests
{
    public class FunctionTests
    {
        /// <summary>
        /// A profile with just the stand-in's server, its metadata brought in, and the generated
        /// .dna loaded in the Excel-DNA stand-in.
        /// </summary>
        internal static DnaLibrary Start(StandInServer stand, out Server server)
        {
            MetaDataManager.Servers.Clear();
            server = MetadataUpdateTests.SaveAndUpdate(stand);
            MetaDataManager.UpdateDna();
            return DnaLibrary.Load(MetadataUpdateTests.DnaFile);
        }

        internal static void SetCompute(StandInServer stand, string operationId, string computation)
        {
            // Single throws unless exactly one operation has that id, so a wrong id fails the test
            // at once.
            stand.EditCatalog(c => c.Descendants("operation").Single(o => (string)o.Attribute("id") == operationId).SetAttributeValue("compute", computation));
        }

        [Fact]
        public void GeneratedDnaOffersOneFunctionPerFunctionOperation()
        {
            // A second Divide, and a name that is the same identifier as its renamed function.
            using (StandInServer stand = new StandInServer(c => c.Elements("service").Last().Add(
                new XElement("operation", new XAttribute("id", "203"), new XAttribute("name", "Divide"), new XAttribute("type", "System.Double"),
                    new XAttribute("useCache", "false"), new XAttribute("cacheDuration", "0"), new XAttribute("compute", "divide")),
                new XElement("operation", new XAttribute("id", "204"), new XAttribute("name", "Divide Text"), new XAttribute("type", "System.Double"),
                    new XAttribute("useCache", "false"), new XAttribute("cacheDuration", "0"), new XAttribute("compute", "divide")))))
            {
                Server server;
                DnaLibrary library = Start(stand, out server);

                // Names are sorted ordinally. The expected list holds the internal functions, plus
                // the second Divide as Divide_Text. It also holds "Divide Text", whose identifier
                // would clash with that name, as Divide_Text_Text.
                Assert.Equal(
                    new[] { "ChangeCacheDuration", "ClearGeniusFunctions", "Divide", "Divide_Text", "Divide_Text_Text", "Greeting", "IsoDate", "SaveGeniusLogs", "SetHideErrors", "SetLogOperationCalls", "ShutDownFunctions" },
                    library.FunctionNames.OrderBy(n => n, StringComparer.Ordinal));
                Assert.Equal("Hello, Ann!", library.Call("Greeting", "Ann"));
            }
        }

        [Fact]
        public void WorksheetFunctionsCallTheServer()
        {
            using (StandInServer stand = new StandInServer())
            using (StandInServer alternate = new StandInServer())
            {
                Server server;
                DnaLibrary library = Start(stand, out server);

                Assert.Equal(2m, library.Call("Divide", 6.0, 3.0));
                // Answered from the cache: the server would now answer nothing.
                SetCompute(stand, "101", "none");
                Assert.Equal(2m, library.Call("Divide", 6.0, 3.0));
                // 6, 2 was never asked before, so it reaches the server, which now answers
                // nothing, giving #NULL!.
                Assert.Equal(ExcelError.ExcelErrorNull, library.Call("Divide", 6.0, 2.0));
                SetCompute(stand, "101", "divide");

                // An Excel date serial reaches the server as that date.
                Assert.Equal("2023-03-15", library.Call("IsoDate", 45000.0));
                Assert.Equal(ExcelError.ExcelErrorValue, library.Call("IsoDate", "not a date"));
                // Characters special to XML and HTML must come back unchanged.
                Assert.Equal("Hello, A & B <c>!", library.Call("Greeting", "A & B <c>"));

                Assert.Equal(ExcelError.ExcelErrorValue, library.Call("Divide", 1.0, 0.0));
                library.Call("SetHideErrors", "True");
                Assert.Equal(string.Empty, library.Call("Divide", 2.0, 0.0));
                library.Call("SetHideErrors", "False");

                // A session the server forgot is renewed once.
                stand.Server.ForgetSessions();
                // 10/4 is a new pair of arguments, so 2.5 can only come from the server after a
                // new session.
                Assert.Equal(2.5m, library.Call("Divide", 10.0, 4.0));

                // Url1 stops answering: the call fails over to Url2.
                server.Url2 = alternate.Url;
                stand.Dispose();
                Assert.Equal(3m, library.Call("Divide", 9.0, 3.0));

                server.Services["Text"].Operations.Remove("Greeting");
                // With Greeting gone from the loaded metadata, the function is expected to give
                // #NAME?.
                Assert.Equal(ExcelError.ExcelErrorName, library.Call("Greeting", "Ann"));
            }
        }

        [Fact]
        public void ASettingsChangeRenewsTheServersOfTheCalculationThread()
        {
            using (StandInServer stand = new StandInServer())
            using (StandInServer moved = new StandInServer())
            {
                Server server;
                DnaLibrary library = Start(stand, out server);
                Assert.Equal(2m, library.Call("Divide", 4.0, 2.0));

                // The server moves, the old address answers nothing, and the settings file changes:
                // its watcher runs on a thread of its own (raised here, as Mono's watcher does not
                // follow the folder's backslash path).
                server.Url1 = moved.Url;
                // The old address now answers nothing and 6/2 is uncached, so 3 can only come from
                // the moved server.
                SetCompute(stand, "101", "none");
                MethodInfo changed = typeof(Executor).GetMethod("watcher_Changed", BindingFlags.NonPublic | BindingFlags.Static);
                // The handler is invoked with null sender and arguments on a new thread, and
                // joined, so the reload finishes before the next call.
                Thread watcher = new Thread(() => changed.Invoke(null, new object[] { null, null }));
                watcher.Start();
                watcher.Join();
                Assert.Equal(3m, library.Call("Divide", 6.0, 2.0));
            }
        }

        [Fact]
        public void InternalFunctionsControlTheNextCalls()
        {
            using (StandInServer stand = new StandInServer())
            {
                Server server;
                DnaLibrary library = Start(stand, out server);

                library.Call("SetLogOperationCalls", "True");
                Assert.Equal("Hello, Bo!", library.Call("Greeting", "Bo"));
                library.Call("SaveGeniusLogs");
                library.Call("SetLogOperationCalls", "False");
                Assert.Contains(OperationLogger.GetOperationCalls().Tables[0].Rows.Cast<System.Data.DataRow>(), r => (string)r["Operation"] == "Greeting" && (string)r["Parameters"] == "Bo");

                Assert.Equal(4m, library.Call("Divide", 8.0, 2.0));
                SetCompute(stand, "101", "none");
                Assert.Equal(4m, library.Call("Divide", 8.0, 2.0));
                // "invalidate" as the duration argument drops the cached 8/2, so with the server
                // answering nothing the next call gives #NULL!; 1 is the expected return.
                Assert.Equal(1, library.Call("ChangeCacheDuration", stand.Namespace, stand.Finance, "101", "invalidate", "", ""));
                Assert.Equal(ExcelError.ExcelErrorNull, library.Call("Divide", 8.0, 2.0));
                SetCompute(stand, "101", "divide");

                // "-1" is expected to land on the server's operation as CacheDuration -1, and 10/2
                // is then still computed.
                Assert.Equal(1, library.Call("ChangeCacheDuration", stand.Namespace, stand.Finance, "101", "-1", "", "False"));
                Operation divide = server.GetOperation(stand.Finance, "Divide");
                Assert.Equal(-1, divide.CacheDuration);
                Assert.Equal(5m, library.Call("Divide", 10.0, 2.0));

                string cacheFile = Folders.FunctionCache + stand.Finance + ".Divide.json";
                // Deleting first means the file can only exist afterwards if ShutDownFunctions
                // wrote it.
                File.Delete(cacheFile);
                Assert.Equal(1, library.Call("ShutDownFunctions"));
                Assert.True(File.Exists(cacheFile));
            }
        }
    }
}
