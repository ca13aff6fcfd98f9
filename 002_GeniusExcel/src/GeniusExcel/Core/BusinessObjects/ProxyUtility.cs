/*
 * Applies the proxy choice from application settings to SOAP clients. A custom proxy is used only
 * when UseCustomProxy is set and ProxyAddress holds non-blank text. In that case a
 * semicolon-separated bypass list is read only when local bypass is enabled. Otherwise clients get
 * a WebProxy with no address.
 */
namespace GeniusExcel.Core.BusinessObjects
{
    using System;
    using System.Net;
    using System.Web.Services.Protocols;
    using GeniusExcel.Core;

    public class ProxyUtility
    {
        public static void ConfigureProxy(SoapHttpClientProtocol service)
        {
            bool useCustomProxy = Dortedex.Genius.GeniusExcel.Settings.UseCustomProxy;
            string proxyAddress = Dortedex.Genius.GeniusExcel.Settings.ProxyAddress;
            bool bypassOnLocal = Dortedex.Genius.GeniusExcel.Settings.ProxyBypassOnLocall;
            string[] proxyBypassList = null;
            // Example: address "host:8080", local bypass on and the list "a;b" give
            // WebProxy("host:8080", true, ["a","b"]); with local bypass off, the list stays null
            // even if it is set.
            if(useCustomProxy && proxyAddress.Trim().Length > 0)
            {
                if(bypassOnLocal && !String.IsNullOrEmpty(Dortedex.Genius.GeniusExcel.Settings.ProxyBypassList))
                {
                    proxyBypassList = Dortedex.Genius.GeniusExcel.Settings.ProxyBypassList.Split(new Char[]{';'});
                }
                service.Proxy = new WebProxy(proxyAddress, bypassOnLocal, proxyBypassList);
            }
            else
            {
                // The client always gets a new proxy object here, which replaces any earlier
                // custom proxy when the settings are switched off.
                service.Proxy = new WebProxy();
            }
        }

        /// <summary>
        /// Makes the same decision, but the flag, address and local bypass come from the caller;
        /// only the bypass list is still read from settings.
        /// </summary>
        public static void ConfigureProxy(SoapHttpClientProtocol service, bool useCustomProxy, string proxyAddress, bool bypassOnLocal)
        {
            string[] proxyBypassList = null;
            if(useCustomProxy && proxyAddress.Trim().Length > 0)
            {
                if(bypassOnLocal && !String.IsNullOrEmpty(Dortedex.Genius.GeniusExcel.Settings.ProxyBypassList))
                {
                    proxyBypassList = Dortedex.Genius.GeniusExcel.Settings.ProxyBypassList.Split(new Char[]{';'});
                }
                service.Proxy = new WebProxy(proxyAddress, bypassOnLocal, proxyBypassList);
            }
            else
            {
                service.Proxy = new WebProxy();
            }
        }

        /// <summary>
        /// Applies the same test as the ConfigureProxy overloads without building a proxy.
        /// </summary>
        public static bool UseProxy()
        {
            bool useCustomProxy = Dortedex.Genius.GeniusExcel.Settings.UseCustomProxy;
            string proxyAddress = Dortedex.Genius.GeniusExcel.Settings.ProxyAddress;
            if(useCustomProxy && proxyAddress.Trim().Length > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns null, not an empty WebProxy, when no custom proxy is configured, so callers have
        /// to check for null.
        /// </summary>
        public static WebProxy CreateProxy()
        {
            WebProxy proxy = null;
            bool useCustomProxy = Dortedex.Genius.GeniusExcel.Settings.UseCustomProxy;
            string proxyAddress = Dortedex.Genius.GeniusExcel.Settings.ProxyAddress;
            if(useCustomProxy && proxyAddress.Trim().Length > 0)
            {
                bool bypassOnLocal = Dortedex.Genius.GeniusExcel.Settings.ProxyBypassOnLocall;
                string[] proxyBypassList = null;
                if(bypassOnLocal && !String.IsNullOrEmpty(Dortedex.Genius.GeniusExcel.Settings.ProxyBypassList))
                {
                    proxyBypassList = Dortedex.Genius.GeniusExcel.Settings.ProxyBypassList.Split(new Char[]{';'});
                }
                proxy = new WebProxy(proxyAddress, bypassOnLocal, proxyBypassList);
            }
            return proxy;
        }
    }
}
