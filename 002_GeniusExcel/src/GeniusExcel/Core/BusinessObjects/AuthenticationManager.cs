namespace GeniusExcel.Core.BusinessObjects
{
    using Dortedex.Genius.GeniusExcel;
    using System.Collections.Generic;
    using GeniusExcel.Core;
    using GeniusExcel.Core.Logging;
    using System.Web.Services.Protocols;

    /// <summary>
    /// Keeps one authentication service per URL across the process, so sessions are shared between
    /// callers.
    /// </summary>
    public class AuthenticationManager
    {
        private static Dictionary<string, AuthenticationService> authenticationServices = new Dictionary<string, AuthenticationService>();
        private static object monitor = new object();

        /// <summary>
        /// Gets the authentication service.
        /// </summary>
        /// <param name="url">The URL.</param>
        /// <param name="username">The username.</param>
        /// <param name="password">The password.</param>
        /// <param name="useWindowsAuthentication">if set to <c>true</c> [use windows authentication].</param>
        public static AuthenticationService GetAuthenticationService(string url, string username, string password, bool useWindowsAuthentication)
        {
            // The lock stops two threads from both logging on and both adding the same URL, which
            // would throw on Add.
            lock (monitor)
            {
                AuthenticationService authService = null;
                // Credentials are used only on first creation; later calls for the same URL get
                // the cached instance whatever credentials they pass.
                if (!authenticationServices.ContainsKey(url))
                {
                    authService = new AuthenticationService(url, username, password, useWindowsAuthentication);
                    // Logs on eagerly so the session exists before the service is cached.
                    authService.RefreshSessionID();
                    authenticationServices.Add(url, authService);
                }
                else
                {
                    authService = authenticationServices[url];
                }
                return authService;
            }
        }

        /// <summary>
        /// Lets the clients already made for that URL take the current proxy settings.
        /// </summary>
        public static void SetProxies(string url)
        {
            lock (monitor)
            {
                AuthenticationService authService;
                if (!string.IsNullOrEmpty(url) && authenticationServices.TryGetValue(url, out authService))
                {
                    authService.SetProxies();
                }
            }
        }
    }
}
