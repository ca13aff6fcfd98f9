/*
 * Tests that the static Settings class survives a Save and Load round trip. Both tests restore the
 * settings file in finally blocks, so later tests start from the defaults. The proxy test also
 * checks that ProxyUtility applies the settings to an ExcelService client. The second test reruns
 * the static initializer over a corrupt file.
 */
using System.IO;
using System.Net;
using Dortedex.Genius.GeniusExcel;
using GeniusExcel.Core.BusinessObjects;
using GeniusExcel.Core.ExcelASMX;
using Xunit;

namespace GeniusExcel.Tests
{
    public class SettingsTests
    {
        [Fact]
        public void ProxySettingsAreSavedLoadedAndReachTheClients()
        {
            try
            {
                Settings.UseCustomProxy = true;
                Settings.ProxyAddress = "http://127.0.0.1:3128";
                Settings.ProxyBypassOnLocall = true;
                Settings.ProxyBypassList = "intranet;other";
                Settings.Save();
                // Clearing the flag in memory before Load proves that the true value comes from
                // the file.
                Settings.UseCustomProxy = false;
                Settings.Load();
                Assert.True(Settings.UseCustomProxy);

                ExcelService client = new ExcelService();
                ProxyUtility.ConfigureProxy(client);
                WebProxy proxy = (WebProxy)client.Proxy;
                // Uri normalisation adds the trailing slash to the address.
                Assert.Equal("http://127.0.0.1:3128/", proxy.Address.ToString());
                Assert.True(proxy.BypassProxyOnLocal);
                // The semicolon-separated string becomes separate bypass entries.
                Assert.Equal(new[] { "intranet", "other" }, proxy.BypassList);

                Settings.UseCustomProxy = false;
                ProxyUtility.ConfigureProxy(client);
                // With the flag off, the client still holds a WebProxy, but with no address, while
                // CreateProxy returns null.
                Assert.Null(((WebProxy)client.Proxy).Address);
                Assert.Null(ProxyUtility.CreateProxy());
            }
            finally
            {
                Settings.UseCustomProxy = false;
                Settings.Save();
            }
        }

        [Fact]
        public void AnUnreadableSettingsFileAtTheStartLeavesTheDefaults()
        {
            // Null records that no file existed, so the finally block deletes the file instead of
            // restoring it.
            string saved = File.Exists(Files.SettingsFile) ? File.ReadAllText(Files.SettingsFile) : null;
            try
            {
                File.WriteAllText(Files.SettingsFile, "not settings");
                // What the first use of Settings in a new Excel does.
                typeof(Settings).TypeInitializer.Invoke(null, null);
                // The corrupt file must not make the initializer throw, and the defaults remain.
                Assert.True(Settings.UseMultithreadedFunctions);
                Assert.False(Settings.UseCustomProxy);
            }
            finally
            {
                if (saved == null) File.Delete(Files.SettingsFile); else File.WriteAllText(Files.SettingsFile, saved);
                Settings.Load();
            }
        }
    }
}
