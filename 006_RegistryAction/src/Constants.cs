/*
 * Lists the per-user registry paths of the Excel Options keys for Office versions 12.0 through
 * 16.0. It also holds the add-in file locations relative to a user's APPDATA folder and the names
 * of the installer parameters and registry values used to find users.
 */
using System.Collections.Generic;

namespace RegistryAction
{
    public class Constants
    {
        public const string EXCELOPTIONS_2007 = @"Software\Microsoft\Office\12.0\Excel\Options";
        public const string EXCELOPTIONS_2010 = @"Software\Microsoft\Office\14.0\Excel\Options";
        public const string EXCELOPTIONS_2013 = @"Software\Microsoft\Office\15.0\Excel\Options";
        public const string EXCELOPTIONS_2016 = @"Software\Microsoft\Office\16.0\Excel\Options";

        /// <summary>
        /// These relative paths start with a backslash because they are appended directly to the
        /// APPDATA value, which has no trailing separator.
        /// </summary>
        public const string XLL_LOCATION_GENIUS_FUNCTIONS = @"\Kodi\KodiakExcel\GeniusFunctions.xll";
        public const string XLL_LOCATION_GENIUS_FUNCTIONS_64 = @"\Kodi\KodiakExcel\GeniusFunctions64.xll";
        public const string XLL_LOCATION_INTELLISENSE = @"\Kodi\KodiakExcel\GeniusFunctions.IntelliSense.xll";
        public const string XLL_LOCATION_INTELLISENSE_64 = @"\Kodi\KodiakExcel\GeniusFunctions.IntelliSense64.xll";
        public const string XLL_FILENAME_GENIUS_FUNCTIONS = "GeniusFunctions";

        public const string PARAMTER_KEYS_LOG_ON_USER = "logOnUser";
        public const string SUBKEY_VOLATILE_ENVIRONMENT = "Volatile Environment";
        public const string KEY_USERNAME = "USERNAME";
        public const string KEY_APPDATA = "APPDATA";

        /// <summary>
        /// A new list is built on each read, newest version first, so a caller can change it
        /// without affecting other callers.
        /// </summary>
        public static List<string> ExcelVersions
        {
            get
            {
                return new List<string> { EXCELOPTIONS_2016, EXCELOPTIONS_2013, EXCELOPTIONS_2010, EXCELOPTIONS_2007 };
            }
        }
    }
}
