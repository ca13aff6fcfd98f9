/*
 * Caches the DataSet results of one query operation, keyed by the call parameters, both in memory
 * and as files in the query cache folder. Insert builds an item whose key and expiry come from the
 * base class and adds it to memory. GetValue looks in memory first and, on a miss, loads the
 * item's file. That file is used only if it passes the check against the operation's last
 * invalidation and is not expired. Save deletes expired files and writes each accepted item as a
 * JSON header line plus a compressed DataSet line. It then clears memory, or, when nothing should
 * be saved, clears everything.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using Newtonsoft.Json;
using GeniusExcel.Core.Helpers;
using Dortedex.Genius.GeniusExcel;
using GeniusExcel.Core.ExcelASMX;

namespace GeniusExcel.Core.Cache
{

	public class QueryOperationCache : OperationCache
	{

		/// <summary>
		/// Matches files named with the service id and operation name; GetCacheItemInfos and
		/// ClearFiles search only the top level of the folder with it.
		/// </summary>
		private readonly string searchPattern=string.Empty;
		public QueryOperationCache(Operation operation) : base(operation)
		{
			GeniusExcel.Core.Logging.Logger.Trace("QueryOperationCache:" + operation.Name, "");
			this.searchPattern = operation.ServiceID + "." + operation.Name + ".*";
		}

		public void Insert(object[] parameters, DataSet result)
		{
			try
			{
				if (result == null)
				{
					// A null result is never cached, so a later GetValue with the same parameters
					// misses and returns null.
					return;
				}
				CacheItem cacheItem = CreateCacheItem(parameters, result);
				AddCacheItem(cacheItem);
			}
			catch (Exception ex)
			{
				GeniusExcel.Core.Logging.Logger.Error(ex);
			}
		}

		public DataSet GetValue(object[] parameters)
		{
			DataSet dataSet = null;
			try
			{
				string key = GenerateKey(parameters);
				CacheItem cacheItem = GetCacheItem(key);
				if (cacheItem != null)
				{
					// GetCacheItem drops expired items and returns null for them, so a miss
					// reaches the final return as null.
					return cacheItem.DataSet;
				}
			}
			catch (KeyNotFoundException)
			{
				// A missing key counts as a miss; any other exception is logged and rethrown to
				// the caller.
				dataSet = null;
			}
			catch (Exception ex)
			{
				GeniusExcel.Core.Logging.Logger.Error(ex);
				throw;
			}
			return dataSet;
		}

		/// <summary>
		/// get All 
		/// read all cacheitems
		/// extract each cacheitem and add to the collections.
		/// </summary>
		/// <returns></returns>
		private List<CacheItem> GetCacheItemInfos()
		{
			List<CacheItem> result = new List<CacheItem>();
			try
			{
				string[] files = System.IO.Directory.GetFiles(Dortedex.Genius.GeniusExcel.Folders.QueryCache,this.searchPattern, System.IO.SearchOption.TopDirectoryOnly);
				if (files != null && files.Length>0)
				{
					foreach(string file in files)
					{
						if (System.IO.File.Exists(file))
						{
							using (System.IO.StreamReader strReader = new System.IO.StreamReader(file))
							{
                try
                {
									// Only the first line, the item header, is read here; the
									// compressed body on the second line is not loaded.
									string text = strReader.ReadLine();
									if (!string.IsNullOrEmpty(text))
									{
										CacheItem cacheItem = JsonConvert.DeserializeObject<CacheItem>(text);
										result.Add(cacheItem);
									}
                }
                catch (Exception ex)
                {
                  // A file that fails to read or deserialize is logged and skipped, so the rest
                  // are still listed.
                  GeniusExcel.Core.Logging.Logger.Error("Error Deserializing file:"+file,ex.ToString());
                }
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				GeniusExcel.Core.Logging.Logger.Error(ex);
			}
			return result;
		}

		protected override void Save()
		{
			System.Diagnostics.Stopwatch stopwatch = System.Diagnostics.Stopwatch.StartNew();
      int itemCount = 0;
			try
			{
				if (ShouldSaveToFile())
				{
					// Expired items found on disk have both their file and their memory entry
					// removed before anything is written.
					DeleteExpiredCacheFiles();
					itemCount = items.Count;
					List<CacheItem> list = new List<CacheItem>();
					foreach (CacheItem cacheItem in this.items.Values)
					{
						if (ShouldSaveToFile(cacheItem))
						{
							list.Add(cacheItem);
						}
					}
					foreach (CacheItem item in list)
					{
						SaveCacheItem(item);
					}
					GeniusExcel.Core.Logging.Logger.Trace("QueryOperation Save " + Key + " # of items: " + itemCount + " took:" + stopwatch.Elapsed.TotalSeconds, "");
					// Memory is emptied after writing, so later lookups must reload items through
					// GetFromFile.
					ClearMemory();
				}
				else
				{
					GeniusExcel.Core.Logging.Logger.Trace("QueryOperation Save Clear All", "");
					// ClearAll from the base class is used instead of writing when
					// ShouldSaveToFile() says no.
					ClearAll();
				}
			}
			catch (Exception ex)
			{
				GeniusExcel.Core.Logging.Logger.Error(ex);
			}
		}


		private void SaveCacheItem(CacheItem item)
		{
			try
			{
				string header = JsonConvert.SerializeObject(item);
        string body = StringCompressor.CompressString(JsonConvert.SerializeObject(item.DataSet));
        // The file layout is line one, the item as JSON, and line two, the DataSet as compressed
        // JSON; GetFromFile reads it back in that order.
        System.IO.File.WriteAllLines(GetFileName(item.Key), new string[] { header, body });
      }
      catch (Exception ex)
			{
				// A failed write is logged and does not stop the remaining items from being saved.
				GeniusExcel.Core.Logging.Logger.Error(ex);
			}
		}

		/// <summary>
		/// Retrieve the cache item from file. Only deserialze the file 
		/// where File.lastWriteTime > operation.lastInvalidated
		/// </summary>
		/// <param name="key"></param>
		/// <returns></returns>
		private CacheItem GetFromFile(string key)
		{
      string filePath = GetFileName(key);
			if (System.IO.File.Exists(filePath))
			{
        // A file rejected by ExistingFileIsValid against the last invalidation time is deleted,
        // and the lookup returns null.
        if(!ExistingFileIsValid(filePath, operation.LastInvalidatedLocal))
        {
          GeniusExcel.Core.Logging.Logger.Warn("ExistingFileIsValid was false for:" + operation.Key, "");
          System.IO.File.Delete(filePath);
        }else{
          using (System.IO.StreamReader sr = new System.IO.StreamReader(filePath))
					{
						string text = sr.ReadLine();
						if (!string.IsNullOrEmpty(text))
						{
							CacheItem cacheItem = JsonConvert.DeserializeObject<CacheItem>(text);
							// An expired header or an empty body falls through to the delete
							// below, so the bad file is removed and null is returned.
							if (!cacheItem.IsExpired)
							{
								string body = sr.ReadToEnd();
								if (!string.IsNullOrEmpty(body))
								{
                  string decompressedText = StringCompressor.DecompressString(body);
                  cacheItem.DataSet = JsonConvert.DeserializeObject<DataSet>(decompressedText);
									return cacheItem;
								}
							}
						}
					}
        // we made it here, file exists, but something bad about it. Lets delete.
        System.IO.File.Delete(filePath);
        }
			}
			return null;
		}
   
    /// <summary>
    /// On a memory hit, an expired item is deleted from memory and disk. On a memory miss, the file
    /// is tried and a loaded item is put back into memory.
    /// </summary>
    private CacheItem GetCacheItem(string key)
    {
      CacheItem cacheItem = null;
      if (items.TryGetValue(key, out cacheItem))
      {
        if (cacheItem.IsExpired)
        {
          DeleteCacheItem(cacheItem);
          cacheItem = null;
        }
      }
      else
      {
        cacheItem= GetFromFile(key);
        if (cacheItem!=null)
        {
          AddCacheItem(cacheItem);
        }

      }
      return cacheItem;
    }


    private CacheItem CreateCacheItem(object[] parameters, DataSet result)
		{
			// Key and expiry both come from base-class methods applied to the same parameters.
			string key = GenerateKey(parameters);
			DateTime expiration = GetExpiration(parameters);
			return new CacheItem
			{
				Key = key,
				DataSet = result,
				Expires = expiration
			};
		}


		protected override void ClearFiles()
		{
			try
			{
				// Every file matching the search pattern is deleted; DeleteFile logs each failure
				// without stopping the loop.
				string[] files = System.IO.Directory.GetFiles(Dortedex.Genius.GeniusExcel.Folders.QueryCache, this.searchPattern, System.IO.SearchOption.TopDirectoryOnly);
				if (files != null && files.Length > 0)
				{
					foreach(string file in files)
					{
						DeleteFile(file);
					}
				}
			}
			catch (Exception ex)
			{
				GeniusExcel.Core.Logging.Logger.Error(ex);
			}
		}

		private void DeleteExpiredCacheFiles()
		{
			List<CacheItem> cacheItemInfos = GetCacheItemInfos();
			foreach (CacheItem cacheItem in cacheItemInfos)
			{
				if (IsExpired(cacheItem))
				{
					DeleteCacheItem(cacheItem);
				}
			}
		}

		private void DeleteCacheItem(CacheItem item)
		{
			// The memory entry is removed first and the file second; the file delete logs its own
			// errors.
			RemoveCacheItem(item.Key);
      DeleteCacheItemFile(item);
		}

    private void DeleteCacheItemFile(CacheItem item)
    {
			string file = GetFileName(item.Key);
      DeleteFile(file);
    }


    private void DeleteFile(string path)
		{
			try
			{
				if (System.IO.File.Exists(path))
				{
					System.IO.File.Delete(path);
				}
			}
			catch (Exception ex)
			{
				GeniusExcel.Core.Logging.Logger.Error("Could not delete file:"+path, ex.ToString());
			}
		}

		private string GetFileName(string itemKey)
		{
			// The parts are joined directly: folder + Key + "." + hash + ".json". For example, Key
			// "S.Q" with a hash of 42 gives "S.Q.42.json" right after the folder path, so the
			// folder value needs its trailing separator.
			return Dortedex.Genius.GeniusExcel.Folders.QueryCache+ Key + "." + itemKey.GetHashCode() + ".json";
		}

	}
}
