/*
 * Calls the Excel web service for one server. GetServices logs on and reads the server's web
 * service metadata, and GetCacheInvalidations asks which cached operations changed since a given
 * time. Each call builds its own SOAP client with the same settings AuthenticationService uses, so
 * no client or session is kept between calls.
 */
namespace GeniusExcel.Core.BusinessObjects
{
    using System;
    using GeniusExcel.Core;
    using GeniusExcel.Core.ExcelASMX;
    using Dortedex.Genius.GeniusExcel;
    using System.Net;
    using System.Web.Services.Protocols;
    using System.Diagnostics;
    using GeniusExcel.Core.Logging;

    /// <summary>
    /// Summary description for MetadataService
    /// </summary>
    public class MetadataService
    {
        #region Data Members
        string url = string.Empty;
        string username = string.Empty;
        string password = string.Empty;
        bool useWindowsAuthentication = false;
        #endregion
        #region Construction/Initialization
        public MetadataService(Server server)
        {
            // Only Url1 of the server is used as the service address.
            this.url = server.Url1;
            this.username = server.Username;
            this.password = server.Password;
            this.useWindowsAuthentication = server.UseWindowsAuthentication;
        }

        public MetadataService(string url, string username, string password, bool useWindowsAuthentication)
        {
            this.url = url;
            this.username = username;
            this.password = password;
            this.useWindowsAuthentication = useWindowsAuthentication;
        }
        #endregion
        #region Public Methods
        public ExcelWebServices GetServices()
        {
            Stopwatch watch = Stopwatch.StartNew();            
            // A new AuthenticationService is made on each call rather than taken from
            // AuthenticationManager, so every call performs a full logon; its failures propagate
            // to the caller.
            AuthenticationService authService = new AuthenticationService(this.url, this.username, this.password, this.useWindowsAuthentication);
            string sessionId = authService.GetSessionId();

            ExcelService excelService = new ExcelService();
            excelService.Url = url;
            ProxyUtility.ConfigureProxy(excelService);
            excelService.Credentials = CredentialCache.DefaultCredentials;
            excelService.SoapVersion = SoapProtocolVersion.Soap11;
            excelService.ConnectionGroupName = Guid.NewGuid().ToString();
            excelService.PreAuthenticate = false;
            // The session ID from the logon above authorizes this request.
            var metadata = excelService.GetExcelWebServicesMetaData(sessionId);

            GeniusExcel.Core.Logging.Logger.Trace("Getting web service data took " + watch.Elapsed.TotalSeconds.ToString() + " seconds","");
            return metadata;
        }

        /// <summary>
        /// Passing null sends a request with no reference date.
        /// </summary>
        public CacheInvalidationsResponse GetCacheInvalidations(DateTime? lastInvalidation)
        {
            Stopwatch watch = Stopwatch.StartNew();
            ExcelService excelService = new ExcelService();
            excelService.Url = url;
            // The timeout is in milliseconds, so this request fails after five seconds instead of
            // waiting for the client default; CacheUpdater catches and logs such failures.
            excelService.Timeout = 5000;
            ProxyUtility.ConfigureProxy(excelService);
            excelService.Credentials = CredentialCache.DefaultCredentials;
            excelService.SoapVersion = SoapProtocolVersion.Soap11;
            excelService.ConnectionGroupName = Guid.NewGuid().ToString();
            excelService.PreAuthenticate = false;
            
            // This request carries no session ID, unlike the one in GetServices.
            CacheInvalidationsResponse response = excelService.GetCacheInvalidations(new CacheInvalidationsRequest() { ReferenceDate = lastInvalidation });
            GeniusExcel.Core.Logging.Logger.Trace("GetCacheInvalidations took " + watch.Elapsed.TotalSeconds.ToString() + " seconds", "");
            
            return response;
        }
        #endregion
    }
}
