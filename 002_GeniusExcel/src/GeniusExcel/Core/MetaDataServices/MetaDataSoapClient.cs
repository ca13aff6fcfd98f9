using System;
using System.Data;
using System.ServiceModel;

namespace GeniusExcel.Core.MetaDataServices
{
    [System.Diagnostics.DebuggerStepThrough]
    [System.CodeDom.Compiler.GeneratedCode("System.ServiceModel", "4.0.0.0")]
    public class MetaDataSoapClient : ClientBase<MetaDataSoap>, MetaDataSoap
    {
        public MetaDataSoapClient()
        {
        }

        public MetaDataSoapClient(string endpointConfigurationName)
            : base(endpointConfigurationName)
        {
        }

        public MetaDataSoapClient(string endpointConfigurationName, string remoteAddress)
            : base(endpointConfigurationName, remoteAddress)
        {
        }

        public MetaDataSoapClient(string endpointConfigurationName, EndpointAddress remoteAddress)
            : base(endpointConfigurationName, remoteAddress)
        {
        }

        public MetaDataSoapClient(System.ServiceModel.Channels.Binding binding, EndpointAddress remoteAddress)
            : base(binding, remoteAddress)
        {
        }

        public string ApplicationLogIn(string userName, string password, string applicationID)
        {
            return Channel.ApplicationLogIn(userName, password, applicationID);
        }

        public string GetAccessKey(string UserName, string Password)
        {
            return Channel.GetAccessKey(UserName, Password);
        }

        public bool InvalidateAccessKey(string accessKey)
        {
            return Channel.InvalidateAccessKey(accessKey);
        }

        public bool AccessKeyIsValid(string accessKey)
        {
            return Channel.AccessKeyIsValid(accessKey);
        }

        public bool ChangePassword(string sessionID, string oldPassword, string newPassword, string newPasswordConfirm)
        {
            return Channel.ChangePassword(sessionID, oldPassword, newPassword, newPasswordConfirm);
        }

        public string GetGeniusUserProperty(string sessionID, string propertyName)
        {
            return Channel.GetGeniusUserProperty(sessionID, propertyName);
        }

        public DataSet GetGeniusUserPropertiesDataSet(string sessionID)
        {
            return Channel.GetGeniusUserPropertiesDataSet(sessionID);
        }

        public string GetActiveDirectoryUserProperty(string sessionID, string propertyName)
        {
            return Channel.GetActiveDirectoryUserProperty(sessionID, propertyName);
        }

        public DataSet GetActiveDirectoryUserProperties(string sessionID)
        {
            return Channel.GetActiveDirectoryUserProperties(sessionID);
        }

        public int UserDaysRemaining(string sessionID)
        {
            return Channel.UserDaysRemaining(sessionID);
        }

        public DateTime UserExpirationDate(string sessionID)
        {
            return Channel.UserExpirationDate(sessionID);
        }

        public WebServices GetWebServicesMetaData(string accessKey)
        {
            return Channel.GetWebServicesMetaData(accessKey);
        }

        public DataSet GetWebMethods(string AccessKey)
        {
            return Channel.GetWebMethods(AccessKey);
        }

        public DataSet GetComplexWebMethods(string AccessKey)
        {
            return Channel.GetComplexWebMethods(AccessKey);
        }

        public DataSet GetInputParameters(string AccessKey)
        {
            return Channel.GetInputParameters(AccessKey);
        }

        public DataSet GetWebMethodMetaData(string AccessKey)
        {
            return Channel.GetWebMethodMetaData(AccessKey);
        }

        public string GetServerName()
        {
            return Channel.GetServerName();
        }

        public string GetServerDescription()
        {
            return Channel.GetServerDescription();
        }

        public string GetServerNamespace()
        {
            return Channel.GetServerNamespace();
        }

        public DataSet SearchWebMethods(string searchString)
        {
            return Channel.SearchWebMethods(searchString);
        }

        public DataSet SearchWebServices(string searchString)
        {
            return Channel.SearchWebServices(searchString);
        }

        public string GetString(string AccessKey, string WebMethodID, string[] InputParameters)
        {
            return Channel.GetString(AccessKey, WebMethodID, InputParameters);
        }

        public double GetDouble(string AccessKey, string WebMethodID, string[] InputParameters)
        {
            return Channel.GetDouble(AccessKey, WebMethodID, InputParameters);
        }

        public int GetInt(string AccessKey, string WebMethodID, string[] InputParameters)
        {
            return Channel.GetInt(AccessKey, WebMethodID, InputParameters);
        }

        public DataSet GetDataSet(string AccessKey, string WebServiceNamespace, string MethodName, string[] InputParameters)
        {
            return Channel.GetDataSet(AccessKey, WebServiceNamespace, MethodName, InputParameters);
        }

        public string GetRecordset(string AccessKey, string WebMethodID, string[] InputParameters, string ColumnMetaDataXML)
        {
            return Channel.GetRecordset(AccessKey, WebMethodID, InputParameters, ColumnMetaDataXML);
        }
    }
}
