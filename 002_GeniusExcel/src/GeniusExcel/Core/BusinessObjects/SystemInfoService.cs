/*
 * Gathers a description of the client machine and software into a SystemInfo object, which
 * AuthenticationService sends with username and password authentication. Each part is collected
 * separately. A failed version lookup stores the exception message in its field, and a failed
 * operating system query leaves that field empty.
 */
namespace GeniusExcel.Core.BusinessObjects
{
    using System;

    using System.Reflection;
    using System.Diagnostics;
    using System.Management;
    using GeniusExcel.Core.ExcelASMX;
    using GeniusExcel.Core;

    public class SystemInfoService
    {
        /// <summary>
        /// Gets the system info.
        /// </summary>
        public SystemInfo GetSystemInfo()
        {
            SystemInfo info = new SystemInfo();
            info.OperatingSystem = GetOSVersionAndCaption();
            // The hash code of the machine name is sent as text instead of the name itself.
            info.MachineName = Environment.MachineName.GetHashCode().ToString();
            
            try
            {
                // Reads the file version of the host process's main executable; on failure the
                // exception message is stored instead.
                FileVersionInfo fileVersionInfo = Process.GetCurrentProcess().MainModule.FileVersionInfo;
                info.OtherInformation = "Excel " + fileVersionInfo.FileVersion;
            }
            catch (Exception ex)
            {
                info.OtherInformation = ex.Message;
            }

            // The bitness suffix is added even when the text above is an exception message.
            if (ExcelUtils.Is64BitExcel)
            {
                info.OtherInformation += " 64 bit";
            }
            else
            {
                info.OtherInformation += " 32 bit";
            }

            try
            {
                Version version = Assembly.GetExecutingAssembly().GetName().Version;
                info.ApplicationVerion = "Kodiak Excel " + version.Major.ToString() + "." + version.Minor.ToString() + "." + version.Build.ToString();
            }
            catch (Exception ex)
            {
               info.ApplicationVerion = ex.Message;
            }

            return info;
        }

        /// <summary>
        /// Gets the operating system caption and version.
        /// </summary>
        private string GetOSVersionAndCaption()
        {
            string osVersion = String.Empty;

            ManagementObjectSearcher searcher = new ManagementObjectSearcher(@"SELECT Caption, Version FROM Win32_OperatingSystem");

            ManagementObjectCollection results = null;
            try
            {
                results = searcher.Get();
                // If several rows come back, the last one wins; with no rows the string stays
                // empty.
                foreach (ManagementObject os in results)
                {
                    string ver = os["Version"].ToString();
                    osVersion = os["Caption"].ToString() + " " + ver;
                }
            }
            catch { }
            finally
            {
                // Both the results and the searcher are disposed whether or not the query threw.
                if (results != null) results.Dispose();
                searcher.Dispose();
            }

            return osVersion;

        }

    }
}
