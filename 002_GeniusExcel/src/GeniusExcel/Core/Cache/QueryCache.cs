namespace GeniusExcel.Core.Cache
{
    using System;
    using System.Collections.Concurrent;
    using Dortedex.Genius.GeniusExcel;
    using System.Data;
    using GeniusExcel.Core.Logging;
    using Logger = GeniusExcel.Core.Logging.Logger;
    using System.Collections.Generic;
    using System.IO;
    using GeniusExcel.Core;
    /// <summary>
    /// Holds one QueryOperationCache per operation, keyed by ServiceID.Name.
    /// </summary>
    public class QueryCache
    {
        #region Data Members
        ConcurrentDictionary<string, QueryOperationCache> caches = new ConcurrentDictionary<string, QueryOperationCache>();
        object monitor = new object();
        #endregion


        #region Construction/Initialization
        /// <summary>
        /// Initializes a new instance of the <see cref="QueryCache"/> class.
        /// </summary>
        public QueryCache()
        {

        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Starts this instance.
        /// </summary>
        public void Start() 
        {
        }

        /// <summary>
        /// Shuts the down.
        /// </summary>
        public void ShutDown()
        {
            try
            {
                Logger.Trace("QueryCache.ShutDown()", "");
                foreach (QueryOperationCache cache in this.caches.Values)
                {
                    cache.ShutDown();
                }
            }
            catch (Exception e)
            {
                Logger.Error(e);
            }
        }

        /// <summary>
        /// Inserts the specified operation.
        /// </summary>
        /// <param name="operation">The operation.</param>
        /// <param name="parameters">The parameters.</param>
        /// <param name="result">The result.</param>
        public void Insert(Operation operation, object[] parameters, DataSet result)
        {
            // Cache errors are logged and swallowed so a query never fails because of the cache.
            try
            {
                this.GetOperationCache(operation).Insert(parameters, result);
            }
            catch (Exception e)
            {
                Logger.Error(e);
            }
        }

        
        /// <summary>
        /// Gets the value.
        /// </summary>
        /// <param name="operation">The operation.</param>
        /// <param name="parameters">The parameters.</param>
        public DataSet GetValue(Operation operation, object[] parameters)
        {
            try
            {
                return this.GetOperationCache(operation).GetValue(parameters);
            }
            catch (Exception e)
            {
                Logger.Error(e);
                // Null is returned on error, as for a cache miss.
                return null;
            }
        }

        /// <summary>
        /// Clears the cached results of all operations.
        /// </summary>
        public void ClearAll()
        {
           
            //First delete the files so that when they are possibly re-added the memeory will be clear.
            try
            {
                // Deletes every file in the query cache folder for all operations; any failure
                // stops further deletions.
                DirectoryInfo di = new DirectoryInfo(Folders.QueryCache);
                FileInfo[] files = di.GetFiles();
                foreach (FileInfo file in files)
                {
                    file.Delete();
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }

            //Next clear the memory
            try
            {
                foreach (QueryOperationCache c in this.caches.Values)
                {
                    c.ClearMemory();
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }


        public void Clear(Operation operation)
        {
            try
            {
                QueryOperationCache cache = this.GetOperationCache(operation);
                // The duration is refreshed from the operation before clearing, so it matches the
                // current settings.
                cache.Duration = operation.CacheDuration;
                cache.ClearAll();
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
            
        }

        #endregion

        #region Private Methods

        private QueryOperationCache GetOperationCache(Operation operation)
        {
            QueryOperationCache cache = null;
            string key = this.GenerateKey(operation);
            // Double-checked: the lock-free lookup serves the common case, and the second check
            // under the lock makes sure only one cache is created per key.
            if (!this.caches.TryGetValue(key, out cache))
            {
                //We need to make sure another thread isn't in here as well doing the same thing.  This would be easiest on the sync object.
                lock (this.monitor)
                {
                    if (!this.caches.TryGetValue(key, out cache))
                    {
                        cache = new QueryOperationCache(operation);
                        this.caches.TryAdd(key, cache);
                    }
                }
            }
            return cache;
        }

        private string GenerateKey(Operation operation)
        {
            return operation.ServiceID + "." + operation.Name;
        }

        #endregion
    }
}
