/*
 * Keeps one server's URL and credentials, builds its two SOAP clients lazily, and gets a session
 * ID through them. InitializePaths derives both client URLs, and the UserAccess and ExcelService
 * getters create each client on first use with those URLs and with proxy settings from
 * ProxyUtility. GetSessionId chooses Windows logon or username and password authentication, each
 * with a fallback call, and logs a summary. RefreshSessionID stores that result, and SessionID
 * fetches one when none is held yet. ChangeUrl drops both clients so the getters rebuild them for
 * the new URL before a new session ID is fetched.
 */
namespace GeniusExcel.Core.BusinessObjects
{
    using System;
    using System.Diagnostics;
    using System.Net;
    using System.Text;
    using Dortedex.Genius.GeniusExcel;
    using GeniusExcel.Core.ExcelASMX;
    using GeniusExcel.Core.UserAccessASMX;
    using System.Web.Services.Protocols;
    using GeniusExcel.Core.Logging;
    using Logger = GeniusExcel.Core.Logging.Logger;
    using GeniusExcel.Core;
    using Newtonsoft.Json;

    /// <summary>
    /// Summary description for AuthenticationService
    /// </summary>
    public class AuthenticationService
    {
        /// <summary>
        /// Application identifier passed to both LogOn calls in GetSessionId.
        /// </summary>
        private const string GENIUS_APPLICATIONID = "YOUR_APPLICATION_ID";
        object monitor = new object();

        string excelServiceUrl = string.Empty;
        string userAccessUrl = string.Empty;
        string username = string.Empty;
        string password = string.Empty;
        /// <summary>
        /// True only while RefreshSessionID is fetching; a caller that sees it true waits on the
        /// lock and then returns without logging on again.
        /// </summary>
        bool isCallingService = false;
        bool useWindowsAuthentication = false;
        string sessionID;

        public string SessionID
        {
            get { 
                // Fetches on the first read; if the fetch returns null, the next read tries again.
                if (sessionID == null)
                {
                    RefreshSessionID();
                }
                return sessionID;
            }
        }

        private UserAccess userAccess;
        private UserAccess UserAccess
        {
            get
            {
                if (this.userAccess == null)
                {
                    userAccess = new UserAccess();
                    userAccess.Url = userAccessUrl;
                    ProxyUtility.ConfigureProxy(userAccess);
                    // ConfigureProxy always assigns a new WebProxy, so Proxy is not null here and
                    // can take the process's default credentials.
                    userAccess.Proxy.Credentials = CredentialCache.DefaultCredentials;
                    userAccess.Credentials = CredentialCache.DefaultCredentials;
                    userAccess.SoapVersion = SoapProtocolVersion.Soap11;
                }
                return this.userAccess;
            }
        }

        private global::GeniusExcel.Core.ExcelASMX.ExcelService excelService;
        private global::GeniusExcel.Core.ExcelASMX.ExcelService ExcelService
        {
            get
            {
                if (excelService == null)
                {
                    excelService = new global::GeniusExcel.Core.ExcelASMX.ExcelService();
                    excelService.Url = excelServiceUrl;
                    ProxyUtility.ConfigureProxy(excelService);
                    excelService.Credentials = CredentialCache.DefaultCredentials;
                    excelService.SoapVersion = SoapProtocolVersion.Soap11;
                    // A new GUID for each client gives it its own connection group, so its HTTP
                    // connections are not pooled with other clients to the same host.
                    excelService.ConnectionGroupName = Guid.NewGuid().ToString();
                    excelService.PreAuthenticate = false;
                }
                return excelService;
            }
        }
        

        public AuthenticationService(string url, string username, string password, bool useWindowsAuthentication)
        {
            InitializePaths(url);
            this.useWindowsAuthentication = useWindowsAuthentication;
            this.username = username;
            this.password = password;
        }

        public void ChangeUrl(string url)
        {
            InitializePaths(url);
            // Clearing both clients makes the getters rebuild them with the new URLs; the refresh
            // has to come after this so it logs on through the rebuilt clients.
            userAccess = null;
            excelService = null;
            RefreshSessionID();
        }

        /// <summary>
        /// Gives the clients already made the current proxy settings.
        /// </summary>
        public void SetProxies()
        {
            if (userAccess != null)
            {
                // Only clients that already exist are updated here; clients built later read the
                // settings in their getters.
                ProxyUtility.ConfigureProxy(userAccess);
                userAccess.Proxy.Credentials = CredentialCache.DefaultCredentials;
            }
            if (excelService != null)
            {
                ProxyUtility.ConfigureProxy(excelService);
            }
        }

        private void InitializePaths(string url)
        {
            // Both URLs are lowercased, so "/App/ExcelService.asmx" becomes
            // "/app/excelservice.asmx" and the user access URL becomes "/app/useraccess.asmx"; a
            // URL without that file name leaves both URLs the same.
            excelServiceUrl = url.ToLower();
            userAccessUrl = excelServiceUrl.Replace("excelservice.asmx", "useraccess.asmx");
        }

        /// <summary>
        /// Resets the session ID.
        /// Needs to be called when the session expires on the server.
        /// </summary>
        public void RefreshSessionID()
        {
            bool getSessionID = true;
            // The flag is read before the lock is taken, so a caller that arrives during a fetch
            // blocks until that fetch ends and then keeps the session ID it stored.
            if (isCallingService)
            {
                getSessionID = false;
            }
            lock (monitor)
            {
                if (getSessionID)
                {
                    isCallingService = true;
                    this.sessionID = GetSessionId();
                    isCallingService = false;
                }
            }
        }

        /// <summary>
        /// Does not store its result, so callers other than RefreshSessionID get a session ID
        /// without changing this instance's cached one; any failure is logged and rethrown.
        /// </summary>
        public string GetSessionId()
        {
            Stopwatch watch = Stopwatch.StartNew();
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("Username: " + this.username);
            sb.AppendLine("Excel server: ");
            sb.AppendLine(this.excelServiceUrl);
            sb.AppendLine("User Access: ");
            sb.AppendLine(this.userAccessUrl);
            try
            {
                string sessionId = string.Empty;
                if (this.useWindowsAuthentication)
                {
                    sb.AppendLine("Authentication type: Windows");
                    sessionId = UserAccess.LogOn(GENIUS_APPLICATIONID);
                    // The server may answer with the text "invalid user" instead of a session ID,
                    // compared without regard to case; that answer triggers the GetAccessKey
                    // fallback.
                    if (SessionExceptionInformation.IsInvalidUser(sessionId))
                    {
                        sb.AppendLine("Authentication Windows Failed: Attempting Windows legacy.");
                        sessionId = UserAccess.GetAccessKey();
                    }
                }
                else
                {
                    try
                    {
                        sb.AppendLine("Authentication type: Kodiak");
                        SystemInfoService infoService = new SystemInfoService();
                        // System info is gathered inside the try, so an exception while collecting
                        // it also sends control to the LogOn fallback.
                        GeniusExcel.Core.ExcelASMX.SystemInfo systemInfo = infoService.GetSystemInfo();

                        sb.AppendLine("SystemInfo:" + JsonConvert.SerializeObject(systemInfo, Newtonsoft.Json.Formatting.Indented));
                        sessionId = ExcelService.Authenticate(this.username, this.password, systemInfo);
                    }
                    catch (Exception ex1)
                    {
                        sb.AppendLine("Authentication Failed: Attempting Kodiak legacy.");
                        sb.AppendLine(ex1.ToString());
                        sb.AppendLine("Authentication type: Kodiak legacy");
                        sessionId = ExcelService.LogOn(GENIUS_APPLICATIONID, this.username, this.password);
                    }
                }
                sb.Append("Duration:" + watch.Elapsed.TotalSeconds.ToString() + " seconds");
                // The log records only whether an ID came back, never the ID itself.
                sb.AppendLine("Session Id:" + (String.IsNullOrEmpty(sessionId) ? "none" : "received"));
                Logger.Info("Get Session Id", sb.ToString());
                return sessionId;
            }
            catch (Exception e)
            {
                Logger.Error(e);
                throw e;
            }
        }
    }
}
