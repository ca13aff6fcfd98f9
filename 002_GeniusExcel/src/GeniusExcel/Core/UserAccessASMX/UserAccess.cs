/*
 * Calls the server's SOAP user access service synchronously, casting the first returned element of
 * each call to a string.
 */
namespace GeniusExcel.Core.UserAccessASMX {
    using System.Web.Services.Protocols;

    /// <summary>
    /// Client of the server's useraccess.asmx (Windows logon), with the calls the add-in makes.
    /// </summary>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="UserAccessSoap", Namespace="http://tempuri.org/")]
    public class UserAccess : SoapHttpClientProtocol {

        /// <remarks/>
        [SoapDocumentMethodAttribute("http://tempuri.org/LogOn", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        public string LogOn(string applicationID) {
            // Only applicationID is in the message; unlike ExcelService.LogOn, no user name or
            // password is passed, so who logs on is not part of the call's arguments.
            object[] results = this.Invoke("LogOn", new object[] {
                        applicationID});
            return ((string)(results[0]));
        }

        /// <remarks/>
        [SoapDocumentMethodAttribute("http://tempuri.org/GetAccessKey", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        public string GetAccessKey() {
            // The call has no arguments, so its result depends only on what the request carries
            // beyond the message body.
            object[] results = this.Invoke("GetAccessKey", new object[0]);
            return ((string)(results[0]));
        }
    }
}
