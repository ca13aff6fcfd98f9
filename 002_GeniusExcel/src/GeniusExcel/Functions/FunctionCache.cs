using System;
using System.Collections.Concurrent;
using System.IO;
using Dortedex.Genius.GeniusExcel;
using GeniusExcel.Core.Logging;
using Logger = GeniusExcel.Core.Logging.Logger;

namespace GeniusExcel.Functions
{
    /// <summary>
    /// The FunctionCache is an object containing caches for our excel functions.
    /// </summary>
    public class FunctionCache
    {

        /// <summary>
        /// One cache per operation, keyed by service id and operation name.
        /// </summary>
        private ConcurrentDictionary<string, FunctionOperationCache> caches = new ConcurrentDictionary<string, FunctionOperationCache>();
        private object monitor = new object();
        #region Constructor

        public FunctionCache()
        {

        }

        public void Start()
        {
        }

        /// <summary>
        /// This method will clean up and save unused caches to disk.
        /// </summary>
        public void ShutDown()
        {
            try
            {
                if (caches.Count > 0)
                {
                    Logger.Trace("FunctionCache.ShutDown()", "");

                    foreach (var item in caches.Values)
                    {
                        item.ShutDown();
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        #endregion

        public void Insert(Operation operation, object[] parameters, object result)
        {
            try
            {
                // With caching disabled nothing is stored and GetValue returns null, which callers
                // treat as a miss.
                if (Settings.DisableCache)
                    return;

                GetOperationCache(operation, true).Insert(parameters, result);
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        public object GetValue(Operation operation, object[] parameters)
        {
            try
            {
                if (Settings.DisableCache) return null;

                // Errors are logged and turned into a null result, so a cache fault looks like a
                // miss.
                return GetOperationCache(operation, true).GetValue(parameters);
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// This methods clears off the cache completely from memory and from disk.
        /// This can be useful for forcing caches to refresh from the server.
        /// </summary>
        public void ClearAll()
        {
            //clear off the files
            try
            {
                DirectoryInfo d = new DirectoryInfo(Folders.FunctionCache);
                // Deletes every file in the cache folder, not only those of known operations.
                foreach (FileInfo file in d.GetFiles())
                {
                    file.Delete();
                }

            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }

            try
            {
                //remove everything from memory
                foreach (var cache in caches.Values)
                {
                    cache.ClearMemory();
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        /// <summary>
        /// This method clears the cache off a particular operation.
        /// </summary>
        /// <param name="operation">The operation to clear the cache for.</param>
        public void Clear(Operation operation)
        {
            try
            {
                //this function should also clear the memory.
                FunctionOperationCache opCache = GetOperationCache(operation, false);
                opCache.ClearAll();
            }
            catch (Exception ex)
            {
                Core.Logging.Logger.Error(ex);
            }

        }

        #region Private Region        

        /// <summary>
        /// Will get the cache belonging to a specific operation, creating it if it does not exist yet.
        /// </summary>
        /// <param name="operation">The operation to get the cache for.</param>
        /// <param name="load">Whether or not to load from file cache. False if operation was not supported.</param>
        /// <returns>The cache of the operation.</returns>
        private FunctionOperationCache GetOperationCache(Operation operation, bool load)
        {
            FunctionOperationCache opCache = null;

            string opKey = this.GenerateOperationKey(operation);

            if (!caches.TryGetValue(opKey, out opCache))
            {
                // Double-checked lock so two threads asking for the same new operation cannot each
                // load its file.
                lock (monitor)
                {
                    if (!caches.TryGetValue(opKey, out opCache))
                    {
                        opCache = new FunctionOperationCache(operation, load);
                        caches.TryAdd(opKey, opCache);
                    }
                }
            }

            return opCache;
        }

        private string GenerateOperationKey(Operation operation)
        {
            return operation.ServiceID + "." + operation.Name;
        }

        #endregion
    }
}
