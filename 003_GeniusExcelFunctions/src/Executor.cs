using System;
using System.Collections.Generic;
using System.Linq;
using Dortedex.Genius.GeniusExcel;
using Dortedex.Genius.GeniusExcel.Helpers;
using ExcelDna.Integration;
using System.Net;
using System.Diagnostics;
using System.IO;
using System.Threading;
using GeniusExcel.Core.BusinessObjects;
using GeniusExcel.Core.Cache;

namespace GeniusExcel.Functions
{
    /// <summary>
    /// This class decides what Server to call based on the server name given as input. 
    /// If the server is not in cache, a new server object is created, like if the web service descriptions are not cached.
    /// It also has the job, to figure out what operation to be called and the parameters that go with it.
    /// </summary>
	public class Executor
    {
        /// <summary>
        /// Set if operations should be logged.
        /// </summary>
        private const bool useLog = false; 
        /// <summary>
        /// Internal representation of null results
        /// </summary>
        private const string NULLVALUE = "#NV#"; 
        /// <summary>
        /// Stores a value, set from the settings if Genius errors should be hidden in Excel cells
        /// </summary>
        private static bool hideErrors = false;
        /// <summary>
        /// Stores a value, set from the settings if calls to Genius (to server, no cache) should be logged
        /// </summary>
        private static bool logCalls = false;

        /// <summary>
        /// The results of the function operations, kept for each operation's cache duration
        /// </summary>
        private static FunctionCache functionCache = new FunctionCache();

        /// <summary>
        /// Used for synchronizing threads
        /// </summary>
        private static object sync = new object();

        /// <summary>
        /// Stores the server objects, by server name
        /// </summary>
        [ThreadStatic]
        private static Dictionary<string, ServerObject> servers;

        /// <summary>
        /// Raised when the settings change; a thread whose server objects are older makes new ones
        /// </summary>
        private static int serversGeneration;

        /// <summary>
        /// The generation of this thread's server objects
        /// </summary>
        [ThreadStatic]
        private static int threadServersGeneration;

        /// <summary>
        /// Ctor, also adds a File system watcher, to check when the settings are changed
        /// </summary>
        static Executor()
        {
            try
            {
                // Cell recalculation can fire many calls at once, so the per-host connection limit
                // is raised to 16 from the client default of 2.
                System.Net.ServicePointManager.DefaultConnectionLimit = 16;

                // Watches the settings file so proxy and server changes take effect without
                // restarting the add-in.
                System.IO.FileSystemWatcher watcher = new System.IO.FileSystemWatcher();
                watcher.Changed += new FileSystemEventHandler(watcher_Changed);
                watcher.Filter = FileNames.SettingsFile;
                watcher.Path = Folders.ApplicationData_GeniusExcel;
                watcher.EnableRaisingEvents = true;
            }
            catch (System.Exception ex)
            {
                // Only logged, because an exception escaping a static constructor would leave
                // Executor unusable for the rest of the process.
                Logger.LogException(ex);
            }
        }

        /// <summary>
        /// Method that is called when the setting file is changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        static void watcher_Changed(object sender, FileSystemEventArgs e)
        {
            // The Changed event can fire while the file is still being written, so a short wait
            // comes before reading it.
            Thread.Sleep(100);
            // The order matters: settings first, then proxies from those settings, then retiring
            // every thread's servers so new ServerObjects are built from the new values.
            Settings.Load();
            MetaDataManager.SetProxies();
            Interlocked.Increment(ref serversGeneration);

        }
        /// <summary>
        /// Property for a dictionary with all the server objects
        /// </summary>
        private static Dictionary<string, ServerObject> Servers
        {
            get
            {
                // The field is ThreadStatic, so each thread sees its own dictionary and must
                // create it lazily here, and anew after a settings change; a field initializer
                // would run on only one thread.
                if (servers == null || threadServersGeneration != serversGeneration)
                {
                    servers = new Dictionary<string, ServerObject>();
                    threadServersGeneration = serversGeneration;
                }
                return servers;
            }
        }

        /// <summary>
        /// Get the server by its name
        /// </summary>
        /// <param name="serverName">The servers name, the name is unique</param>
        /// <returns>Returs a server object with all information needed for calls, this object can be changed with the settings</returns>
        private static ServerObject GetServer(string serverName)
        {
            ServerObject so = null;

            // A ServerObject is reused by name until Servers is cleared, so its session and chosen
            // server survive between calls.
            if (Servers.ContainsKey(serverName))
            {
                return Servers[serverName];
            }
            Server s = MetaDataManager.GetServer(serverName);
            so = new ServerObject(s);
            Servers.Add(serverName, so);            

            return so;
        }

        /// <summary>
        /// Gets an operation object for a server
        /// </summary>
        /// <param name="serverName">Server name</param>
        /// <param name="serviceName">Service name</param>
        /// <param name="operationName">Operation name</param>
        /// <returns>Returns the operation object if it exists</returns>
        private static Operation GetOperation(string serverName, string serviceName, string operationName)
        {
            Server server = MetaDataManager.GetServer(serverName);

            // An unknown or disabled server gives null, which Execute turns into #NAME?.
            if (server == null || server.Enabled == false)
                return null;

            return server.GetOperation(serviceName, operationName);
        }
        
        /// <summary>
        /// This method is called everytime a function is called (changed). Based on an static array (defined functions)
        /// you can see which function is used and what method will be called in this class.
        /// </summary>
        /// <param name="serverName">The server name parameter is used to identify the server, it may already be defined in this class. Otherwise a new server object is created, and access the servers meta data
        /// through the web service.</param>
        /// <param name="serviceName">Service name is used togehter with the operation name, to typcally identify the operation, but there can be same operation names i different services</param>
        /// <param name="operationName">Operation name is the identifier of the operation</param>
        /// <param name="parameters">The parameters are either passed to the executer or (not the cache is checked, see things below!).
        /// The WebRequestExecuter asks the MetaDatamanager how the parameters are to be converted, based on the parameter name (the name is one of the identifiers too). If a type is not defined the type will be stated as the type it is
        /// when it comes in here. This is often a string.</param>
        /// <returns>The result can either be an ExcelError or a result from calling the server, also error messages which will be returned in the cell.</returns>
        public static object Execute(string serverName, string serviceName, string operationName, object[] parameters)
        {
            Stopwatch stopwatch = Stopwatch.StartNew();
            
            object result = null;
            bool fromCache = false;

            try
            {
                Operation operation = null;
                ServerObject server = GetServer(serverName);

                if (server != null)
                    operation = GetOperation(serverName, serviceName, operationName);

                // This early return skips the hideErrors handling below, so #NAME? is shown even
                // when errors are hidden.
                if (operation == null) // server is not responding
                    return ExcelError.ExcelErrorName;

                // check cache
                result = functionCache.GetValue(operation, parameters);

                // A null from the cache means a miss; a cached null result comes back as the
                // NULLVALUE marker instead.
                if (result == null) // no cache
                {
                    result = server.Execute(operation.ID, parameters);
                                        
                    if (logCalls)
                    {
                        OperationLogger.LogOperationCall(operationName, parameters, result, stopwatch.Elapsed.TotalSeconds, fromCache);
                    }
                    // add to cache: operations not marked IsCached still get cached for 15 seconds;
                    // for example, CacheDuration 60 with IsCached false gives 15.
                    functionCache.Insert(operation, parameters, result);
                }
                else
                {
                    // Turns the NULLVALUE marker back into null so a cached null result shows as
                    // #NULL!, just like a fresh one.
                    if (object.Equals(result, NULLVALUE))
                        result = null;

                    fromCache = true;
                    if (logCalls)
                    {
                        OperationLogger.LogOperationCall(operationName, parameters, result, stopwatch.Elapsed.TotalSeconds, fromCache);
                    }
                }

                // could not call service on server
                if (result == null)
                {
                    // A null result, fresh or cached, is shown in the cell as #NULL!.
                    result = ExcelError.ExcelErrorNull;
                }
            }
            catch (Exception ex)
            {
                if (logCalls)
                {
                    OperationLogger.LogOperationCall(operationName, parameters, ex.ToString(), stopwatch.Elapsed.TotalSeconds, fromCache);
                }
                    
                // Any failure, including one rethrown after session renewal or server change, is
                // shown as #VALUE!.
                result = ExcelError.ExcelErrorValue;
            }

            if (result is ExcelError)
            {
                // Hidden errors become an empty string, so the cell looks blank instead of showing
                // an error value.
                if (hideErrors)
                    result = string.Empty;
            }

            // Just to be sure that no userdefined types, ulog and ulong is being sent back
            if (result != null)
            {
                // Excel cells hold doubles, so 64-bit integers are converted; above 2^53 precision
                // is lost, e.g. 9007199254740993 becomes 9007199254740992.
                if (result is ulong || result is long)
                {
                    try
                    {
                        result = Convert.ChangeType(result, typeof(double));
                    }
                    catch (Exception ex)
                    {
                        Logger.LogInformation(EventLogEntryType.Error, "Changing type UInt64 or Int64 did not work on " + result.ToString() + " because: " + ex.Message);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Test method
        /// </summary>
        public static void TestCall()
        { 
        }

        /// <summary>
        /// This method is used to change the cache duration of an operation. It can be very dynamically in excel. 
        /// Example: if you have a list of meat, and you only want to change the cache of some of them in a complex workbook.
        /// </summary>
        /// <param name="serverId">Server Id</param>
        /// <param name="serviceId">Service Id</param>
        /// <param name="operationId">Operation id</param>
        /// <param name="duration">String ofseconds that the cache should become in (String becuase of error in Excel .NET), or "invalidate" to drop the operation's cached results</param>
        /// <param name="expirationTime">Time of day ("HH:mm") at which cached results expire, or empty</param>
        /// <param name="cachePastDatesOnly">"True" to keep results for today or later dates only for the default duration</param>
        public static void ChangeCacheDuration(string serverId, string serviceId, string operationId, string duration, string expirationTime, string cachePastDatesOnly)
        {
            try
            {
                // Looked up by ids rather than names, unlike Execute.
                Operation operation = MetaDataManager.GetOperationByIds(serverId, serviceId, operationId);

                if (operation != null)
                {
                    if (duration == CacheConstants.INVALIDATE)
                    {
                        functionCache.Clear(operation);
                        return;
                    }

                    // change cache duration
                    int seconds = int.Parse(duration);
                    operation.CacheDuration = seconds;
                    operation.ExpirationTime = expirationTime;
                    operation.CachePastDatesOnly = bool.Parse(cachePastDatesOnly);
                }
            }
            catch (Exception)
            {
                // The macro answers #VALUE!, so the caller sees that nothing changed.
                throw;
            }
        }

        /// <summary>
        /// Clears the function cache
        /// </summary>
        public static void ClearFunctionCache()
        {
            try
            {
                // Failures are ignored, so a worksheet call to clear the cache never raises an
                // error in Excel.
                functionCache.ClearAll();
            }
            catch (Exception)
            {
                // do nothing
            }
        }

        /// <summary>
        /// Shuts the function cache down, saving to disk the results that should outlive Excel
        /// </summary>
        public static void ShutDownFunctions()
        {
            functionCache.ShutDown();
        }

        /// <summary>
        /// Save genius logs
        /// </summary>
        public static void SaveGeniusLogs()
        {
            OperationLogger.SaveLogs();
        }

        /// <summary>
        /// Setting if excel should hide Genius Excel error calls
        /// </summary>
        /// <param name="value"></param>
        public static void SetHideErrors(bool value)
        {
            hideErrors = value;
        }

        /// <summary>
        /// Setting if Genius should log Operation calls
        /// </summary>
        /// <param name="value"></param>
        public static void SetLogOperationCalls(bool value)
        {
            logCalls = value;
        }
	}  
}
