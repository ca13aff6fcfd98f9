/*
 * Static pass-through to GeniusLogsDALC.WriteLine: exceptions are written as Error entries, other
 * messages as Information unless the caller supplies a category.
 */
using System;
using System.Diagnostics;
using Dortedex.Genius.GeniusExcel.DataAccess;

namespace Dortedex.Genius.GeniusExcel
{
    public class Logger
    {
        public static void LogException(Exception ex)
        {
            GeniusLogsDALC.WriteLine(EventLogEntryType.Error, ex.ToString());
        }

        public static void LogException(string details, Exception ex)
        {
            // The exception is formatted by its ToString, so the entry reads the details, then " -
            // ", then the exception type, message and stack trace.
            GeniusLogsDALC.WriteLine(EventLogEntryType.Error, string.Format("{0} - {1}", details, ex));
        }

        public static void LogInformation(EventLogEntryType category, string details)
        {
            GeniusLogsDALC.WriteLine(category, details);
        }

        public static void LogInformation(string details)
        {
            GeniusLogsDALC.WriteLine(EventLogEntryType.Information, details);
        }

        public static void LogTrace(string details)
        {
            GeniusLogsDALC.WriteLine(EventLogEntryType.Information, details);
        }
    }
}
