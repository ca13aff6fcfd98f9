/*
 * Registers two Excel add-in files per user by writing their paths into OPEN values under each
 * installed Excel version's Options key, and removes them again on uninstall or rollback. The
 * setup runtime calls Install, Rollback or Uninstall. Each one picks user hives under HKEY_USERS
 * through GetRelevantUsers, then works on every writable Excel Options key found in each hive.
 * Install adds the main and IntelliSense add-in paths under that user's APPDATA folder, choosing
 * 32-bit or 64-bit files per Excel version; removal deletes any OPEN value that names the add-in
 * file. Progress lines collect in a shared buffer and reach the Application event log only when a
 * step succeeds.
 */
using Microsoft.Win32;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration.Install;
using System.Diagnostics;
using System.Linq;
using System.Text;

namespace RegistryAction
{
    /// <summary>
    /// RunInstaller(true) lets installer tools such as InstallUtil find this class in the assembly
    /// and run its Install, Rollback and Uninstall overrides.
    /// </summary>
    [RunInstaller(true)]
    public class RegisterXllAddinInstaller : Installer
    {
        private const string EVENT_LOG_SOURCE = "Kodiak Excel Install";
        private IContainer components;
        /// <summary>
        /// Collects progress lines across a whole step; it is never cleared, so a later flush from
        /// the same instance repeats earlier lines, and a failed step writes only the exception,
        /// not these lines.
        /// </summary>
        private StringBuilder log = new StringBuilder();

        public RegisterXllAddinInstaller()
        {
            InitializeComponent();
            // The event source is created under the Application log on the first run only; later
            // runs find it and skip creation.
            if (!EventLog.SourceExists(EVENT_LOG_SOURCE))
            {
                EventLog.CreateEventSource(new EventSourceCreationData(EVENT_LOG_SOURCE, "Application"));
            }
        }

        // Install
        public override void Install(IDictionary stateSaver)
        {
            try
            {
                // Failures are written to the event log and rethrown, so the setup fails and rolls
                // back.
                base.Install(stateSaver);
                Register();
                FlushLogs("Install successfull.");
            }
            catch (Exception e)
            {
                LogError("Installing Xll failed " + e.ToString());
                throw;
            }
        }

        // Rollback
        public override void Rollback(IDictionary savedState)
        {
            try
            {
                // Unlike Install, errors here are only logged and not rethrown, so a failed
                // cleanup does not stop the rollback.
                base.Rollback(savedState);
                Unregister();
                FlushLogs("Rollback successfull.");
            }
            catch (Exception e)
            {
                LogError("Rollback of Xll failed " + e.ToString());
            }
        }

        // Uninstall
        public override void Uninstall(IDictionary savedState)
        {
            try
            {
                // As in Rollback, a failure is logged but swallowed, so the uninstall still
                // completes.
                base.Uninstall(savedState);
                Unregister();
                FlushLogs("Uninstall successfull.");
            }
            catch (Exception e)
            {
                LogError("Uninstall of Xll failed " + e.ToString());
            }
        }

        private void Register()
        {
            // GetRelevantUsers hands over open hive keys, and each one is closed here once its
            // registration is done.
            List<RegistryKey> users = GetRelevantUsers();
            foreach (RegistryKey user in users)
            {
                RegisterForUser(user);
                user.Close();
            }
        }

        private void Unregister()
        {
            List<RegistryKey> users = GetRelevantUsers();
            foreach (RegistryKey user in users)
            {
                UnregisterForUser(user);
                user.Close();
            }
        }

        private void RegisterForUser(RegistryKey userKey)
        {
            if (userKey != null)
            {
                // Get user application data
                string applicationDataPath = GetApplicationDataPath(userKey);
                // A hive without an APPDATA value is skipped and logged; the other users are still
                // processed.
                if (string.IsNullOrEmpty(applicationDataPath))
                {
                    Log("Application data path is missing for user:" + userKey.Name);
                    return;
                }

                // Get everything excel
                List<RegistryKey> excelOptions = GetInstalledExcelRegistryKeys(userKey);

                // Add paths of addins based on folder
                if (excelOptions.Count > 0)
                {
                    foreach (RegistryKey excelOption in excelOptions)
                    {
                        // Bitness is decided per Excel version, so a user with two Excel versions
                        // can get 32-bit files for one and 64-bit files for the other.
                        bool is64BitExcel = Is64BitExcel(excelOption);
                        string path = GetKodiakExcelXllPath(applicationDataPath, is64BitExcel);
                        RegisterPath(excelOption, path);

                        string intellisenspath = GetIntellisenseXllPath(applicationDataPath, is64BitExcel);
                        RegisterPath(excelOption, intellisenspath);

                    }
                }
            }
        }

        private void UnregisterForUser(RegistryKey userKey)
        {
            if (userKey != null)
            {
                // Get everything excel
                List<RegistryKey> excelOptions = GetInstalledExcelRegistryKeys(userKey);

                if (excelOptions.Count > 0)
                {
                    foreach (RegistryKey excelOption in excelOptions)
                    {
                        TryUnregisterPathContainingFilename(excelOption, Constants.XLL_FILENAME_GENIUS_FUNCTIONS);
                    }
                }
            }
        }

        /// <summary>
        /// Writes path into the first empty slot among OPEN, OPEN1 … OPEN99, unless some slot
        /// already holds it (compared case-insensitively). For example, with OPEN and OPEN2 set and
        /// OPEN1 empty, the path goes into OPEN1; if OPEN2 already equals the path, nothing is
        /// written.
        /// </summary>
        private void RegisterPath(RegistryKey excelOptions, string path)
        {
            string open = string.Empty;
            object obj = null;
            string freeOpen = null;

            for (int i = 0; i < 100; i++) // Seems odd, but OPEN1 - OPEN99 are valid
            {
                if (i == 0)
                {
                    open = "OPEN";
                }
                else
                {
                    open = "OPEN" + i.ToString();
                }

                obj = excelOptions.GetValue(open);

                // Every slot is checked for the value before a free one is written, so running the
                // install again never adds a duplicate entry.
                if (obj != null && obj.ToString().ToLower() == path.ToLower())
                {
                    Log("OPEN Key already exists key:" + excelOptions.Name + " name: " + open + " value: " + path);
                    return;
                }

                // Only the first empty slot is remembered, but the loop keeps scanning so that a
                // duplicate in a later slot is still found.
                if (obj == null && freeOpen == null)
                {
                    freeOpen = open;
                }
            }

            // When all 100 slots are taken, the path is not written and no line is logged.
            if (freeOpen != null)
            {
                excelOptions.SetValue(freeOpen, path);
                Log("Setting Registry key:" + excelOptions.Name + " name: " + freeOpen + " value: " + path);
            }
        }

        /// <summary>
        /// Deletes every OPEN slot whose value contains fileName, case-insensitively, rather than
        /// stopping at the first match. With "GeniusFunctions" this removes both the main and the
        /// IntelliSense entries, 32-bit or 64-bit, because each of their file names contains that
        /// text.
        /// </summary>
        private void TryUnregisterPathContainingFilename(RegistryKey excelOptions, string fileName)
        {
            string open = string.Empty;
            object obj = null;

            string lowerFileName = fileName.ToLower();
            bool keyWasFound = false;
            for (int i = 0; i < 100; i++) // Seems odd, but OPEN1 - OPEN99 are valid
            {
                if (i == 0)
                {
                    open = "OPEN";
                }
                else
                {
                    open = "OPEN" + i.ToString();
                }

                obj = excelOptions.GetValue(open);

                if (obj != null)
                {
                    string pathLower = obj.ToString().ToLower();
                    if (pathLower != null && pathLower.Contains(lowerFileName))
                    {
                        Log("Deleting Open key for:" + excelOptions.Name);
                        excelOptions.DeleteValue(open);
                        keyWasFound = true;
                    }
                }
            }

            if (!keyWasFound)
            {
                Log("Did not find OPENX value containing:" + fileName);
            }
        }

        private bool Is64BitExcel(RegistryKey excelOptions)
        {
            // The version string is taken from the key's own path, so each Options key is judged
            // by the Office version it belongs to.
            return ExcelUtils.Is64Bit(GetVersion(excelOptions));
        }

        /// <summary>
        /// Returns the full path wrapped in literal double quotes. RegisterPath compares against
        /// this quoted form, so an existing unquoted entry for the same file is not treated as a
        /// duplicate.
        /// </summary>
        private string GetKodiakExcelXllPath(string applicationDataPath, bool is64BitOffice)
        {
            if (is64BitOffice)
            {
                return @"""" + applicationDataPath + Constants.XLL_LOCATION_GENIUS_FUNCTIONS_64 + @"""";
            }
            return @"""" + applicationDataPath + Constants.XLL_LOCATION_GENIUS_FUNCTIONS + @"""";
        }

        private string GetIntellisenseXllPath(string applicationDataPath, bool is64BitOffice)
        {
            if (is64BitOffice)
            {
                return @"""" + applicationDataPath + Constants.XLL_LOCATION_INTELLISENSE_64 + @"""";
            }
            return @"""" + applicationDataPath + Constants.XLL_LOCATION_INTELLISENSE + @"""";
        }

        private string GetApplicationDataPath(RegistryKey userKey)
        {
            // APPDATA is read from the hive's Volatile Environment key; GetRelevantUsers only
            // returns hives where that key and value were present.
            string applicationDataPath = userKey.OpenSubKey(Constants.SUBKEY_VOLATILE_ENVIRONMENT).GetValue(Constants.KEY_APPDATA).ToString();
            if (string.IsNullOrEmpty(applicationDataPath)) return string.Empty;

            return applicationDataPath;
        }

        /// <summary>
        /// Matches by substring on the full key name and returns the first version that matches; a
        /// name containing none of them gives an empty string.
        /// </summary>
        private string GetVersion(RegistryKey registryKey)
        {
            if (registryKey.Name.Contains("12.0"))
            {
                return "12.0";
            }
            else if (registryKey.Name.Contains("14.0"))
            {
                return "14.0";
            }
            else if (registryKey.Name.Contains("15.0"))
            {
                return "15.0";
            }
            else if (registryKey.Name.Contains("16.0"))
            {
                return "16.0";
            }

            return string.Empty;
        }

        private List<RegistryKey> GetRelevantUsers()
        {
            List<RegistryKey> users = new List<RegistryKey>();

            // Only the exact value "1" selects every user; any other value or a missing parameter
            // means a single user.
            string allusers = Context.Parameters["allusers"];
            bool allUsersInstall = false;
            if (allusers == "1")
            {
                allUsersInstall = true;
            }

            RegistryKey registryKeyUsers = RegistryKey.OpenBaseKey(RegistryHive.Users, RegistryView.Default);
            string logOnUser = string.Empty;

            // The logOnUser parameter is trimmed and lowercased for a case-insensitive match; an
            // empty value aborts with an exception. If neither this parameter nor allusers=1 is
            // passed, logOnUser stays empty, and only a hive whose USERNAME is empty would match.
            if (!allUsersInstall && Context.Parameters.ContainsKey(Constants.PARAMTER_KEYS_LOG_ON_USER))
            {
                logOnUser = Context.Parameters[Constants.PARAMTER_KEYS_LOG_ON_USER].Trim().ToLower();
                if (string.IsNullOrEmpty(logOnUser)) throw new Exception("No user specified");
            }

            string[] subKeys = registryKeyUsers.GetSubKeyNames();
            foreach (string subItem in subKeys)
            {
                RegistryKey subKey = registryKeyUsers.OpenSubKey(subItem);
                // Only hives with a Volatile Environment key are considered; this key is read to
                // get the user's name and APPDATA.
                RegistryKey volatileKey = subKey.OpenSubKey(Constants.SUBKEY_VOLATILE_ENVIRONMENT);
                if (volatileKey != null)
                {
                    object obj = volatileKey.GetValue(Constants.KEY_USERNAME);
                    if (obj != null)
                    {
                        string username = obj.ToString();
                        if (allUsersInstall || username.ToLower() == logOnUser)
                        {
                            // A user is kept only if APPDATA is also present, because registration
                            // builds the add-in paths from it.
                            if (volatileKey.GetValue(Constants.KEY_APPDATA) != null)
                            {
                                users.Add(subKey);
                            }
                        }
                    }
                    volatileKey.Close();
                }
                // Kept keys stay open and are owned by the caller, while every other hive key is
                // closed here so that no handle leaks.
                if (!users.Contains(subKey))
                {
                    subKey.Close();
                }
            }

            return users;
        }

        /// <summary>
        /// Opens each Options key with write access, because RegisterPath sets values and
        /// TryUnregisterPathContainingFilename deletes them. Versions that are not installed for
        /// the user return null and are skipped, and the list is ordered 16.0, 15.0, 14.0, 12.0.
        /// </summary>
        private List<RegistryKey> GetInstalledExcelRegistryKeys(RegistryKey userKey)
        {
            List<RegistryKey> excelOptions = new List<RegistryKey>();

            RegistryKey excel2016Options = userKey.OpenSubKey(Constants.EXCELOPTIONS_2016, true);
            if (excel2016Options != null)
            {
                excelOptions.Add(excel2016Options);
            }

            RegistryKey excel2013Options = userKey.OpenSubKey(Constants.EXCELOPTIONS_2013, true);
            if (excel2013Options != null)
            {
                excelOptions.Add(excel2013Options);
            }

            RegistryKey excel2010Options = userKey.OpenSubKey(Constants.EXCELOPTIONS_2010, true);
            if (excel2010Options != null)
            {
                excelOptions.Add(excel2010Options);
            }

            RegistryKey excel2007Options = userKey.OpenSubKey(Constants.EXCELOPTIONS_2007, true);
            if (excel2007Options != null)
            {
                excelOptions.Add(excel2007Options);
            }

            return excelOptions;
        }

        private void Log(string text)
        {
            log.AppendLine(text);
        }

        /// <summary>
        /// Writes the whole buffer plus the closing text as one Information entry, and is called
        /// only after a step succeeds.
        /// </summary>
        private void FlushLogs(string text)
        {
            log.AppendLine(text);
            this.LogInfo(log.ToString());
        }

        private void LogInfo(string text)
        {
            EventLog.WriteEntry(EVENT_LOG_SOURCE, text, EventLogEntryType.Information);
        }

        private void LogError(string text)
        {
            EventLog.WriteEntry(EVENT_LOG_SOURCE, text, EventLogEntryType.Error);
        }

        protected override void Dispose(bool disposing)
        {
            // Only managed components are released on an explicit dispose; the base installer
            // cleanup always runs.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new Container();
        }
    }
}
