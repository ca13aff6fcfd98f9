/*
 * Keeps an event log in EventLogs.log under the logs folder, stored as one XML-serialized
 * List<LogEntry>. Each WriteEntry call loads the whole list through GetLogEntries, appends one
 * LogEntry, then rewrites the file. The file therefore always holds a complete list between calls,
 * and nothing here synchronizes readers and writers. Write failures go to the core Logger instead
 * of being thrown.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using System.Diagnostics;
using System;

namespace Dortedex.Genius.GeniusExcel.DataAccess
{
    public class EventLogger
    {
        bool haveLoaded;
        string logPath = string.Empty;
        string logFile = string.Empty;

        public EventLogger()
        {
            logPath = Folders.LogsFolder;
            logFile = Path.Combine(logPath, "EventLogs.log");

            // The directory is checked again before each read and write, so one removed after
            // construction is recreated.
            VerifyDirectory();
        }

        public void ClearLogs()
        {
            if (File.Exists(logFile))
            {
                File.Delete(logFile);
            }
        }

        public void WriteEntry(EventLogEntryType category, string message)
        {
            try
            {
                this.VerifyDirectory();

                // If reading fails, for example because the file is not a valid serialized list,
                // control jumps to the catch below. The new entry is then dropped and the existing
                // file is left untouched.
                List<LogEntry> entries = GetLogEntries();

                entries.Add(new LogEntry(category.ToString(), message));

                // FileMode.Create truncates any existing file, so the stream receives the full
                // list including the new entry.
                using (FileStream stream = File.Open(logFile, FileMode.Create))
                {
                    XmlSerializer objectSerializer = new XmlSerializer(typeof(List<LogEntry>));
                    objectSerializer.Serialize(stream, entries);
                }
            }
            catch (Exception exception)
            {
                // Failures are reported through GeniusExcel.Core.Logging.Logger instead of being thrown.
                global::GeniusExcel.Core.Logging.Logger.Error("OperationLogger: Could not save log operation log.", exception);
            }
        }

        public List<LogEntry> GetLogEntries()
        {
            this.VerifyDirectory();

            List<LogEntry> entries = null;

            if (File.Exists(logFile))
            {
                using (FileStream stream = File.Open(logFile, FileMode.OpenOrCreate))
                {
                    XmlSerializer x = new XmlSerializer(typeof(List<LogEntry>));
                    entries = x.Deserialize(stream) as List<LogEntry>;
                }
            }
            else
            {
                entries = new List<LogEntry>();
            }

            return entries;
        }

        private void VerifyDirectory()
        {
            if (!Directory.Exists(logPath))
            {
                Directory.CreateDirectory(logPath);
            }
        }
    }

    /// <summary>
    /// XmlSerializer needs the public parameterless constructor to rebuild entries, and the public
    /// fields become the stored elements.
    /// </summary>
    [Serializable]
    public class LogEntry
    {
        public DateTime TimeGenerated;
        public string EntryType;
        public string Message;

        public LogEntry()
        {
        }

        public LogEntry(string category, string message)
        {
            this.EntryType = category;
            this.Message = message;
            // Local time is taken when the entry is built, which WriteEntry does just before
            // saving.
            this.TimeGenerated = System.DateTime.Now;
        }
    }
}
