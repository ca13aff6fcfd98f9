/*
 * Tests for two logs: the operation call log kept by OperationLogger, and the event log. Calls
 * logged through the static OperationLogger stay in memory until SaveLogs writes them to a daily
 * file in the Logs folder. GetOperationCalls lists both saved and unsaved calls, newest first, and
 * ClearLogs removes older daily files, plus today's only when asked. Event entries written by
 * Logger are read back and cleared through GeniusLogsDALC, while the core Logger writes its
 * warnings into the file at LogFiles.EventLogsFile.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Dortedex.Genius.GeniusExcel;
using Dortedex.Genius.GeniusExcel.DataAccess;
using Dortedex.Genius.GeniusExcel.Helpers;
using Xunit;

namespace GeniusExcel.Tests
{
    public class LogTests
    {
        [Fact]
        public void OperationCallsAreReadBackNewestFirst()
        {
            // Parameters are read back joined with "; " and the result as text: {1, "a"} becomes
            // "1; a" and 3.5 becomes "3.5", as the asserts on row 1 check.
            OperationLogger.LogOperationCall("FirstCall", new object[] { 1, "a" }, 3.5, 0.1, false);
            OperationLogger.LogOperationCall("SecondCall", null, null, 0.2, true);
            OperationLogger.SaveLogs();

            // Row 0 holds the newest call, so SecondCall, logged last, comes before FirstCall.
            DataTable calls = OperationLogger.GetOperationCalls().Tables[0];
            Assert.Equal("SecondCall", calls.Rows[0]["Operation"]);
            Assert.Equal(true, calls.Rows[0]["Cached"]);
            Assert.Equal("FirstCall", calls.Rows[1]["Operation"]);
            Assert.Equal("1; a", calls.Rows[1]["Parameters"]);
            Assert.Equal("3.5", calls.Rows[1]["Result"]);

            // A call not yet saved is listed too.
            OperationLogger.LogOperationCall("NotYetSaved", null, 1, 0, false);
            Assert.Equal("NotYetSaved", OperationLogger.GetOperationCalls().Tables[0].Rows[0]["Operation"]);

            // A second Excel saves its shorter list over the day's file, which then holds that list alone.
            OperationLogger.ClearLogs(true);
            OperationLoggerImplementation other = new OperationLoggerImplementation();
            other.LogOperationCall("OtherExcel", null, 1, 0, false);
            OperationLogger.SaveLogs();
            other.Dispose();
            // The daily file sits in the Logs folder under ApplicationData_GeniusExcel and is
            // named OperationCalls_ plus today's date as yyyyMMdd, with a .log extension.
            string file = Path.Combine(Folders.ApplicationData_GeniusExcel + "Logs", "OperationCalls_" + DateTime.Now.ToString("yyyyMMdd") + ".log");
            // The file is read only after the other logger is disposed, and it must hold exactly
            // one entry, whose o element is OtherExcel.
            Assert.Equal("OtherExcel", XDocument.Load(file).Root.Elements().Single().Element("o").Value);
        }

        [Fact]
        public void ClearLogsKeepsTodaysFileUnlessAsked()
        {
            OperationLogger.LogOperationCall("Kept", null, 1, 0, false);
            OperationLogger.SaveLogs();
            string logs = Folders.ApplicationData_GeniusExcel + "Logs";
            // An empty file dated in the past, which ClearLogs(false) must remove while keeping
            // today's file.
            string old = Path.Combine(logs, "OperationCalls_20200101.log");
            File.WriteAllText(old, "");

            Assert.True(OperationLogger.ClearLogs(false));
            Assert.False(File.Exists(old));
            Assert.Contains(Directory.GetFiles(logs), f => f.Contains(DateTime.Now.ToString("yyyyMMdd")));

            // With true, today's file is removed as well, and the in-memory list is left empty.
            Assert.True(OperationLogger.ClearLogs(true));
            Assert.DoesNotContain(Directory.GetFiles(logs), f => f.ToLower().Contains("operationcalls"));
            Assert.Empty(OperationLogger.GetOperationCalls().Tables[0].Rows);
            // Saving an empty list writes no file.
            OperationLogger.SaveLogs();
            Assert.DoesNotContain(Directory.GetFiles(logs), f => f.ToLower().Contains("operationcalls"));
        }

        [Fact]
        public void EventLogRoundTrip()
        {
            Logger.LogInformation("Information for the event log");
            Logger.LogException("Failed step", new InvalidOperationException("boom"));

            var entries = GeniusLogsDALC.GetLogs();
            Assert.Contains(entries, e => e.Message == "Information for the event log" && e.EntryType == "Information");
            // An exception entry's message is the step text, then " - ", then the exception's type
            // and message.
            Assert.Contains(entries, e => e.EntryType == "Error" && e.Message.StartsWith("Failed step - System.InvalidOperationException: boom"));

            GeniusLogsDALC.ClearLogs();
            Assert.Empty(GeniusLogsDALC.GetLogs());

            // Warn writes one line to the event logs file made of WARN, the message, " - " and the
            // details.
            global::GeniusExcel.Core.Logging.Logger.Warn("Core warning", "details");
            Assert.Contains("WARN Core warning - details", File.ReadAllText(LogFiles.EventLogsFile));
        }
    }
}
