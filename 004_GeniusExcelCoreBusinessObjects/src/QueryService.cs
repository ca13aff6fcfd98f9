/*
 * Runs named operations on a remote metadata web service, returns their results as DataSets, and
 * retries once after a failure. The constructor points everything at the main URL through
 * SetPaths, which also gets an authentication service for that URL and drops the cached SOAP
 * proxy. ExecuteDataSet sends the current session ID with each call. On an error it logs it, then
 * either refreshes the session or moves to the backup URL before trying once more; it moves only
 * if the main server fails verification and the backup passes.
 */
using System;
using System.Data;
using System.Net;
using System.Web.Services.Protocols;
using Dortedex.Genius.GeniusExcel;
using GeniusExcel.Core.Logging;
using Logger = GeniusExcel.Core.Logging.Logger;
using GeniusExcel.Core.MetaDataASMX;

namespace GeniusExcel.Core.BusinessObjects
{
    public class QueryService
    {
        #region Private Fields
        private readonly string mainUrl;
        private readonly string backupUrl;

        private readonly string username;
        private readonly string password;

        private AuthenticationService authenticationService;

        private readonly bool useWindowsAuthentication;

        private string metaDataUrl = string.Empty;

        /// <summary>
        /// Holds the URL that SetPaths last applied; ChangeServerIfNecessary compares it with
        /// backupUrl, so the move to the backup can happen at most once.
        /// </summary>
        private string currentUrl;
        #endregion

        #region Public Constructor
        public QueryService(Server server)
        {
            this.username = server.Username;
            this.password = server.Password;
            this.useWindowsAuthentication = server.UseWindowsAuthentication;

            this.mainUrl = server.Url1;
            this.backupUrl = server.Url2;

            SetPaths(this.mainUrl);
        }

        private void SetPaths(string url)
        {
            currentUrl = url;
            this.authenticationService = AuthenticationManager.GetAuthenticationService(url, this.username, this.password, this.useWindowsAuthentication);
            metaDataUrl = url.ToLower().Replace("excelservice.asmx", "metadata.asmx");
            // Clearing the cached proxy makes the MetaData property build a new one that uses the
            // new metaDataUrl.
            this.metaData = null;
        }
        #endregion
        
        #region Private fields

        private MetaDataASMX.MetaData metaData;
        /// <summary>
        /// The proxy is created on first access and then reused until SetPaths changes the server,
        /// so its Url is the current metaDataUrl.
        /// </summary>
        private MetaDataASMX.MetaData MetaData
        {
            get
            {
                if (this.metaData == null)
                {
                    this.metaData = new MetaDataASMX.MetaData();
                    this.metaData.Url = this.metaDataUrl;
                    ProxyUtility.ConfigureProxy(this.metaData);
                    // The proxy sends the process's default credentials; the stored username and
                    // password reach the server only through the authentication service's session
                    // ID.
                    this.metaData.Credentials = CredentialCache.DefaultCredentials;
                    this.metaData.SoapVersion = SoapProtocolVersion.Soap11;
                    // A fresh GUID gives each proxy its own connection group.
                    this.metaData.ConnectionGroupName = Guid.NewGuid().ToString();
                    this.metaData.PreAuthenticate = false;
                }
                return this.metaData;
            }
        }
        #endregion
        
        #region Public Methods
        public DataSet ExecuteDataSet(string service, string operationName, string[] parameters)
        {
            try
            {
                return MetaData.GetDataSet(this.authenticationService.SessionID, service, operationName, parameters);
            }
            catch (Exception ex)
            {
                Logger.Error(ex);

                // The || short-circuits, so after a session refresh the server check is skipped.
                // The retry sits outside the try, so a second failure reaches the caller without
                // being logged.
                if (RefreshSessionIdIfNecessary(ex)|| ChangeServerIfNecessary(ex))
                {
                    return MetaData.GetDataSet(this.authenticationService.SessionID, service, operationName, parameters);
                }
                else
                {
                    throw;
                }
            }
        }
        #endregion
        
        #region Private Methods

        private bool RefreshSessionIdIfNecessary(Exception ex)
        {
            if (SessionExceptionInformation.IsInvalidSessionException(ex))
            {
                this.authenticationService.RefreshSessionID();
                return true;
            }

            return false;
        }

        private bool ChangeServerIfNecessary(Exception ex)
        {
            if (string.IsNullOrEmpty(this.backupUrl))
            {
                return false;
            }

            if (currentUrl == backupUrl)
            {
                return false;
            }

            // Only these two exception types can trigger a move. The main URL is checked first,
            // and the backup is checked only when the main one fails.
            if (ex is WebException || ex is InvalidOperationException)
            {
                if (!Verify(mainUrl) && Verify(backupUrl))
                {
                    // SetPaths gets a new authentication service for the backup and resets the
                    // proxy, so the retry uses the backup's session and endpoint.
                    this.SetPaths(backupUrl);
                    return true;
                }
            }
            return false;
        }

        private bool Verify(string url)
        {
            return ServerUrlUtility.IsValidGeniusExcelUrl(url);
        }

        #endregion
    }
}
