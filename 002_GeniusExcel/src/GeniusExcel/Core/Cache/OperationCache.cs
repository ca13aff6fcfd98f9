namespace GeniusExcel.Core.Cache
{
    using System;
    using System.Collections.Generic;
    using Dortedex.Genius.GeniusExcel;
    using System.Text;
    using System.Collections.Concurrent;
    using GeniusExcel.Core.Logging;
    using Logger = GeniusExcel.Core.Logging.Logger;
    using GeniusExcel.Core;
    public class OperationCache
    {
        protected Operation operation;

        #region Public Properties
        public string Key
        {
            get { return this.key; }
        }

        public int Duration
        {
            get { return this.operation.CacheDuration; }
            set { this.operation.CacheDuration = value; }
        }

        #endregion

        #region private data members
        protected string key = string.Empty;
        protected ConcurrentDictionary<string, CacheItem> items = new ConcurrentDictionary<string, CacheItem>();
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="OperationCache"/> class.
        /// </summary>
        public OperationCache(Operation operation)
        {
            this.operation = operation;
            // Uses the same key format as QueryCache.GenerateKey.
            this.key = operation.ServiceID + "." + operation.Name;
        }

        /// <summary>
        /// Gets the expiration.
        /// </summary>
        /// <param name="parameters">The parameters.</param>
        public DateTime GetExpiration(object[] parameters)
        {
            int duration = this.GetCacheDuration(parameters);
            // Example: at 10:00:05.700 with 15 s, expiry becomes 10:00:20.
            return TruncateToSecondStart(DateTime.Now.Add(TimeSpan.FromSeconds(duration)));
        }

        /// <summary>
        /// Gets the cache Duration
        /// </summary>
        /// <param name="parameters">The parameters.</param>
        protected int GetCacheDuration(object[] parameters)
        {
            //Determine if there is a date passed in that's greater than today.  If so use only
            //the shorter default.
            if (this.operation.CachePastDatesOnly)
            {
                if (parameters != null && parameters.Length > 0)
                {
                    foreach (object parameter in parameters)
                    {
                        if (parameter != null)
                        {
                            if (parameter is DateTime)
                            {
                                if (((DateTime)parameter) >= DateTime.Now.Date)
                                {
                                    return CacheConstants.DEFAULT_CACHE_DURATION;
                                }
                            }
                        }
                    }
                }
            }
            return this.GetDefaultCacheDuration();
        }
        
        /// <summary>
        /// Gets the default cache duration.
        /// </summary>
        protected int GetDefaultCacheDuration()
        {
            // Non-cached operations always get 15 seconds.
            int duration = CacheConstants.DEFAULT_CACHE_DURATION;
            if (this.operation.IsCached)
            {
                if (!String.IsNullOrEmpty(this.operation.ExpirationTime))
                {
                    // Expiring at a time of day: at 18:00 with "06:00", the expiry moves to
                    // tomorrow, so the duration is 43200 s. A value that is not HH:mm throws.
                    DateTime expireTime = DateTime.ParseExact(this.operation.ExpirationTime, "HH:mm", null);
                    if (expireTime < DateTime.Now)
                    {
                        expireTime = expireTime.AddDays(1);
                    }
                    duration = (int)expireTime.Subtract(DateTime.Now).TotalSeconds;
                }
                else
                {
                    if (this.operation.CacheDuration == CacheConstants.SAVE_PERMANENT_VALUE)
                    {
                        duration = CacheConstants.SAVE_TO_PERMANENT_DURATION;
                    }
                    else
                    {
                        duration = this.operation.CacheDuration;
                    }
                }
            }
            return duration;
        }

        /// <summary>
        /// Truncates to second start.
        /// </summary>
        /// <param name="dt">The dt.</param>
        static protected DateTime TruncateToSecondStart(DateTime dt)
        {
            return new DateTime(dt.Year, dt.Month, dt.Day, dt.Hour, dt.Minute, dt.Second);
        }


        /// <summary>
        /// Should the result be saved to file.
        /// </summary>
        protected bool ShouldSaveToFile()
        {
            // Only cached operations whose default life exceeds one hour are written to disk.
            if (this.operation.IsCached)
            {
                if (this.GetDefaultCacheDuration() > CacheConstants.SAVE_TO_FILE_THRESHOLD) 
                {
                    return true;
                }
            }
            return false;
        }


        /// <summary>
        /// Gets the cache keys.
        /// </summary>
        protected List<string> GetCacheKeys()
        {
            return new List<string>(items.Keys);
        }

        /// <summary>
        /// Adds a new cache item.
        /// </summary>
        /// <param name="item"></param>
        protected void AddCacheItem(CacheItem item)
        {
            // An existing entry with the same key is kept; TryAdd does not replace it.
            this.items.TryAdd(item.Key, item);
        }

        /// <summary>
        /// Removes the cache item with the specified key.
        /// </summary>
        /// <param name="key">The key.</param>
        protected void RemoveCacheItem(string key)
        {
            CacheItem item = null;
            this.items.TryRemove(key, out item);
        }

       
            

        /// <summary>
        /// Shut down the cache
        /// </summary>
        public void ShutDown()
        {
            try
            {
                this.Save();
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        protected virtual void Save()
        {
        }

        /// <summary>
        /// Clears all cache items.
        /// </summary>
        public void ClearAll()
        {
            ClearMemory();
            ClearFiles();
        }

        /// <summary>
        /// Clears the memeory.
        /// </summary>
        public void ClearMemory()
        {
            try
            {
                this.items.Clear();
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        /// <summary>
        /// Clears the files in the cache
        /// </summary>
        protected virtual void ClearFiles()
        {
        }

        /// <summary>
        /// Generates the key from the specified paramters.
        /// </summary>
        /// <param name="parameters">The parameters.</param>
        protected static string GenerateKey(object[] parameters)
        {
            // Parameters are joined with ";" and null becomes "null". Example: (2024-01-05 00:00,
            // null) gives "<short date>;null". Date-only values use the culture's short date
            // format.
            StringBuilder sb = new StringBuilder();

            if (parameters != null && parameters.Length > 0)
            {
                for (int i = 0; i < parameters.Length; i++)
                {
                    if (i > 0)
                    {
                        sb.Append(";");
                    }
                    object o = parameters[i];
                    if (o != null)
                    {
                        if (o is DateTime)
                        {
                            DateTime dte = (DateTime)o;
                            //The time is not being used, so leave it out..
                            if (dte == dte.Date)
                            {
                                sb.Append(dte.ToShortDateString());
                            }
                            else
                            {
                                sb.Append(o);
                            }
                        }
                        else
                        {
                            sb.Append(o);
                        }
                    }
                    else
                    {
                        sb.Append("null");
                    }
                }
            }
            else
            {
                // Calls with no parameters all share this one key.
                sb.Append("NO_PARAMTERS");
            }
            return sb.ToString();

        }

        /// <summary>
        /// Determines whether the specified item is expired.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <returns>
        /// 	<c>true</c> if the specified item is expired; otherwise, <c>false</c>.
        /// </returns>
        protected bool IsExpired(CacheItem item)
        {
            if (item == null)
            {
                return true;
            }
            if (item.IsExpired)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Shoulds the save to file.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <returns>
        /// 	<c>true</c> if [should save to file] [the specified item]; otherwise, <c>false</c>.
        /// </returns>
        protected bool ShouldSaveToFile(CacheItem item)
        {
            if (item == null)
            {
                return false;
            }
            if (item.IsExpired)
            {
                return false;
            }

            // Only items with at least an hour left are saved to disk.
            if (item.Expires.Subtract(DateTime.Now) < TimeSpan.FromSeconds(CacheConstants.SAVE_TO_FILE_THRESHOLD))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Determines if the existing file is valid.
        /// </summary>
        /// <param name="file">The file.</param>
        /// <param name="lastInvalidatedLocal">The last invalidated local.</param>
        /// <returns>
        /// 	<c>true</c> if [is existing file valid] [the specified file]; otherwise, <c>false</c>.
        /// </returns>
        protected bool ExistingFileIsValid(string file, DateTime? lastInvalidatedLocal)
        {
            bool result = true;
            if (lastInvalidatedLocal.HasValue)
            {
                // A file created before the last invalidation is stale; with no invalidation date,
                // every file counts as valid.
                DateTime createdAt = System.IO.File.GetCreationTime(file);
                if (createdAt < lastInvalidatedLocal.Value)
                {
                    result = false;
                }
            }

            return result;
        }
    }
}
