namespace GeniusExcel.Core.ExcelServices {
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class ExcelServiceSoapClient : System.ServiceModel.ClientBase<ExcelServiceSoap>, ExcelServiceSoap {
        
        public ExcelServiceSoapClient() {
        }
        
        public ExcelServiceSoapClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public ExcelServiceSoapClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public ExcelServiceSoapClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public ExcelServiceSoapClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public string GetServerName() {
            return base.Channel.GetServerName();
        }
        
        public string GetServerNamespace() {
            return base.Channel.GetServerNamespace();
        }
        
        public string GetServerDescription() {
            return base.Channel.GetServerDescription();
        }
        
        public string ExecuteRecordset(string sessionID, string operationID, string[] parameters, string columnMetaDataXML) {
            return base.Channel.ExecuteRecordset(sessionID, operationID, parameters, columnMetaDataXML);
        }
        
        public object Execute(string sessionID, string operationID, object[] parameters) {
            return base.Channel.Execute(sessionID, operationID, parameters);
        }
        
        public XLRes ExecuteBatch(string sessionID, XLReq requests) {
            return base.Channel.ExecuteBatch(sessionID, requests);
        }
        
        public string LogOn(string applicationID, string userName, string password) {
            return base.Channel.LogOn(applicationID, userName, password);
        }
        
        public string GetSessionID(string userName, string password) {
            return base.Channel.GetSessionID(userName, password);
        }
        
        public ExcelWebServices GetExcelWebServicesMetaData(string sessionID) {
            return base.Channel.GetExcelWebServicesMetaData(sessionID);
        }
    }
}
