/*
 * Wraps two lazily built Enterprise Library cache managers behind static methods: one holds
 * function results on a FunctionBackingStore, the other holds query DataSets on a
 * QueryBackingStore. Each manager is configured in memory rather than from a configuration file,
 * and is created on first use of its property. The add and get methods log any exception through
 * Logger and carry on, with get returning null, while the remove and flush methods let exceptions
 * reach the caller. Function cache adds and lookups are serialized on a shared lock; query cache
 * calls are not.
 */
using System;
using Microsoft.Practices.EnterpriseLibrary.Caching;
using Microsoft.Practices.EnterpriseLibrary.Caching.Configuration;
using GeniusExcelCaching;
using Microsoft.Practices.EnterpriseLibrary.Caching.Expirations;
using Microsoft.Practices.EnterpriseLibrary.Common.Configuration;
using System.Data;

namespace Dortedex.Genius.GeniusExcel.DataAccess
{
    public class GeniusCacheDALC
    {
        /// <summary>
        /// sync guards creation of both managers; functionLock only serializes AddFunction and
        /// GetFunction, so a lookup's Contains and read are not interleaved with another add.
        /// </summary>
        static object sync = new object();
        static object functionLock = new object();

        static GeniusCacheDALC()
        {
        }

        #region FunctionCacheManager

        private static ICacheManager functionCacheManager = null;
        public static ICacheManager FunctionCacheManager
        {
            get
            {
                // Double-checked: the outer test skips the lock once the manager exists, and the
                // inner test keeps two threads that both saw null from building two managers.
                if (functionCacheManager == null)
                {
                    lock (sync)
                    {
                        if (functionCacheManager == null)
                        {
                            // The exception is rethrown unchanged, so the field stays null and the
                            // next access tries to build the manager again.
                            try
                            {
                                functionCacheManager = CreateCacheManager();
                            }
                            catch (Exception)
                            {
                                throw;
                            }
                        }
                    }
                }
                return functionCacheManager;
            }
            // Replaces the manager without taking the lock; setting null makes the next read build
            // a new one.
            set
            {
                functionCacheManager = value;
            }
        }
        #endregion

        #region QueryCacheManager

        private static ICacheManager queryCacheManager = null;
        public static ICacheManager QueryCacheManager
        {
            get
            {
                if (queryCacheManager == null)
                {
                    lock (sync)
                    {
                        if (queryCacheManager == null)
                        {
                            try
                            {
                                queryCacheManager = CreateQueryCacheManager();
                            }
                            catch (Exception)
                            {
                                throw;
                            }
                        }
                    }
                }
                return queryCacheManager;
            }
            set
            {
                queryCacheManager = value;
            }
        }

        /// <summary>
        /// Builds the caching settings in a DictionaryConfigurationSource under the
        /// cachingConfiguration section name, which the factory reads in place of an application
        /// configuration file.
        /// </summary>
        private static ICacheManager CreateQueryCacheManager()
        {
            // setting up the cache manager
            CacheManagerSettings cacheSettings = new CacheManagerSettings();

            // defining the backing store
            CacheStorageData queryStorage = new CacheStorageData(
                                            "QueryStorage",
                                            typeof(QueryBackingStore));
            cacheSettings.BackingStores.Add(queryStorage);

            // defining the cache manager
            CacheManagerData queryCacheManagerData = new CacheManagerData(
                                              "QueryCacheManager",
                                              60,
                                              1000,
                                              10,
                                              queryStorage.Name);
            cacheSettings.CacheManagers.Add(queryCacheManagerData);

            // the default cache
            cacheSettings.DefaultCacheManager = queryCacheManagerData.Name;

            DictionaryConfigurationSource configurationSource = new DictionaryConfigurationSource();
            configurationSource.Add("cachingConfiguration", cacheSettings);

            CacheManagerFactory factory = new CacheManagerFactory(configurationSource);
            ICacheManager stockCache = factory.CreateDefault();
            return stockCache;
        }
        
        private static ICacheManager CreateCacheManager()
        {
            // setting up the cache manager
            CacheManagerSettings cacheSettings = new CacheManagerSettings();

            // defining the backing store
            CacheStorageData functionStorage = new CacheStorageData(
                                            "FunctionStorage",
                                            typeof(global::GeniusExcelCaching.FunctionBackingStore));
            cacheSettings.BackingStores.Add(functionStorage);
            
            // defining the cache manager
            CacheManagerData stockCacheManagerData = new CacheManagerData(
                                              "FunctionCacheManager",
                                              60,
                                              100000,
                                              100,
                                              functionStorage.Name);
            cacheSettings.CacheManagers.Add(stockCacheManagerData);

            // the default cache
            cacheSettings.DefaultCacheManager = stockCacheManagerData.Name;

            DictionaryConfigurationSource configurationSource = new DictionaryConfigurationSource();
            configurationSource.Add("cachingConfiguration", cacheSettings);

            CacheManagerFactory factory = new CacheManagerFactory(configurationSource);
            ICacheManager stockCache = factory.CreateDefault();
            return stockCache;
        }

        #endregion

        #region AddFunctionResult
        /// <summary>
        /// Failures, including a failure to build the manager on first use, are logged and
        /// swallowed, so the caller cannot tell whether the value was cached.
        /// </summary>
        public static void AddFunction(string key, DateTime expires, object value)
        {
            try
            {
                lock(functionLock)
                {
                    FunctionCacheManager.Add(key,
                                       value,
                                       CacheItemPriority.Normal,
                                       null,
                                       new AbsoluteTime(expires));
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
        }

        #endregion

        #region GetFunctionResult

        /// <summary>
        /// Returns the cached value, or null when the key is absent or any exception occurs, so a
        /// stored null and a miss look alike.
        /// </summary>
        public static object GetFunction(string key)
        {
            try
            {
                lock (functionLock)
                {
                    if (FunctionCacheManager.Contains(key))
                        return FunctionCacheManager[key];
                }
                return null;
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
                return null;
            }
        }

        #endregion

        #region AddQueryResult

        /// <summary>
        /// Works like AddFunction against the query cache, but without functionLock, so concurrent
        /// adds and lookups go straight to the manager.
        /// </summary>
        public static void AddQuery(string key, DateTime expires, DataSet ds)
        {
            try
            {
                QueryCacheManager.Add(key,
                                   ds,
                                   CacheItemPriority.Normal,
                                   null,
                                   new AbsoluteTime(expires));
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
        }

        #endregion

        #region GetQueryResult

        /// <summary>
        /// Returned as object; callers cast it to the DataSet stored by AddQuery. Null means a miss
        /// or a logged failure.
        /// </summary>
        public static object GetQuery(string key)
        {
            try
            {
                if (QueryCacheManager.Contains(key))
                    return QueryCacheManager[key];
                return null;
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
                return null; 
            }
        }
        #endregion

        #region RemoveFunctionResult

        /// <summary>
        /// Unlike the add and get methods, this has no try/catch, so a failure to build the manager
        /// or to remove the item reaches the caller.
        /// </summary>
        public static void RemoveFunction(string key)
        {
            if(FunctionCacheManager.Contains(key))
                FunctionCacheManager.Remove(key);
        }

        #endregion

        #region RemoveQueryResult

        public static void RemoveQuery(string key)
        {
            if (QueryCacheManager.Contains(key))
                QueryCacheManager.Remove(key);
        }


        #endregion

        #region FlushQueries

        /// <summary>
        /// Empties the whole query cache; as with the remove methods, exceptions are not caught
        /// here.
        /// </summary>
        public static void FlushQueries()
        {
            QueryCacheManager.Flush();
        }

        #endregion

        #region FlushFunctions

        /// <summary>
        /// For the function cache this ends in FunctionBackingStore.Flush, which clears its
        /// in-memory dictionary; the store file is only rewritten when that store is disposed.
        /// </summary>
        public static void FlushFunctions()
        {
            FunctionCacheManager.Flush();
        }

        #endregion

    }
}
