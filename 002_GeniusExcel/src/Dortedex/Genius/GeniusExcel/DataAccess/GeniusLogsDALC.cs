using System;
using System.Collections.Generic;
using System.Diagnostics;
using Dortedex.Genius.GeniusExcel.DataAccess;

namespace Dortedex.Genius.GeniusExcel.DataAccess
{
    public class GeniusLogsDALC
    {
        /// <summary>
        /// One shared logger per process. Its constructor creates the log directory when this class
        /// is first used.
        /// </summary>
        static EventLogger logger = new EventLogger();

        /// <summary>
        /// This never throws to the caller. Logging failures are discarded so they cannot interrupt
        /// the work being logged. One write at a time, as each rewrites the whole file.
        /// </summary>
        public static void WriteLine(EventLogEntryType category, string details)
        {
            try
            {
                lock (logger) logger.WriteEntry(category, details);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Unlike WriteLine, read failures such as an unreadable log file reach the caller.
        /// </summary>
        public static List<LogEntry> GetLogs()
        {
            try
            {
                return logger.GetLogEntries();
            }
            catch
            {
                throw;
            }
        }

        public static void ClearLogs()
        {
            try
            {
                logger.ClearLogs();
            }
            catch (Exception exception)
            {
                throw exception;
            }
        }
    }
}
