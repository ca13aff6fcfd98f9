/*
 * Tests for RegisterXllAddinInstaller, which adds OPEN values for the GeniusFunctions xll files
 * under the Excel options key of users in HKEY_USERS. Two made-up SIDs get a Volatile Environment
 * key with USERNAME and APPDATA, plus an empty options key. The test installs twice for one logon
 * user, uninstalls, then installs and uninstalls for all users through the InstallUtil host. A
 * blank user name must make the host return 1.
 */
using System;
using System.Collections;
using System.Configuration.Install;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using RegistryAction;
using Xunit;

namespace GeniusExcel.Tests
{
    public class RegistryActionTests
    {
        [Fact]
        public void InstallWritesTheOpenValuesOnceAndUninstallRemovesThem()
        {
            string eventLogs = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            // With this setting, Mono's EventLog writes to files under eventLogs, and that folder
            // must exist after the uninstall.
            Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + eventLogs);
            // Fresh SIDs keep these keys apart from any others, and the finally block deletes them
            // again.
            string sid = "S-1-5-21-" + Guid.NewGuid().ToString("N");
            string userName = "user" + Guid.NewGuid().ToString("N").Substring(0, 8);
            string otherSid = "S-1-5-21-" + Guid.NewGuid().ToString("N");
            RegistryKey users = RegistryKey.OpenBaseKey(RegistryHive.Users, RegistryView.Default);
            try
            {
                foreach (string user in new[] { sid, otherSid })
                {
                    using (RegistryKey volatileKey = users.CreateSubKey(user + @"\Volatile Environment"))
                    {
                        // The target's USERNAME is upper case while logOnUser is lower case, yet
                        // the install still finds that user.
                        volatileKey.SetValue("USERNAME", user == sid ? userName.ToUpper() : "other");
                        // APPDATA becomes the start of the path in each OPEN value.
                        volatileKey.SetValue("APPDATA", "/home/" + userName + "/AppData");
                    }
                    // The options key exists for both users before the install, and it starts out
                    // empty.
                    users.CreateSubKey(user + @"\" + Constants.EXCELOPTIONS_2016).Close();
                }
                users.CreateSubKey(sid + @"\Other").SetValue("USERNAME", userName);

                RegisterXllAddinInstaller installer = new RegisterXllAddinInstaller();
                installer.Context = new InstallContext(null, new[] { "logOnUser=" + userName });
                installer.Install(new Hashtable());
                // A second Install must not add more values: exactly two OPEN values are expected.
                installer.Install(new Hashtable());

                RegistryKey options = users.OpenSubKey(sid + @"\" + Constants.EXCELOPTIONS_2016);
                string[] opens = options.GetValueNames().Where(n => n.ToUpper().StartsWith("OPEN")).Select(n => options.GetValue(n).ToString()).ToArray();
                // Each value is quoted and is APPDATA, then Kodi\KodiakExcel\ and the xll file
                // name.
                string appData = "\"/home/" + userName + "/AppData\\Kodi\\KodiakExcel\\";
                Assert.Equal(2, opens.Length);
                Assert.Contains(appData + "GeniusFunctions.xll\"", opens);
                Assert.Contains(appData + "GeniusFunctions.IntelliSense.xll\"", opens);
                // An install for one logon user leaves the other user's options untouched.
                Assert.Empty(users.OpenSubKey(otherSid + @"\" + Constants.EXCELOPTIONS_2016).GetValueNames());

                options.Close();
                installer.Uninstall(null);
                options = users.OpenSubKey(sid + @"\" + Constants.EXCELOPTIONS_2016);
                Assert.DoesNotContain(options.GetValueNames(), n => n.ToUpper().StartsWith("OPEN"));
                Assert.True(Directory.Exists(eventLogs));

                // For all users, through the installutil host, as the setup runs it.
                string assembly = typeof(RegisterXllAddinInstaller).Assembly.Location;
                // /allusers=1 writes both OPEN values for every user that has the options key.
                InstallUtil.Program.Main(new[] { "/allusers=1", assembly });
                foreach (string user in new[] { sid, otherSid })
                {
                    Assert.Equal(2, users.OpenSubKey(user + @"\" + Constants.EXCELOPTIONS_2016).GetValueNames().Count(n => n.ToUpper().StartsWith("OPEN")));
                }
                InstallUtil.Program.Main(new[] { "/u", "/allusers=1", assembly });
                Assert.Empty(users.OpenSubKey(sid + @"\" + Constants.EXCELOPTIONS_2016).GetValueNames());
                Assert.Empty(users.OpenSubKey(otherSid + @"\" + Constants.EXCELOPTIONS_2016).GetValueNames());

                // A blank user fails the setup, which is then rolled back.
                Assert.Equal(1, InstallUtil.Program.Main(new[] { "/logOnUser= ", assembly }));
            }
            finally
            {
                // With false as the second argument, a missing key throws nothing.
                users.DeleteSubKeyTree(sid, false);
                users.DeleteSubKeyTree(otherSid, false);
            }
        }
    }
}
