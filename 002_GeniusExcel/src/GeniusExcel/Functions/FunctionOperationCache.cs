using System;
using System.Collections.Generic;
using System.Text;
using Dortedex.Genius.GeniusExcel;
using GeniusExcel.Core.Cache;
using GeniusExcel.Core.Logging;
using Logger = GeniusExcel.Core.Logging.Logger;
using System.Diagnostics;
using System.IO;
using GeniusExcel.Core.Helpers;
using Newtonsoft.Json;

namespace GeniusExcel.Functions
{
    /// <summary>
    /// Keeps one operation's results in memory and persists them as a compressed file of JSON
    /// lines.
    /// </summary>
    public class FunctionOperationCache : OperationCache
    {
        public FunctionOperationCache(Operation operation) : this(operation, true) { }

        const string COMPRESSED_FLAG = "COMPR-";
        private readonly string cacheFile = "";

        /// <summary>
        /// Constructor. This will fetch the cache from the file, then compare with the cached log file
        /// to determine if the entries in cache are valid.
        /// </summary>
        /// <param name="operation">The operation</param>
        /// <param name="load">Whether or not to load the cache from the file.</param>
        public FunctionOperationCache(Operation operation, bool load)
            : base(operation)
        {
            // The file name matches the operation key used by FunctionCache, e.g. service 12 and
            // name Sales give 12.Sales.json.
            this.cacheFile = Folders.FunctionCache + operation.ServiceID + "." + operation.Name + ".json";

            if (load)
            {
                LoadCache();
            }
        }

        public void Insert(object[] parameters, object result)
        {
            try
            {
                //handle scnearios where no results are returned. null cannot be put into cache.
                if (result == null)
                    result = Core.ExcelValues.NULLVALUE;

                CacheItem item = CreateCacheItem(parameters, result);

                this.AddCacheItem(item);

            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        public object GetValue(object[] parameters)
        {
            object returnValue = null;

            try
            {
                // The key is built from the parameters, so the same arguments in the same order
                // find the same entry.
                string key = OperationCache.GenerateKey(parameters);

                CacheItem item = GetCacheItem(key);

                if (item != null)
                {
                    return item.Value;
                }

            }
            catch (KeyNotFoundException)
            {
                returnValue = null;
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                throw;
            }

            return returnValue;
        }

        protected override void ClearFiles()
        {
            try
            {
                if (File.Exists(this.cacheFile))
                {
                    File.Delete(this.cacheFile);
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        protected override void Save()
        {
            try
            {
                Stopwatch sw = Stopwatch.StartNew();
                //try and save if it should
                if (ShouldSaveToFile())
                {
                    StringBuilder builder = new StringBuilder();
                    List<string> keys = GetCacheKeys();
                    int totalCacheItems = keys.Count;
                    int count = 0;

                    foreach (string key in keys)
                    {
                        try
                        {
                            CacheItem item = GetCacheItem(key);

                            //if it is expired not going to be saved.
                            if (ShouldSaveToFile(item))
                            {
                                builder.AppendLine(Newtonsoft.Json.JsonConvert.SerializeObject(item));
                                count++;
                            }
                        }
                        catch (Exception ex)
                        {
                            Logger.Error(ex);
                        }
                    }

                    //save if there are items    
                    if (builder.Length > 0)
                    {
                        Logger.Trace("Saving to cache. Saving " + count.ToString() + " items from " + totalCacheItems.ToString() + " total items took " + sw.Elapsed.TotalSeconds.ToString() + " seconds to " + this.cacheFile, "");

                        // The prefix marks the text as compressed; GetCacheItems reads files
                        // without it as plain text.
                        string data = COMPRESSED_FLAG + StringCompressor.CompressString(builder.ToString());
                        File.WriteAllText(this.cacheFile, data);

                        //clear from memory once the file is saved to save memory.
                        this.ClearMemory();
                    }
                    else
                    {
                        Logger.Trace("Deleting cache " + this.cacheFile + ". Total cache items not suitable for cache." + totalCacheItems.ToString() + " items took " + sw.Elapsed.TotalSeconds.ToString(), "");
                        // When nothing is worth saving, any old file is removed so stale entries
                        // are not reloaded.
                        this.ClearAll();//if there are no items, should clear out completely from memory and file.
                    }
                }
                else
                {
                    //if it is not able to save (i.e. because source is updated and now we have different expirations)
                    //we should clear off the cache.
                    this.ClearAll();
                }

            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }

        }

        #region Private Region

        /// <summary>
        /// Load the cache from file.
        /// Compare the file to the timestamps.
        /// If the file is too old it is not valid.
        /// If the file is more recent we must load and compare to individual timestamps.
        /// </summary>
        private void LoadCache()
        {
            //only load if necessary
            if (this.ShouldSaveToFile())
            {
                Stopwatch sw = System.Diagnostics.Stopwatch.StartNew();
                try
                {
                    var list = this.GetCacheItems();
                    if (list != null)
                    {
                        foreach (CacheItem item in list)
                        {
                            //only add it if it is not expired. Don't want to store and use memory unnecessarily.
                            if (!this.IsExpired(item))
                            {
                                this.AddCacheItem(item);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.Error(ex);
                }

                Core.Logging.Logger.Trace("Load cache for: " + this.key + " number of items " + items.Count.ToString() + " took " + sw.Elapsed.TotalSeconds.ToString(), "");
            }
            else
            {
                this.ClearFiles();
            }

        }

        /// <summary>
        /// This method loads the cache from a file.
        /// </summary>
        private List<CacheItem> GetCacheItems()
        {
            List<CacheItem> results = new List<CacheItem>();

            try
            {
                if (File.Exists(this.cacheFile))
                {
                    // A file older than the operation's last invalidation is deleted and an empty
                    // list returned.
                    if (!this.ExistingFileIsValid(this.cacheFile, this.operation.LastInvalidatedLocal))
                    {
                        Logger.Warn("ExistingFileIsValid was false for:" + this.operation.Key, "");

                        //clear the file, and get an empty list.
                        this.ClearFiles();
                    }
                    else
                    {
                        string fileText = File.ReadAllText(this.cacheFile);

                        string decompressedResult = string.Empty;

                        if (fileText != null && fileText.Length > 0)
                        {
                            if (fileText.StartsWith(COMPRESSED_FLAG))
                            {
                                decompressedResult = StringCompressor.DecompressString(fileText.Substring(COMPRESSED_FLAG.Length));
                            }
                            else
                            {
                                decompressedResult = fileText;
                            }

                            StringReader reader = new StringReader(decompressedResult);

                            while (true)
                            {
                                // One JSON item per line, as written by Save.
                                string line = reader.ReadLine();
                                if (line == null)
                                {
                                    break;
                                }

                                try
                                {
                                    CacheItem item = Newtonsoft.Json.JsonConvert.DeserializeObject<CacheItem>(line);
                                    results.Add(item);

                                }
                                catch
                                {
                                    Logger.Trace("Could not deserialize cache item", "");
                                }
                            }
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }


            return results;
        }

        /// <summary>
        /// This method gets the item stored in the cache for a key.
        /// Expired items are removed from the cache.
        /// </summary>
        /// <param name="key">The key of the cache item.</param>
        /// <returns>The item that is stored in cache, or null if it does not exist or has expired.</returns>
        private CacheItem GetCacheItem(string key)
        {
            CacheItem item = null;

            if (this.items.TryGetValue(key, out item))
            {
                // Expired items are removed on lookup and reported as missing.
                if (item.IsExpired)
                {
                    RemoveCacheItem(key);
                    return null;
                }
            }

            return item;
        }

        private CacheItem CreateCacheItem(object[] parameters, object result)
        {
            string key = OperationCache.GenerateKey(parameters);
            DateTime expiration = this.GetExpiration(parameters);


            CacheItem item = new CacheItem
            {
                Key = key,
                Value = result,
                Expires = expiration
            };

            return item;
        }
        #endregion
    }
}
