using System;
using Dortedex.Genius.GeniusExcel;
using Excel = Microsoft.Office.Interop.Excel;

namespace GeniusExcel
{
    /// <summary>
    /// The add-in: Excel makes it with its Application, then starts and shuts it down.
    /// </summary>
    public partial class ThisAddIn
    {
        public ThisAddIn(Excel.Application application)
        {
            Application = application;
            Globals.ThisAddIn = this;
        }

        public Excel.Application Application { get; private set; }

        public void Startup()
        {
        }

        /// <summary>
        /// Saves what should outlive Excel: the functions' cache and logs, the settings and the
        /// servers.
        /// </summary>
        public void Shutdown()
        {
            VBAAgent.SaveLogs();
            VBAAgent.ShutDownFunctions();
            Settings.Save();
            MetaDataManager.SaveServers();
        }
    }

    internal sealed partial class Globals
    {
        internal static ThisAddIn ThisAddIn { get; set; }
    }
}
