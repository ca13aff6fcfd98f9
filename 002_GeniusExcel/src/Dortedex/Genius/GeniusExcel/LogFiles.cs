/*
 * Builds the full paths of four log files (events, requests, query requests and request errors) by
 * joining the logs folder with fixed file names, and exposes each path through a read-only static
 * property.
 */
namespace Dortedex.Genius.GeniusExcel
{
    public class LogFiles
    {
        private const string EVENT_LOG_FILE_NAME = "Events.log";
        private const string REQUEST_LOG_FILE_NAME = "Requests.log";
        private const string QUERY_REQUEST_LOG_FILE_NAME = "QueryRequests.log";
        private const string REQUEST_ERROR_LOG_FILE_NAME = "RequestErrors.log";

        private static readonly string eventLogsFile;
        private static readonly string requestLogsFile;
        private static readonly string queryRequestLogsFile;
        private static readonly string requestErrorLogsFile;

        /// <summary>
        /// Runs once, before the first property is read, so the paths stay fixed for the process
        /// and a later change to Folders.LogsFolder is not picked up; each name is appended with no
        /// separator added.
        /// </summary>
        static LogFiles()
        {
            eventLogsFile = Folders.LogsFolder + EVENT_LOG_FILE_NAME;
            requestLogsFile = Folders.LogsFolder + REQUEST_LOG_FILE_NAME;
            queryRequestLogsFile = Folders.LogsFolder + QUERY_REQUEST_LOG_FILE_NAME;
            requestErrorLogsFile = Folders.LogsFolder + REQUEST_ERROR_LOG_FILE_NAME;
        }

        public static string EventLogsFile
        {
            get { return eventLogsFile; }
        }

        public static string RequestLogsFile
        {
            get { return requestLogsFile; }
        }

        public static string QueryRequestLogsFile
        {
            get { return queryRequestLogsFile; }
        }

        public static string RequestErrorLogsFile
        {
            get { return requestErrorLogsFile; }
        }
    }
}
