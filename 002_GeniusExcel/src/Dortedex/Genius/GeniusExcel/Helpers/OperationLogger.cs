using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;

namespace Dortedex.Genius.GeniusExcel.Helpers
{
    /// <summary>
    /// The class wraps the implementation of the operation logger.
    /// </summary>
    public class OperationLogger
    {
        /// <summary>
        /// One implementation is shared by all static calls. It is never disposed here, so pending
        /// calls reach disk only through SaveLogs or its finalizer.
        /// </summary>
        private static OperationLoggerImplementation logger = new OperationLoggerImplementation();

        /// <summary>
        /// Clears all log files: all else than those of the current day by default.
        /// </summary>
        /// <param name="removeToday">Specifies if logs of the current day should be removed as well.</param>
        /// <returns></returns>
        public static bool ClearLogs(bool removeToday)
        {
            return logger.ClearLogs(removeToday);
        }

        /// <summary>
        /// Logs the operation calls.
        /// </summary>
        /// <param name="operation">The operation.</param>
        /// <param name="inputParameters">The input parameters.</param>
        /// <param name="result">The result.</param>
        /// <param name="duration">The duration of the operation.</param>
        /// <param name="cached">Tells if the result was retrieved from cache or from the server.</param>
        public static void LogOperationCall(string operation, object[] inputParameters, object result, double duration, bool cached)
        {
            logger.LogOperationCall(operation, inputParameters, result, duration, cached);
        }

        /// <summary>
        /// Gets the operation calls of the current day.
        /// </summary>
        /// <returns></returns>
        public static DataSet GetOperationCalls()
        {
            return logger.GetOperationCalls();
        }

        /// <summary>
        /// Saves all log data to disk.
        /// </summary>
        public static void SaveLogs()
        {
            logger.SaveLog();
        }
     }

    /// <summary>
    /// Will log all operation calls that have been made, and provide functions to retrieve all 
    /// the calls, and also to clear the calls.
    /// 
    /// Operation calls saved to disk are stored for a specific date, the date of when they were made. Hence,
    /// operation calls are read from disk when requested and they are from an older day than today. Previous
    /// operation calls are saved on a file name OperationCalls_YYYYMMDD.log in the Logs folder (found inside
    /// the GeniusExcel folder in the Application Data folder)
    /// </summary>
    public class OperationLoggerImplementation : IDisposable
    {
        #region Private members

        private bool haveLoaded = false; //set to true if the operation calls for the current date have already been retrieved - false otherwise.
        private bool disposed = false;
        private string logPath = string.Empty;
        private string logFile = string.Empty;
        private IList<OperationCall> operationCalls = new List<OperationCall>(); // holds operation calls
        #endregion

        #region Public and internal methods

        /// <summary>
        /// Initializes a new instance of the <see cref="OperationLogger"/> class.
        /// </summary>
        public OperationLoggerImplementation()
        {
            // setup log path and filename
            logPath = Dortedex.Genius.GeniusExcel.Folders.LogsFolder;
            // A format pattern: {0} is filled with the eight-digit yyyyMMdd day when a file is
            // read or written.
            logFile = Path.Combine(logPath, "OperationCalls_{0}.log");
            VerifyDirectory(); // verify that the directory exists
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources
        /// </summary>
        /// <param name="disposing"><c>true</c> to release...</param>
        private void Dispose(bool disposing)
        {
            // Runs from both Dispose and the finalizer. The flag makes any later call do nothing,
            // so the log is saved once.
            if (!this.disposed)
            {
                // Release unmanaged resources. If disposing is false,
                // only the following code is executed.

                //Flush the buffer if it's not empty. Other managed resources should
                // also be disposed ...
                SaveLog();

                this.disposed = true;
            }
        }

        /// <summary>
        /// <see cref="IDisposable.Dispose"/>
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }


        /// <summary>
        /// Finalizer, saves the log when the object was not disposed.
        /// </summary>
        ~OperationLoggerImplementation()
        {
            Dispose(false);
        }

        /// <summary>
        /// Clears all log files: all else than those of the current day by default.
        /// </summary>
        /// <param name="removeToday">Specifies if logs of the current day should be removed as well.</param>
        /// <returns></returns>
        public bool ClearLogs(bool removeToday)
        {
            // A failed delete does not stop the loop. The last error is kept and reported once,
            // and the method returns false.
            Exception err = null;
            try
            {
                if (removeToday)
                    operationCalls.Clear(); // the day's calls held in memory go with the day's file

                string[] files = Directory.GetFiles(logPath);
                foreach (string file in files)
                {
                    // Tests the full path that GetFiles returns, ignoring case.
                    if (file.ToLower().Contains("operationcalls"))
                    {
                        if (!removeToday)
                        {
                            // Today's file is recognized by today's yyyyMMdd stamp appearing
                            // anywhere in the path.
                            if (file.Contains(DateTime.Now.ToString("yyyyMMdd")))
                                continue;
                        }

                        try
                        {
                            File.Delete(file);
                        }
                        catch (Exception ex)
                        {
                            err = ex;
                        }
                    }
                }

                if (err != null)
                {
                    Logger.LogException("OperationLogger: Could not remove all log files.", err);
                    return false;
                }
            }
            catch(Exception ex)
            {
                Logger.LogException("OperationLogger: Could not remove all log files.", ex);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Logs the operation calls.
        /// </summary>
        /// <param name="operation">The operation.</param>
        /// <param name="inputParameters">The input parameters.</param>
        /// <param name="result">The result.</param>
        /// <param name="duration">The duration of the operation.</param>
        /// <param name="cached">Tells if the result was retrieved from cache or from the server.</param>
        public void LogOperationCall(string operation, object[] inputParameters, object result, double duration, bool cached)
        {
            // if we have not read the log for the current day, read it first (this is so that we do not
            // overwrite previous calls with the operation calls we hold in memory, which are of the current day).
            if (!this.haveLoaded)
                this.GetLog();

            // Calls gather in memory until SaveLog writes the whole list.
            this.operationCalls.Add(new OperationCall(operation, inputParameters, result, duration, cached));
        }

        /// <summary>
        /// Gets the operation calls of the current day.
        /// </summary>
        /// <returns></returns>
        public DataSet GetOperationCalls()
        {
            DataSet opCalls = new DataSet();
            opCalls.Tables.Add(new DataTable("OperationCalls"));
            opCalls.Tables[0].Columns.Add("CallTime", typeof(string));
            opCalls.Tables[0].Columns.Add("Duration", typeof(double));
            opCalls.Tables[0].Columns.Add("Operation", typeof(string));
            opCalls.Tables[0].Columns.Add("Parameters", typeof(string));
            opCalls.Tables[0].Columns.Add("Result", typeof(string));
            opCalls.Tables[0].Columns.Add("Cached", typeof(bool));

            // The day's file is read only until it has been loaded once (as LogOperationCall
            // does), so calls held in memory and not yet saved are listed too.
            if (!this.haveLoaded)
                this.GetLog();

            // Walks the list backwards so the newest call comes first.
            for (int i = operationCalls.Count - 1; i >= 0; i--)
            {
                OperationCall cur = operationCalls[i];
                opCalls.Tables[0].Rows.Add(new object[] 
                {
                    cur.CallTime.ToString("HH:mm:ss.fff"),
                    cur.Duration,
                    cur.Operation,
                    cur.InputParameters,
                    cur.Result.ToString(),
                    cur.Cached
                });
            }

            return opCalls;
        }

        /// <summary>
        /// Saves all log data to disk.
        /// </summary>
        internal void SaveLog()
        {
            // An empty list writes nothing, so an existing file for the day is left as it is.
            if (operationCalls == null || (operationCalls.Count == 0))
                return;

            FileStream fs = null;
            try
            {

                // verify that the directory exists
                VerifyDirectory();
                // FileMode.Create truncates the file, and it is rewritten with the whole list.
                // That is why the day's file must be loaded before the first add. The day is taken
                // at save time, not from the calls' times.
                fs = File.Open(string.Format(logFile, DateTime.Now.ToString("yyyyMMdd")), FileMode.Create);
                using (fs)
                {
                    // Built from the runtime type, List<OperationCall>, which matches the cast
                    // when reading.
                    System.Xml.Serialization.XmlSerializer xmlSer = new System.Xml.Serialization.XmlSerializer(operationCalls.GetType());
                    xmlSer.Serialize(fs, operationCalls);
                    fs.Flush();
                }
            }
            catch (Exception ex)
            {
                Logger.LogException("OperationLogger: Could not save log operation log.", ex);
            }
        }


        #endregion

        #region Private methods

        /// <summary>
        /// Gets the operation call log for the current day (new operation logs are created every day).
        /// </summary>
        /// <returns> True if the log for the current day was successfully read from disk, returns false otherwise.</returns>
        private bool GetLog()
        {
            // On success the in-memory list is replaced by the file's contents. haveLoaded is set
            // only after a successful read, so while the day has no file every call tries again.
            FileStream fs = null;

            try
            {
                VerifyDirectory();

                // use a filestream and xmlserializer to retrieve the log xml data structure.
                fs = File.OpenRead(String.Format(logFile, DateTime.Now.ToString("yyyyMMdd")));
                System.Xml.Serialization.XmlSerializer xmlSer = new System.Xml.Serialization.XmlSerializer(operationCalls.GetType());

                operationCalls = xmlSer.Deserialize(fs) as List<OperationCall>;
                haveLoaded = true;

                fs.Flush();

            }
            catch (FileNotFoundException) { return false; } // ok, it's the first call of the day       
            catch (Exception ex)
            {
                // XmlSerializer wraps parse errors in an exception whose inner exception is an
                // XmlException. The damaged file is deleted so later reads stop failing on it.
                if (ex.InnerException is System.Xml.XmlException)
                {
                    try
                    {
                        // The handle must be closed before the delete, or the open file blocks it.
                        fs.Close();
                        File.Delete(String.Format(logFile, DateTime.Now.ToString("yyyyMMdd")));
                    }
                    catch (Exception ex2)
                    {
                        Logger.LogException("OperationLogger: Could not delete damaged log file.", ex2);
                    }
                }
                Logger.LogException("OperationLogger: Could not retrieve log operation log.", ex);
                return false;
            }
            finally
            {
                // Closing again after the damaged-file path is harmless.
                if (fs != null)
                    fs.Close();
            }
            return true;
        }

        /// <summary>
        /// Ensures that the log directory exist.
        /// </summary>
        private void VerifyDirectory()
        {
            if (!Directory.Exists(logPath))
                Directory.CreateDirectory(logPath);
        }
        #endregion
    }

    /// <summary>
    /// Holds all information regarding a function call.
    /// </summary>
    [Serializable]
    public class OperationCall
    {
        /// <summary>
        /// Short element names keep each call small on disk. Renaming them stops existing log files
        /// from reading back.
        /// </summary>
        [System.Xml.Serialization.XmlElement(ElementName = "t")]
        public DateTime CallTime;

        [System.Xml.Serialization.XmlElement(ElementName = "d")]
        public double Duration;

        [System.Xml.Serialization.XmlElement(ElementName = "o")]
        public string Operation;

        [System.Xml.Serialization.XmlElement(ElementName = "r")]
        public string Result;

        [System.Xml.Serialization.XmlElement(ElementName = "p")]
        public string InputParameters;

        [System.Xml.Serialization.XmlElement(ElementName = "c")]
        public bool Cached;

        /// <summary>
        /// Initializes a new instance of the <see cref="OperationCall"/> class.
        /// </summary>
        public OperationCall() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OperationCall"/> class.
        /// </summary>
        /// <param name="operation">The name of the operation.</param>
        /// <param name="parameters">The parameters passed to the operation.</param>
        /// <param name="result">The result of the operation.</param>
        /// <param name="duration">The duration of the call.</param>
        public OperationCall(string operation, object[] parameters, object result, double duration, bool cached)
        {
            // CallTime is the local time when the call is logged, that is, after the operation has
            // finished.
            this.CallTime = DateTime.Now;
            this.Duration = duration;
            this.Operation = operation;
            this.Cached = cached;

            // Joined with "; ", so {"A", 3} gives "A; 3". The separator is skipped while the
            // builder is empty, so leading null or empty values leave no trace.
            if (parameters != null)
            {
                StringBuilder sb = new StringBuilder();
                foreach (object parameter in parameters)
                {
                    if (sb.Length > 0)
                        sb.Append("; ");

                    sb.Append(parameter);
                }
                this.InputParameters = sb.ToString();
            }
            else
                this.InputParameters = string.Empty;

            DataSet ds;

            if (result != null)
            {
                // Two tables with 3 and 0 rows give "DataSet with 2 table(s). Table 1 has 3
                // row(s).Table 2 has 0 row(s)." There is no space between the table parts.
                if (result is DataSet)
                {
                    StringBuilder sb = new StringBuilder();
                    ds = result as DataSet;
                    sb.AppendFormat("DataSet with {0} table(s). ", ds.Tables.Count);
                    for (int t = 0; t < ds.Tables.Count; t++)
                    {
                        DataTable page = ds.Tables[t];
                        sb.AppendFormat("Table {0} has {1} row(s).", t + 1, page.Rows.Count);
                    }
                    this.Result = sb.ToString();
                }
                else
                    this.Result = result.ToString();
            }
            else
                this.Result = string.Empty;
        }
    }
}
