/*
 * Keeps the function cache's items in a dictionary keyed by storage key and persists them to a
 * single binary file in the Cache subfolder of Folders.ApplicationData_GeniusExcel.
 * LoadDataFromStore reads that file when the cache starts, keeping only items that expire more
 * than five seconds later, and fills both the returned table and the dictionary. The file is
 * rewritten only on Dispose or finalization, through CachedItems and CachedItem, which copy out
 * the items not yet expired. All dictionary changes lock on the dictionary itself.
 */
using System;
using System.Collections.Generic;
using Microsoft.Practices.EnterpriseLibrary.Caching.BackingStoreImplementations;
using Microsoft.Practices.EnterpriseLibrary.Caching;
using System.Collections;
using Microsoft.Practices.EnterpriseLibrary.Caching.Expirations;
using System.Xml.Serialization;
using System.IO;
using System.Diagnostics;
using Dortedex.Genius.GeniusExcel;

namespace GeniusExcelCaching
{
    public class FunctionBackingStore : BaseBackingStore, IDisposable
    {
        bool disposed = false;
        string filePath = string.Empty;

        Dictionary<int, CacheItem> items = new Dictionary<int, CacheItem>();

        #region constructors and destructor
        public FunctionBackingStore()
        {
            // The folder text is joined by plain concatenation, so ApplicationData_GeniusExcel
            // must end with a path separator for the file to land inside it.
            string path = Folders.ApplicationData_GeniusExcel + "Cache\\";
            filePath = path + "CachedFunctions.store";

            if(!Directory.Exists(path))
                Directory.CreateDirectory(path);
        }

        ~FunctionBackingStore()
        {
            Dispose(false);
        }
        #endregion

        #region public methods

        /// <summary>
        /// Hides the base Dispose; because the class lists IDisposable again, calls through that
        /// interface reach this method and so write the store file.
        /// </summary>
        public new void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The base disposal runs on every call, but the file is written only once, guarded by
        /// disposed; on the finalizer path the dictionary is still reachable, so it is saved there
        /// too.
        /// </summary>
        private new void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            if (!this.disposed)
            {
                // Release unmanaged resources. If disposing is false,
                // only the following code is executed.
                this.WriteToStore();

                this.disposed = true;
            }
        }

        public override int Count
        {
            get
            {
                return this.items.Count;
            }
        }

        /// <summary>
        /// Clears memory only; the file keeps its old content until the next write, which then
        /// overwrites it with whatever remains.
        /// </summary>
        public override void Flush()
        {
            lock (items)
            {
                this.items.Clear();
            }
        }
        #endregion
        #region protected methods
        protected override void AddNewItem(int storageKey, CacheItem newItem)
        {
            lock (items)
            {
                // Dictionary.Add throws on a duplicate key, so an item stored again under the same
                // storage key replaces the old one.
                if (this.items.ContainsKey(storageKey))
                {
                    this.items.Remove(storageKey);
                }
                this.items.Add(storageKey, newItem);
            }
        }

        protected override void Remove(int storageKey)
        {
            lock (items)
            {
                this.items.Remove(storageKey);
            }
        }

        protected override void RemoveOldItem(int storageKey)
        {
            this.Remove(storageKey);
        }

        /// <summary>
        /// Access times are not tracked; the saved LastAccessedTime is whatever the CacheItem
        /// itself holds.
        /// </summary>
        protected override void UpdateLastAccessedTime(int storageKey, DateTime timestamp)
        {
        }

        protected override Hashtable LoadDataFromStore()
        {
            lock (items)
            {
                Hashtable result = new Hashtable();
                // Errors while reading or deserializing the file are not caught here and reach the
                // caller.
                CachedItems storedItems = this.GetFromStore();
                if (storedItems != null)
                {
                    foreach (CachedItem storedItem in storedItems.Items)
                    {
                        // Five-second margin: when loading at 10:00:00, an item expiring at
                        // 10:00:04 is dropped and one expiring at 10:00:06 is kept.
                        if (storedItem.ExpirationDate > DateTime.Now.AddSeconds(5))
                        {
                            CacheItem cacheItem = 
                                new CacheItem(storedItem.LastAccessedTime,
                                              storedItem.ItemKey,
                                              storedItem.ItemValue,
                                              CacheItemPriority.Normal,
                                              null,
                                              new AbsoluteTime(storedItem.ExpirationDate));
                            
                            // The returned table is keyed by the cache key string, the local
                            // dictionary by the integer storage key.
                            result.Add(cacheItem.Key, cacheItem);
                            this.items.Add(storedItem.StorageKey, cacheItem);
                        }
                    }
                }
                return result;
            }
        }

        #endregion
        
        #region private methods

        private void WriteToStore()
        {
            Stopwatch s = Stopwatch.StartNew();

            try
            {
                CachedItems citems = new CachedItems(this.items);
                using (Stream stream = File.Open(filePath, FileMode.Create))
                {
                    System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bnSer =
                        new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                    // BinaryFormatter needs every object in the graph, including each cached
                    // value, to be serializable; otherwise the write fails into the catch after
                    // the file has already been truncated.
                    bnSer.Serialize(stream, citems);
                    stream.Close();
                }
            }
            catch (Exception ex1)
            {
                Debug.WriteLine(ex1.Message);
            }

            // The count is taken from the dictionary, so it includes expired items that
            // CachedItems left out, and it is printed even when writing failed.
            Debug.WriteLine(String.Format("Saved cache ({0} items) in {1}", items.Count, s.Elapsed));
        }

        private CachedItems GetFromStore()
        {
            Stopwatch s = Stopwatch.StartNew();

            CachedItems citems = null;
            if (File.Exists(filePath))
            {
                using (Stream stream = File.Open(filePath, FileMode.Open))
                {
                    System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bnSer =
                        new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                    citems = bnSer.Deserialize(stream) as CachedItems;
                    stream.Close(); 
                }
            }

            Debug.WriteLine(String.Format("Opened cache ({0} items) in {1}", citems == null || citems.Items == null ? 0 : citems.Items.Count, s.Elapsed));

            return citems;
        }
        #endregion
         
    }

    #region CachedItems and CachedItem
    [Serializable]
    public class CachedItems
    {
        public List<CachedItem> Items;

        public CachedItems() { }

        public CachedItems(Dictionary<int, CacheItem> items)
        {
            this.Items = new List<CachedItem>();

            foreach (KeyValuePair<int, CacheItem> kvp in items)
            {
                // Lets only store the items that are needed
                if(!kvp.Value.WillBeExpired)
                    this.Items.Add(new CachedItem(kvp.Key, kvp.Value));
            }
        }
    }

    [Serializable]
    public class CachedItem
    {
        public int StorageKey;
        public DateTime ExpirationDate;
        public DateTime LastAccessedTime;
        public string ItemKey;
        public object ItemValue;

        public CachedItem() { }

        /// <summary>
        /// Takes the first expiration as AbsoluteTime, which holds for items added by
        /// GeniusCacheDALC; any other expiration type, or an item without expirations, makes this
        /// throw.
        /// </summary>
        public CachedItem(int storageKey, CacheItem item)
        {
            this.StorageKey = storageKey;
            this.ItemKey = item.Key;
            this.ItemValue = item.Value;
            this.LastAccessedTime = item.LastAccessedTime;

            // expiry time
            AbsoluteTime at = (AbsoluteTime)item.GetExpirations().GetValue(0);
            this.ExpirationDate = (DateTime)at.AbsoluteExpirationTime;
        }
    }
    #endregion
}
