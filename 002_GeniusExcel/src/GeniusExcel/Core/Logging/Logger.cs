/*
 * Writes leveled log lines to one file through a single private Write method. Each public method
 * fixes a level and hands on a message and details. Write formats the line, appends it under a
 * shared lock and drops it on any exception.
 */
using System;
using System.IO;
using Dortedex.Genius.GeniusExcel;

namespace GeniusExcel.Core.Logging
{
    /// <summary>
    /// Appends dated lines to the event log file (LogFiles.EventLogsFile). A line that cannot be
    /// written is dropped, so logging never interrupts the work being logged.
    /// </summary>
    public class Logger
    {
        private static object sync = new object();

        public static void Error(Exception ex)
        {
            // The exception's Message becomes the message, and its full ToString, stack trace
            // included, becomes the details.
            Write("ERROR", ex.Message, ex.ToString());
        }

        public static void Error(string message, Exception ex)
        {
            Write("ERROR", message, ex.ToString());
        }

        public static void Error(string message, string details)
        {
            Write("ERROR", message, details);
        }

        public static void Warn(string message, string details)
        {
            Write("WARN", message, details);
        }

        public static void Info(string message, string details)
        {
            Write("INFO", message, details);
        }

        public static void Trace(string message, string details)
        {
            Write("TRACE", message, details);
        }

        private static void Write(string level, string message, string details)
        {
            try
            {
                // The line starts with the local time to milliseconds, then the level and the
                // message; details, when not null or empty, follow after " - ".
                string line = string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} {1} {2}", DateTime.Now, level, message);
                if (!string.IsNullOrEmpty(details))
                {
                    line += " - " + details;
                }
                // The static lock keeps lines from concurrent threads of this process from
                // interleaving, but other processes writing the file are not covered by it.
                lock (sync)
                {
                    File.AppendAllText(LogFiles.EventLogsFile, line + Environment.NewLine);
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
