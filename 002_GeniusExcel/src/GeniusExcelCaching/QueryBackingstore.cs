/*
 * Implements an Enterprise Library cache backing store that keeps items in a dictionary in memory.
 * It writes them to Cache\Queries under the add-in's application-data folder only when disposed or
 * finalized. Each item becomes two files named by its integer storage key: a .cacheinfo file
 * holding the key, the last-accessed time and the absolute expiration on three lines, and a
 * .cachedata file holding the serialized value. Writing first deletes all old cache files. Add,
 * remove and flush change memory only.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using Microsoft.Practices.EnterpriseLibrary.Caching;
using Microsoft.Practices.EnterpriseLibrary.Caching.BackingStoreImplementations;

namespace GeniusExcelCaching
{
    public class QueryBackingStore 	: BaseBackingStore, IDisposable
    {
    	private const string dataExtension = ".cachedata";
        private const string infoExtension = ".cacheinfo";
        
    	private bool disposed;

    	private string filePath = string.Empty;
    	/// <summary>
    	/// Keys are the integer storage keys, which also name each item's files; add, remove and
    	/// flush lock on this dictionary.
    	/// </summary>
    	private Dictionary<int,CacheItem> items = new Dictionary<int,CacheItem>();

        #region c'tor & finalize
        public QueryBackingStore()
        {
        	string queryCacheFolder = Dortedex.Genius.GeniusExcel.Folders.ApplicationData_GeniusExcel +
        	                          @"Cache\Queries\";
        	this.filePath = queryCacheFolder;
        	
        	if (!Directory.Exists(queryCacheFolder))
        	{
        		Directory.CreateDirectory(queryCacheFolder);
        	}
        }
        
        ~QueryBackingStore()
        {
            Dispose(false);
        }
        #endregion

        #region public operations
        
        #region dispose
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// base.Dispose runs on every call, but the disposed flag limits serialization to once; the
        /// finalizer path also writes files.
        /// </summary>
        private void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if( !this.disposed )
            {
            	SerializeItems();
                this.disposed = true;
            }
        }
        #endregion

        public override int Count
        {
            get { return this.items.Count; }
        }

        protected override void AddNewItem(int storageKey, CacheItem newItem)
        {
            lock( this.items )
            {
                if( this.items.ContainsKey(storageKey) )
                {
                    this.items.Remove(storageKey);
                }
                this.items.Add(storageKey, newItem);
            }
        }

        /// <summary>
        /// Clears memory only; the old files disappear at the next SerializeItems, which deletes
        /// all cache files before writing.
        /// </summary>
        public override void Flush()
        {
            lock( this.items )
            {
                this.items.Clear();
            }
        }

        protected override void Remove(int storageKey)
        {
            lock( this.items )
            {
                this.items.Remove(storageKey);
            }
        }

        protected override void RemoveOldItem(int storageKey)
        {
            this.Remove(storageKey);
        }

        /// <summary>
        /// Files are left untouched here; the access time persisted later is taken from the
        /// CacheItem itself.
        /// </summary>
        protected override void UpdateLastAccessedTime(int storageKey, DateTime timestamp)
        {
        }

        /// <summary>
        /// Starts from the .cachedata files and reads each matching .cacheinfo file. A missing info
        /// file, an unparsable date, a non-numeric file name or a repeated item key throws out of
        /// this method. Dates are parsed in the current culture, which is the same culture
        /// SerializeItem used with ToString.
        /// </summary>
        protected override Hashtable LoadDataFromStore()
        {
            Stopwatch functionWatch = Stopwatch.StartNew();
        	
            Hashtable loadedData = new Hashtable();
            
            string fileSearchPattern = "*" + dataExtension;
            string[] cacheDataFiles = Directory.GetFiles(this.filePath, fileSearchPattern, SearchOption.TopDirectoryOnly);
            
            foreach (string cacheDataFile in cacheDataFiles)
			{
				DateTime absoluteTimeExpiration;
				
				string itemFileName = Path.GetFileNameWithoutExtension(cacheDataFile);
				string itemInfoFile = itemFileName + infoExtension;
            	
				// read the info file
            	string fileName = Path.Combine(this.filePath, itemInfoFile);
            	string[] cacheInfo = File.ReadAllLines(fileName);
            	string itemKey = cacheInfo[0];
            	DateTime itemTimestamp = DateTime.Parse(cacheInfo[1]);
            	// An item is kept only if it expires more than one second from now. With expiry
            	// 10:00:00 and now 09:59:59.5, now plus one second is 10:00:00.5, so the item is
            	// dropped.
            	absoluteTimeExpiration = DateTime.Parse(cacheInfo[2]);
            	
            	// Check it's still valid
            	if( absoluteTimeExpiration > DateTime.Now.AddSeconds(1) )
            	{
	            	// read data file
	            	byte[] data = File.ReadAllBytes(Path.Combine(this.filePath,cacheDataFile));
	            	object newValue = SerializationUtility.ToObject(data);
	            	
		            CacheItem item = new CacheItem(
		               itemTimestamp
		               ,itemKey
		               ,newValue
		               ,CacheItemPriority.Normal
		               ,null
		               ,new Microsoft.Practices.EnterpriseLibrary.Caching.Expirations.AbsoluteTime(absoluteTimeExpiration));
		            
		            loadedData.Add(itemKey, item);
		            // The file name restores the original storage key for this.items, while the
		            // returned table is keyed by the item's cache key.
		            this.items.Add(Int32.Parse(itemFileName), item);
            	}
			}

            return loadedData;
        }

        /// <summary>
        /// Deletion errors are ignored; the second try wraps the whole loop, so the first item that
        /// fails stops the remaining items from being written.
        /// </summary>
        private void SerializeItems()
        {
        	Stopwatch timer = Stopwatch.StartNew();
        	try
        	{
        		DeleteCacheFiles();
        	}
        	catch(Exception)
        	{
        	}
        	
        	try
        	{
        		foreach (KeyValuePair<int, CacheItem> item in items)
				{
					SerializeItem(item.Key, item.Value);
				}
        	}
        	catch(Exception)
        	{
        	}
        }
        
        /// <summary>
        /// Writes the info file before the data file; since loading starts from data files, an item
        /// whose data write fails is not reloaded. The first expiration must be an AbsoluteTime, or
        /// the cast throws. Write failures are rethrown as FileNotFoundException naming the file.
        /// </summary>
        protected void SerializeItem(int storageKey, CacheItem newItem)
        {
        	// We serialize CacheItem info and value seperately
        	
        	string[] cacheItemInfo = new string[3];
        	cacheItemInfo[0] = newItem.Key;
        	cacheItemInfo[1] = newItem.LastAccessedTime.ToString();
        	
        	Microsoft.Practices.EnterpriseLibrary.Caching.Expirations.AbsoluteTime absoluteTimeExpiration = 
        		(Microsoft.Practices.EnterpriseLibrary.Caching.Expirations.AbsoluteTime)(newItem.GetExpirations().GetValue(0));
        	cacheItemInfo[2] = absoluteTimeExpiration.AbsoluteExpirationTime.ToString();
        	
            string infoFile = Path.Combine(this.filePath, storageKey.ToString() + infoExtension);
            try
            {
            	if (File.Exists(infoFile))
            	{
            		File.Delete(infoFile);
            	}
            	File.WriteAllLines(infoFile, cacheItemInfo);
            }
            catch
            {
            	throw new FileNotFoundException("Cannot create cache info file", infoFile);
            }
            
        	byte[] serializedData = SerializationUtility.ToBytes(newItem.Value);
        	
            string dataFile = Path.Combine(this.filePath, storageKey.ToString() + dataExtension);
            try
            {
            	if (File.Exists(dataFile))
            	{
            		File.Delete(dataFile);
            	}
            	File.WriteAllBytes(dataFile, serializedData);
            }
            catch
            {
            	throw new FileNotFoundException("Cannot create cache data file", dataFile);
            }
        }
        
		/// <summary>
		/// Deletes each data file and the info file sharing its base name, each deletion on its own
		/// with errors ignored; info files without a data file are not found by this search.
		/// </summary>
		private void DeleteCacheFiles()
		{
			string fileSearchPattern = "*" + dataExtension;
			string[] cacheDataFiles = Directory.GetFiles(this.filePath, fileSearchPattern, SearchOption.TopDirectoryOnly);
            
			foreach (string cacheDataFile in cacheDataFiles)
			{
				string dataFileName = Path.Combine(this.filePath, cacheDataFile);
            	string infoFile = Path.GetFileNameWithoutExtension(cacheDataFile) + infoExtension;
            	string infoFileName = Path.Combine(this.filePath, infoFile);
            	
            	try
            	{
            		File.Delete(dataFileName);
            	}
            	catch
            	{
            	}
            	try
            	{
            		File.Delete(infoFileName);
            	}
            	catch
            	{
            	}
			}
		}
        #endregion
    }
}
