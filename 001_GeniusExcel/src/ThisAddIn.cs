using System;
using Dortedex.Genius.GeniusExcel;
using GeniusExcel.Code;
using GeniusExcel.Core.Cache;
using GeniusExcel.Forms;
using Excel = Microsoft.Office.Interop.Excel;

namespace GeniusExcel
{
    /// <summary>
    /// The add-in: Excel makes it with its Application, then starts and shuts it down.
    /// </summary>
    public partial class ThisAddIn
    {
        private QueryServer queryServer;

        public ThisAddIn(Excel.Application application)
        {
            Application = application;
            Globals.ThisAddIn = this;
        }

        public Excel.Application Application { get; private set; }

        /// <summary>
        /// Brings in the servers' cache invalidations, then starts the local query server that
        /// answers the Genius query tables.
        /// </summary>
        public void Startup()
        {
            new CacheUpdater().UpdateCache();
            queryServer = new QueryServer();
            queryServer.Start();
        }

        /// <summary>
        /// Stops the query server and saves what should outlive Excel: the caches, the functions'
        /// logs, the settings and the servers.
        /// </summary>
        public void Shutdown()
        {
            if (queryServer != null)
            {
                queryServer.Stop();
                queryServer = null;
            }
            VBAAgent.SaveLogs();
            VBAAgent.ShutDownFunctions();
            Settings.Save();
            MetaDataManager.SaveServers();
        }

        /// <summary>
        /// Opens the query dialog for a new query on the operation, starting at the active cell.
        /// </summary>
        public void NewQuery(Operation operation)
        {
            using (Form_Query form = new Form_Query(operation))
            {
                form.ShowDialog();
            }
        }

        /// <summary>
        /// Opens the query dialog for the Genius query table at the active cell; false when there
        /// is none.
        /// </summary>
        public bool EditQuery()
        {
            Excel.QueryTable table;
            try
            {
                table = Application.ActiveCell.QueryTable;
            }
            catch (Exception)
            {
                return false;
            }

            string connection = table.Connection.ToString();
            Operation operation = MetaDataManager.IsQueryConnectionAGeniusConnection(connection) ? MetaDataManager.GetOperationByConnection(connection) : null;
            if (operation == null)
            {
                return false;
            }
            using (Form_Query form = new Form_Query(operation, new QueryInfo(connection), table))
            {
                form.ShowDialog();
            }
            return true;
        }
    }

    internal sealed partial class Globals
    {
        internal static ThisAddIn ThisAddIn { get; set; }
    }
}
