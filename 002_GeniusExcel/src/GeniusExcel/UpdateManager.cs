/*
 * Refreshes the metadata of a set of servers and then the DNA file, reporting progress through the
 * OnUpdate event and building a text report. Update takes each server through UpdateServer, which
 * fetches the server's descriptive info, then its services from the metadata service, and then
 * saves the server. Modified, UpdateFailed, DnaFileModified and Report are filled while Update
 * runs, so read them after it returns.
 */
using System;
using System.Diagnostics;
using System.Text;
using System.Collections.Generic;
using Dortedex.Genius.GeniusExcel;
using GeniusExcel.Core.BusinessObjects;
using GeniusExcel.Core.ExcelASMX;
using GeniusExcel.Core.Logging;
using Logger = GeniusExcel.Core.Logging.Logger;

namespace GeniusExcel
{
    /// <summary>
    /// Progress payload raised by UpdateManager. PercentComplete is the truncated integer of a
    /// double percentage, and every event raised in this file leaves Complete false.
    /// </summary>
    public class UpdateEvent
    {
        public int PercentComplete { get; set; }
        public string Status { get; set; }
        public bool Complete { get; set; }
    }

    public class UpdateManager
    {
        List<Server> serversToUpdate = new List<Server>();
        /// <summary>
        /// Every step appends to this and it is never cleared, so a second Update on the same
        /// instance adds to the earlier report.
        /// </summary>
        StringBuilder report = new StringBuilder();
        bool noServers;
        bool updateFailed;
        /// <summary>
        /// Holds the result of MetaDataManager.UpdateDna from Update, and is set even when servers
        /// have already changed.
        /// </summary>
        bool dnaFileModified;
        
        public event Action<UpdateEvent> OnUpdate;

        public bool NoServers
        {
            get
            {
                return noServers;
            }
        }

        public string Report
        {
            get
            {
                return report.ToString();
            }
        }

        public bool UpdateFailed
        {
            get
            {
                return updateFailed;
            }
        }

        /// <summary>
        /// True when any server's info or services changed, or when only the DNA file changed.
        /// </summary>
        public bool Modified
        {
            get;
            private set;
        }

        public bool DnaFileModified
        {
            get
            {
                return dnaFileModified;
            }
        }

        /// <summary>
        /// Only servers that are Enabled when the manager is built are taken; if none are, Update
        /// just reports that there are no servers.
        /// </summary>
        public UpdateManager()
        {
            foreach (Server server in MetaDataManager.Servers.Values)
            {
                if (server.Enabled)
                {
                    serversToUpdate.Add(server);
                }
            }
        }

        /// <summary>
        /// A null server leaves the list empty. Enabled is not checked here, but GetServices
        /// returns no services for a disabled server.
        /// </summary>
        public UpdateManager(Server server)
        {
            if (server != null)
            {
                serversToUpdate.Add(server);
            }
        }

        public void Update()
        {
            try
            {
                if (serversToUpdate.Count > 0)
                {
                    double startPercent = 0;
                    double endPercent = 0;
                    // For example, with 3 servers each gets 30 points, giving the ranges 0–30,
                    // 30–60 and 60–90 and leaving the last 10 for the DNA step.
                    double numberOfServers = serversToUpdate.Count;
                    //calculate servers: total 90% (since there is a final component to update DNA)
                    double percentPerServer = 90.0 / numberOfServers;

                    foreach (Server s in serversToUpdate)
                    {
                        endPercent = startPercent + percentPerServer;
                        // UpdateServer catches its own errors, so a failing server sets
                        // UpdateFailed and the loop goes on to the next one.
                        if (UpdateServer(s, startPercent, endPercent))
                        {
                            Modified = true;
                        }

                        startPercent = endPercent;
                    }

                    // endPercent now sits at the 90 points given to servers, up to floating-point
                    // rounding that the cast truncates.
                    this.UpdateProgress("Updating Functions", (int)endPercent);
                    //Also update the file. 10% of progress bar
                    dnaFileModified = MetaDataManager.UpdateDna();
                    // The DNA change is reported only when no server changed; in either case
                    // Modified ends up true.
                    if (!Modified && dnaFileModified)
                    {
                        this.AddToReport("Dna file was updated");
                        Modified = true;
                    }
                }
                else
                {
                    this.AddToReport("No servers to update");
                }
            }
            catch (Exception ex)
            {
                // Reached only by errors raised outside UpdateServer, such as from UpdateDna;
                // progress jumps to 100.
                updateFailed = true;
                this.AddToReport(ex.ToString());
                this.UpdateProgress("There was an error updating.", 100);
            }

            // Logged after both success and failure, so the full report reaches the log.
            Core.Logging.Logger.Info("Update Metadata", this.Report);
        }

        /// <summary>
        /// This method will update the selected server.
        /// </summary>
        /// <param name="server">The server to update.</param>
        /// <param name="startPercent">The percent complete for the progress bar for the start of this operation.</param>
        /// <param name="endPercent">The percent complete for the progress bar for the end of this operation.</param>
        private bool UpdateServer(Server server, double startPercent, double endPercent)
        {
            bool isServerUpdated = false;
            bool infoModified = false;

            Stopwatch watch = Stopwatch.StartNew();

            //calculate percentages
            double progresToComplete = endPercent - startPercent;

            //update the screen
            this.UpdateProgress("Updating: " + server.Name, (int)startPercent);

            //update the server info.
            try
            {
                //update info such as its name, namespace, etc. These don't contain services.
                infoModified = this.UpdateInfo(server);

                //update services
                isServerUpdated = this.UpdateServices(server);
                // Reached only when UpdateInfo and UpdateServices both succeed, and any error
                // skips the save below. For a 30-point range starting at 30, the next progress
                // report shows 30 + 30 × 0.8 = 54.
                AddToReport(server.GetStatus());

                //80 percent for this step.
                this.UpdateProgress("Saving " + server.Name + " data", (int)(startPercent + progresToComplete * 0.8));

                //force save of server anyway since we will probably want to update our cache settings.
                MetaDataManager.SaveServer(server);
            }
            catch (Exception ex)
            {
                // The error is recorded and progress moves to the end of this server's range, for
                // example 60 for the second of three servers.
                updateFailed = true;
                this.AddToReport(ex.ToString());
                this.UpdateProgress("There was an error updating.", (int)endPercent);
            }

            this.AddToReport("Updating server:" + server.Name + " took " + watch.Elapsed.TotalSeconds.ToString() +
                             " seconds");

            // infoModified keeps its value if UpdateServices then throws, so changed info still
            // counts as a modification even though the server was not saved.
            return infoModified || isServerUpdated;
        }

        /// <summary>
        /// This method will update the Name, Namespace, Description, and Version variables
        /// </summary>
        /// <param name="server">The server to update.</param>
        private bool UpdateInfo(Server server)
        {
            // Compares name, namespace, description, cache support and version with what
            // ServerInfoAgent returns for Url1. Each difference overwrites the server's value and
            // adds a status line.
            bool isModified = false;

            //update info based on url
            ServerInfo infoOfServerToUpdate = ServerInfoAgent.GetServerInfo(server.Url1);

            //check for changed datat
            if (server.Name != infoOfServerToUpdate.Name)
            {
                server.Name = infoOfServerToUpdate.Name;
                server.AddStatus("Changed name");
                isModified = true;
            }
            if (server.Namespace != infoOfServerToUpdate.Namespace)
            {
                server.Namespace = infoOfServerToUpdate.Namespace;
                server.AddStatus("Changed namespace");
                isModified = true;
            }
            if (server.Description != infoOfServerToUpdate.Description)
            {
                server.Description = infoOfServerToUpdate.Description;
                server.AddStatus("Changed description");
                isModified = true;
            }
            if (server.SupportsCache != infoOfServerToUpdate.SupportsCache)
            {
                server.SupportsCache = infoOfServerToUpdate.SupportsCache;
                server.AddStatus("Changed cache support");
                isModified = true;
            }
            if (server.Version != infoOfServerToUpdate.Version)
            {
                server.Version = infoOfServerToUpdate.Version;
                server.AddStatus("Changed version");
                isModified = true;
            }

            return isModified;
        }

        private void AddToReport(string text)
        {
            report.AppendLine(text);
        }

        /// <summary>
        /// This method will update an individual server.
        /// </summary>
        /// <param name="server">The server to update.</param>
        public bool UpdateServices(Server server)
        {
            // Errors are logged here and rethrown, so UpdateServer still marks the update as
            // failed.
            try
            {
                List<Service> services = GetServices(server);

                return server.UpdateServices(services);
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                throw;
            }
        }

        private List<Service> GetServices(Server server)
        {
            List<Service> newList = new List<Service>();

            // A disabled server yields an empty list, which is still passed to
            // server.UpdateServices.
            if (server.Enabled)
            {
                var service = new MetadataService(
                    server.Url1,
                    server.Username,
                    server.Password,
                    server.UseWindowsAuthentication);

                // One remote call fetches all rows, and a failure there propagates through
                // UpdateServices to UpdateServer.
                foreach (ExcelWebServices.WebServiceRow webService in service.GetServices().WebService)
                {
                    // Rows with an empty name are skipped without a warning, while a null name
                    // passes this check.
                    if (webService.Name != string.Empty)
                    {
                        Service dortedexService = null;
                        // A row that cannot be converted is logged as a warning and left out, so
                        // one bad service does not stop the rest.
                        try
                        {
                            dortedexService = ServiceObjectConverter.ToService(server.Namespace, webService);
                        }

                        catch (Exception ex)
                        {
                            Logger.Warn("Could not convert service:" + webService.Name,
                                            ex.ToString());
                        }

                        if (dortedexService != null)
                        {
                            try
                            {
                                newList.Add(dortedexService);
                            }
                            catch (Exception ex)
                            {
                                Logger.Warn("Could not add service:" + webService.Name, ex.ToString());
                            }
                        }
                    }
                }
            }

            return newList;
        }

        /// <summary>
        /// Writes a trace entry and then notifies subscribers; with none attached, only the trace
        /// is written.
        /// </summary>
        private void UpdateProgress(string text, int percent, bool complete = false)
        {
            GeniusExcel.Core.Logging.Logger.Trace("Updating progress", text + " percent:" + percent.ToString());
            if (OnUpdate != null)
            {
                OnUpdate(new UpdateEvent { Complete = complete, PercentComplete = percent, Status = text });
            }
        }
    }
}
