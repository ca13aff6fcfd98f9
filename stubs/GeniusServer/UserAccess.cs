// Stand-in for the Genius server's useraccess.asmx (Windows logon): a plain sign-in stand-in
// that accepts the caller.
using System.Web.Services;

namespace GeniusServer
{
    [WebService(Namespace = "http://tempuri.org/")]
    public class UserAccess : WebService
    {
        /// <summary>
        /// A server whose catalog says windowsLogOn="legacy" knows only the access key.
        /// </summary>
        [WebMethod]
        public string LogOn(string applicationID)
        {
            return Catalog.Load().Get("windowsLogOn") == "legacy" ? ExcelService.INVALID_USER : Sessions.Issue("windows");
        }

        [WebMethod]
        public string GetAccessKey() { return Sessions.Issue("windows"); }
    }
}
