/*
 * Builds per-user folder paths under the roaming application-data folder and tries to create each
 * folder whenever its property is read. The subfolder properties go through
 * ApplicationData_GeniusExcel, so the parent folder is checked first.
 */
using System;
using System.IO;

namespace Dortedex.Genius.GeniusExcel
{
    public class Folders
    {
        public static string ApplicationData_GeniusExcel
        {
            get
            {
                // The trailing backslash lets the subfolder properties append names by plain
                // concatenation.
                string appDataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\Kodi\KodiakExcel\";

                return CreateFolder(appDataPath);
            }
        }

        public static string LogsFolder
        {
            get { return CreateFolder(ApplicationData_GeniusExcel + @"Logs\"); }
        }

        public static string QueryCache
        {
            get { return CreateFolder(ApplicationData_GeniusExcel + @"QueryCache\"); }
        }

        public static string FunctionCache
        {
            get { return CreateFolder(ApplicationData_GeniusExcel + @"FunctionCache\"); }
        }

        /// <summary>
        /// Errors during creation are swallowed and the path is returned anyway, so it may not
        /// exist; EventLogger checks again.
        /// </summary>
        private static string CreateFolder(string path)
        {
            try
            {
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
            }
            catch (Exception)
            {
            }

            return path;
        }
    }
}
