/*
 * Updates the cache settings of operations from each server. For each enabled server that supports
 * caching, it finds the latest LastInvalidated among the server's operations and asks the server,
 * through MetadataService, for invalidations since then. Each invalidation goes to the operation
 * with the matching ID. Operations that accept an invalidation are returned, and a server with any
 * such operation is saved through MetaDataManager.
 */
namespace GeniusExcel.Core.Cache
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Text;
    using GeniusExcel.Core.BusinessObjects;
    using GeniusExcel.Core.ExcelASMX;
    using GeniusExcel.Core.Logging;
    using Logger = GeniusExcel.Core.Logging.Logger;
    using Dortedex.Genius.GeniusExcel;
    using GeniusExcel.Core;

    /// <summary>
    /// Report is never written, so it stays empty.
    /// </summary>
    public class CacheUpdater
    {
        #region Private Data Members

        StringBuilder report = new StringBuilder();

        #endregion
        #region Public Methods
        public string Report
        {
            get { return report.ToString(); }
        }

        
        /// <summary>
        /// Updates the cache.
        /// </summary>
        public List<Operation> UpdateCache()
        {
            // An exception anywhere in the loop is logged and ends the loop, so later servers are
            // skipped and only the operations collected so far are returned.
            Stopwatch watch = Stopwatch.StartNew();
            List<Operation> updatedOperations = new List<Operation>();
            try
            {
                foreach (Server server in MetaDataManager.Servers.Values)
                {
                    if (server.Enabled)
                    {
                        // Disabled servers are skipped without logging; servers without cache
                        // support are skipped with a trace entry.
                        if (!server.SupportsCache)
                        {
                            Logger.Trace("Server does not support cache: " + server.Url1, "");
                            continue;
                        }

                        Stopwatch serverWatch = Stopwatch.StartNew();
                        
                        List<Operation> ops = this.UpdateCache(server);
                        // The server is saved only when at least one of its operations accepted an
                        // invalidation.
                        if (ops.Count > 0)
                        {
                            MetaDataManager.SaveServer(server);
                        }
                        updatedOperations.AddRange(ops);

                        Logger.Trace("Updated cache for:" + server.Name, "Duration" + serverWatch.Elapsed.TotalSeconds.ToString() + " number of modified operations:" + ops.Count.ToString());
                    }
                }
            }
            catch (Exception ex)
            {
               
                Logger.Error(ex);
            }
            Logger.Trace("UpdateCache took " + watch.Elapsed.TotalSeconds.ToString() + " seconds", "");
            
            
            return updatedOperations;
        }

        /// <summary>
        /// Can be called for a single server; it repeats the cache support check and returns an
        /// empty list when the server lacks support or the request fails.
        /// </summary>
        public List<Operation> UpdateCache(Server server)
        {
            List<Operation> updatedOperations = new List<Operation>();
            if (server.SupportsCache)
            {
                MetadataService service = new MetadataService(server);
                // Ends as the latest LastInvalidated of all operations, or null if none has one;
                // for example, 10:00, none and 12:00 give 12:00 as the reference date sent to the
                // server.
                DateTime? lastInvalidated = null;
                foreach (Service serv in server.Services.Values)
                {
                    foreach (Operation operation in serv.Operations.Values)
                    {
                        if (operation.LastInvalidated.HasValue)
                        {
                            if (lastInvalidated.HasValue)
                            {
                                // An older or equal time leaves the current maximum in place.
                                if (lastInvalidated.Value >= operation.LastInvalidated.Value)
                                {
                                    continue;
                                }
                            }
                            lastInvalidated = operation.LastInvalidated.Value;
                        }
                    }
                }
                CacheInvalidationsResponse invalidations = null;
                try
                {
                    // A failed request is logged and treated as if there were no invalidations.
                    invalidations = service.GetCacheInvalidations(lastInvalidated);
                }
                catch (Exception ex)
                {
                    Logger.Error(ex);
                }
                if (invalidations != null)
                {


                    foreach (CacheInvalidation invalidation in invalidations.CacheInvalidations)
                    {
                        bool done = false;
                        //Slightly more inefficent to search through so many variables.  But this prevents us from having to build an index.
                        foreach (Service serv in server.Services.Values)
                        {
                            foreach (Operation operation in serv.Operations.Values)
                            {
                                // Only the first operation with this ID is considered; done is set
                                // before processing, so a rejected invalidation still ends the
                                // search, but that operation is not added.
                                if (operation.ID == invalidation.WebMethodId)
                                {
                                    done = true;
                                    if (!operation.ProcessCacheInvalidation(invalidation))
                                    {
                                        break;
                                    }
                                    updatedOperations.Add(operation);
                                    break;
                                }
                            }
                            if (done)
                            {
                                break;
                            }
                        }

                    }
                }
            }
            return updatedOperations;
        }

        #endregion
    }
}
