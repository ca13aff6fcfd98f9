/*
 * Exposes user options as static properties over one shared UserOptions object, read from
 * Files.SettingsFile with DataContractSerializer when the class is first used. Each setter writes
 * straight into that object and marks it changed only when the value really differs, and Save
 * writes the file only while that mark is set. A missing settings file gives defaults with
 * multithreaded functions on. Load and Save log exceptions rather than throw, and share one lock
 * for file access.
 */
using System;
using System.IO;
using System.Runtime.Serialization;

namespace Dortedex.Genius.GeniusExcel
{
    public class Settings
    {
        // Instance of static private reference
        private static UserOptions useroptions = null;
        /// <summary>
        /// Dirty flag for Save; it is cleared only after a successful write, so a failed write
        /// leaves it set and the next Save tries again.
        /// </summary>
        private static bool hasChanged = false;
        private static object sync = new object();

        #region Static constructor

        // Static constructor to guarantee initialization before first access
        static Settings()
        {
            // Every property dereferences useroptions, so Load has to leave it non-null; its catch
            // branch supplies defaults when reading fails.
            Load();
        }

        #endregion

        #region General settings

        public static bool DoNotShowMeSPWaringAgain
        {
            get { return useroptions.DoNotShowMeSPWaringAgain; }
            set 
            {
                // Comparing first means that assigning the current value does not mark the
                // settings as changed or cause a rewrite; every setter below follows the same
                // pattern.
                if (useroptions.DoNotShowMeSPWaringAgain != value)
                {
                    useroptions.DoNotShowMeSPWaringAgain = value;
                    hasChanged = true;
                }
            }
        }

        public static bool UseMultithreadedFunctions
        {
            get { return useroptions.UseMultithreadedFunctions; }
            set
            {
                if (useroptions.UseMultithreadedFunctions != value)
                {
                    useroptions.UseMultithreadedFunctions = value;
                    hasChanged = true;
                }
            }
        }

        public static bool UseCustomProxy
        {
            get { return useroptions.UseCustomProxy; }
            set
            {
                if (useroptions.UseCustomProxy != value)
                {
                    useroptions.UseCustomProxy = value;
                    hasChanged = true;
                }
            }
        }

        public static bool ProxyBypassOnLocall
        {
            get { return useroptions.ProxyBypassOnLocall; }
            set
            {
                if (useroptions.ProxyBypassOnLocall != value)
                {
                    useroptions.ProxyBypassOnLocall = value;
                    hasChanged = true;
                }
            }
        }

        public static string ProxyAddress
        {
            get { return useroptions.ProxyAddress; }
            set
            {
                // String != compares text, so assigning an equal string built elsewhere does not
                // count as a change.
                if (useroptions.ProxyAddress != value)
                {
                    useroptions.ProxyAddress = value;
                    hasChanged = true;
                }
            }
        }

        public static string ProxyBypassList
        {
            get { return useroptions.ProxyBypassList; }
            set
            {
                if (useroptions.ProxyBypassList != value)
                {
                    useroptions.ProxyBypassList = value;
                    hasChanged = true;
                }
            }
        }

        public static bool DisableCache
        {
            get { return useroptions.DisableCache; }
            set
            {
                if (useroptions.DisableCache != value)
                {
                    useroptions.DisableCache = value;
                    hasChanged = true;
                }
            }
        }

        #endregion

        #region Public methods

        public static void Save()
        {
            try
            {
                lock (sync)
                {
                    if (hasChanged)
                    {
                        // FileMode.Create truncates any existing file, so the whole options object
                        // is rewritten each time.
                        using (FileStream fileStream = new FileStream(Files.SettingsFile, FileMode.Create, FileAccess.ReadWrite))
                        {
                            DataContractSerializer ser = new DataContractSerializer(typeof(UserOptions));
                            ser.WriteObject(fileStream, useroptions);
                            fileStream.Close();
                        }
                        hasChanged = false;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
        }

        public static void Load()
        {
            try
            {
                // The existence check runs outside the lock; only the read itself is serialized
                // against Save.
                if (File.Exists(Files.SettingsFile))
                {
                    lock (sync)
                    {
                        using (FileStream fileStream = new FileStream(Files.SettingsFile, FileMode.Open, FileAccess.Read))
                        {
                            DataContractSerializer ser = new DataContractSerializer(typeof(UserOptions));
                            // Replaces the whole options object, so values set but not saved
                            // before a later Load are discarded; hasChanged is left as it was.
                            useroptions = ser.ReadObject(fileStream) as UserOptions;
                            fileStream.Close();
                        }
                    }
                }
                else
                {
                    // No file yet: start from a new UserOptions with only multithreaded functions
                    // switched on.
                    useroptions = new UserOptions();
                    useroptions.UseMultithreadedFunctions = true;
                    Save();
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
                // A file that cannot be read at the start leaves the defaults, as a missing one
                // does.
                if (useroptions == null)
                {
                    useroptions = new UserOptions();
                    useroptions.UseMultithreadedFunctions = true;
                }
            }
        }

        #endregion
    }
}
