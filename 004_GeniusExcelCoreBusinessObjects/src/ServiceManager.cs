using Dortedex.Genius.GeniusExcel;

namespace GeniusExcel.Core.BusinessObjects
{
    /// <summary>
    /// Keeps the excel service address and session of one server for the worksheet functions, and
    /// switches between the main and the alternate server as QueryService does.
    /// </summary>
    public class ServiceManager
    {
        private readonly Server server;
        private string currentUrl;

        public ServiceManager(Server server)
        {
            this.server = server;
            this.currentUrl = server.Url1;
        }

        public string ExcelServiceUrl
        {
            get { return currentUrl; }
        }

        /// <summary>
        /// Logs on to the current server the first time it is read.
        /// </summary>
        public string SessionID
        {
            get { return AuthenticationService.SessionID; }
        }

        private AuthenticationService AuthenticationService
        {
            get { return AuthenticationManager.GetAuthenticationService(currentUrl, server.Username, server.Password, server.UseWindowsAuthentication); }
        }

        public void RefreshSessionId()
        {
            AuthenticationService.RefreshSessionID();
        }

        /// <summary>
        /// Switches to the other of Url1 and Url2; false when there is none, or it does not
        /// answer.
        /// </summary>
        public bool ChangeServer()
        {
            string otherUrl = currentUrl == server.Url1 ? server.Url2 : server.Url1;
            if (string.IsNullOrEmpty(otherUrl) || !ServerUrlUtility.IsValidGeniusExcelUrl(otherUrl))
            {
                return false;
            }
            currentUrl = otherUrl;
            return true;
        }
    }
}
