/*
 * Calls the server's SOAP metadata service synchronously. Each method packs its arguments, in
 * order, into the array given to Invoke and casts the first returned element to its result type.
 */
namespace GeniusExcel.Core.MetaDataASMX {
    using System.Data;
    using System.Web.Services.Protocols;

    /// <summary>
    /// Client of the server's metadata.asmx, with the calls the add-in makes.
    /// </summary>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="MetaDataSoap", Namespace="http://tempuri.org/")]
    public class MetaData : SoapHttpClientProtocol {

        /// <remarks/>
        [SoapDocumentMethodAttribute("http://tempuri.org/GetServerName", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        public string GetServerName() {
            object[] results = this.Invoke("GetServerName", new object[0]);
            return ((string)(results[0]));
        }

        /// <remarks/>
        [SoapDocumentMethodAttribute("http://tempuri.org/GetDataSet", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        public DataSet GetDataSet(string accessKey, string webServiceNamespace, string methodName, string[] inputParameters) {
            // inputParameters goes as one string array, so every value is sent as text, in the
            // array's order.
            object[] results = this.Invoke("GetDataSet", new object[] {
                        accessKey,
                        webServiceNamespace,
                        methodName,
                        inputParameters});
            // The result is a plain DataSet whose tables come from the schema in the response,
            // unlike the typed ExcelWebServices.
            return ((DataSet)(results[0]));
        }
    }
}
