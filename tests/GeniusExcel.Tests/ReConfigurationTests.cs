/*
 * Runs ReConfiguration.exe under Mono against a profile folder made new for each run, then checks
 * which files are left. The "RO" command removes the Genius add-ins and the LanvaRix folder. Its
 * second argument decides whether the GeniusExcel data files are kept or the whole folder goes.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace GeniusExcel.Tests
{
    public class ReConfigurationTests
    {
        /// <summary>
        /// Set by each call to Run and read by Exists, so Run must come first in every test.
        /// </summary>
        private static string profile;

        /// <summary>
        /// Runs ReConfiguration.exe under Mono on a profile made in a fresh folder.
        /// </summary>
        private static Process Run(params string[] args)
        {
            profile = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            // Seeds empty files: an old ini, the data file and its backup, the settings, and three
            // XLSTART add-ins, of which only Other.xla is not a Genius add-in.
            foreach (string file in new[] { "LanvaRix/Genius/old.ini", "Dortedex/GeniusExcel/GeniusData.xml", "Dortedex/GeniusExcel/GeniusData.bak", "Dortedex/GeniusExcel/GeniusSettings.xml", "Microsoft/Excel/XLSTART/GeniusExcelAddin.xla", "Microsoft/Excel/XLSTART/Genius3.xla", "Microsoft/Excel/XLSTART/Other.xla" })
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(profile, file)));
                File.WriteAllText(Path.Combine(profile, file), "");
            }
            ProcessStartInfo info = new ProcessStartInfo("mono", "ReConfiguration.exe " + string.Join(" ", args)) { UseShellExecute = false, RedirectStandardError = true, RedirectStandardOutput = true };
            // Under Mono, the application data folder follows XDG_CONFIG_HOME, so the program
            // works inside the fresh profile.
            info.EnvironmentVariables["XDG_CONFIG_HOME"] = profile;
            // MONO_IOMAP=all lets Mono resolve paths whatever their case or separators.
            info.EnvironmentVariables["MONO_IOMAP"] = "all";
            Process process = Process.Start(info);
            // Waits up to 60 seconds before the exit code and the output are read.
            process.WaitForExit(60000);
            return process;
        }

        private static bool Exists(string path)
        {
            return File.Exists(Path.Combine(profile, path)) || Directory.Exists(Path.Combine(profile, path));
        }

        [Fact]
        public void RemoveKeepingServerSettings()
        {
            // With false, the settings file and the Genius add-ins go, while GeniusData.xml, its
            // backup and Other.xla stay.
            Assert.Equal(0, Run("RO", "false").ExitCode);
            Assert.False(Exists("LanvaRix/Genius"));
            Assert.False(Exists("Microsoft/Excel/XLSTART/GeniusExcelAddin.xla"));
            Assert.False(Exists("Microsoft/Excel/XLSTART/Genius3.xla"));
            Assert.True(Exists("Microsoft/Excel/XLSTART/Other.xla"));
            Assert.False(Exists("Dortedex/GeniusExcel/GeniusSettings.xml"));
            Assert.True(Exists("Dortedex/GeniusExcel/GeniusData.xml"));
            Assert.True(Exists("Dortedex/GeniusExcel/GeniusData.bak"));
        }

        [Fact]
        public void RemoveEverything()
        {
            Assert.Equal(0, Run("RO", "true").ExitCode);
            Assert.False(Exists("Dortedex/GeniusExcel"));
        }

        [Fact]
        public void MissingSecondArgumentEndsWithTheException()
        {
            // Without the second argument, the process exits with a non-zero code and
            // ArgumentOutOfRangeException on standard error, and LanvaRix/Genius is left in place.
            Process process = Run("RO");
            Assert.NotEqual(0, process.ExitCode);
            Assert.Contains("ArgumentOutOfRangeException", process.StandardError.ReadToEnd());
            Assert.True(Exists("LanvaRix/Genius"));
        }
    }
}
