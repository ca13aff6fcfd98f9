/*
 * Calls the server's SOAP excel service synchronously. Each method packs its arguments, in
 * parameter order, into the array given to Invoke. It then casts the first element of the returned
 * array to its result type. The attributes fix document-literal wrapped messages, so element names
 * follow the method and parameter names. SystemInfo, CacheInvalidationsRequest and the response
 * classes below are the shapes the XML serializer writes and reads for those calls.
 */
namespace GeniusExcel.Core.ExcelASMX {

    /// <summary>
    /// Client of the server's excelservice.asmx, with the calls the add-in makes.
    /// </summary>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="ExcelServiceSoap", Namespace="http://tempuri.org/")]
    public class ExcelService : System.Web.Services.Protocols.SoapHttpClientProtocol {

        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/GetServerName", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetServerName() {
            // Invoke finds the call's SOAP description by this method name, so the string must
            // match the C# method; a SOAP fault comes back as an exception, not as a result.
            object[] results = this.Invoke("GetServerName", new object[0]);
            return ((string)(results[0]));
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/GetServerNamespace", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetServerNamespace() {
            object[] results = this.Invoke("GetServerNamespace", new object[0]);
            return ((string)(results[0]));
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/GetServerDescription", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetServerDescription() {
            object[] results = this.Invoke("GetServerDescription", new object[0]);
            return ((string)(results[0]));
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/GetVersion", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetVersion() {
            object[] results = this.Invoke("GetVersion", new object[0]);
            return ((string)(results[0]));
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/Authenticate", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string Authenticate(string userName, string password, SystemInfo systemInfo) {
            // The array order must match the parameter list because Invoke serializes the values
            // by position; swapping userName and password here would send each under the other's
            // element.
            object[] results = this.Invoke("Authenticate", new object[] {
                        userName,
                        password,
                        systemInfo});
            // The returned string is whatever the response element holds; a nil element gives
            // null.
            return ((string)(results[0]));
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/LogOn", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string LogOn(string applicationID, string userName, string password) {
            object[] results = this.Invoke("LogOn", new object[] {
                        applicationID,
                        userName,
                        password});
            return ((string)(results[0]));
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/GetExcelWebServicesMetaData", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ExcelWebServices GetExcelWebServicesMetaData(string sessionID) {
            // sessionID is passed through as is; this client neither checks nor stores it.
            object[] results = this.Invoke("GetExcelWebServicesMetaData", new object[] {
                        sessionID});
            // The data set arrives as XML and is read into a new ExcelWebServices, whose
            // ReadXmlSerializable override puts the rows into its typed tables.
            return ((ExcelWebServices)(results[0]));
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/GetCacheInvalidations", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public CacheInvalidationsResponse GetCacheInvalidations(CacheInvalidationsRequest request) {
            // The request object is serialized whole; a null ReferenceDate is still sent, as a nil
            // element.
            object[] results = this.Invoke("GetCacheInvalidations", new object[] {
                        request});
            return ((CacheInvalidationsResponse)(results[0]));
        }
    }

    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/")]
    public class SystemInfo {
        /// <summary>
        /// Each property left null is omitted from the XML, so the server sees only the fields that
        /// were set.
        /// </summary>
        public string OperatingSystem { get; set; }
        public string MachineName { get; set; }
        public string OtherInformation { get; set; }
        public string ApplicationVerion { get; set; }
    }

    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/")]
    public class CacheInvalidationsRequest {
        /// <summary>
        /// Only invalidations after this date are asked for; null asks for all.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public System.Nullable<System.DateTime> ReferenceDate { get; set; }
    }

    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/")]
    public class CacheInvalidationsResponse {
        /// <summary>
        /// This is null when the response carries no CacheInvalidations element and empty when it
        /// carries an empty one, so both cases must be handled before looping.
        /// </summary>
        public CacheInvalidation[] CacheInvalidations { get; set; }
    }

    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/")]
    public class CacheInvalidation {
        public string WebMethodId { get; set; }
        /// <summary>
        /// InvalidationDate is a non-nullable DateTime, so it is always serialized, and an element
        /// the server leaves out reads back as DateTime.MinValue.
        /// </summary>
        public System.DateTime InvalidationDate { get; set; }
    }
}
