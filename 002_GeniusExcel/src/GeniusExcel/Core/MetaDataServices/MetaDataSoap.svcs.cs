namespace GeniusExcel.Core.MetaDataServices
{
	[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
	[System.ServiceModel.ServiceContractAttribute(Namespace="http://tempuri.org/", ConfigurationName="MetaDataServices.MetaDataSoap")]
	public interface MetaDataSoap {
		
		[System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ApplicationLogIn", ReplyAction="*")]
		[System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
		string ApplicationLogIn(string userName, string password, string applicationID);
		
		[System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/GetAccessKey", ReplyAction="*")]
		[System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
		string GetAccessKey(string UserName, string Password);
		
		[System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/InvalidateAccessKey", ReplyAction="*")]
		[System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
		bool InvalidateAccessKey(string accessKey);
		
		[System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/AccessKeyIsValid", ReplyAction="*")]
		[System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
		bool AccessKeyIsValid(string accessKey);
		
		[System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ChangePassword", ReplyAction="*")]
		[System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
		bool ChangePassword(string sessionID, string oldPassword, string newPassword, string newPasswordConfirm);
		
		[System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/GetGeniusUserProperty", ReplyAction="*")]
		[System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
		string GetGeniusUserProperty(string sessionID, string propertyName);
		
		[System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/GetGeniusUserPropertiesDataSet", ReplyAction="*")]
		[System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
		System.Data.DataSet GetGeniusUserPropertiesDataSet(string sessionID);
		
		[System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/GetActiveDirectoryUserProperty", ReplyAction="*")]
		[System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
		string GetActiveDirectoryUserProperty(string sessionID, string propertyName);
		
		[System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/GetActiveDirectoryUserProperties", ReplyAction="*")]
		[System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
		System.Data.DataSet GetActiveDirectoryUserProperties(string sessionID);
		
		[System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/UserDaysRemaining", ReplyAction="*")]
		[System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
		int UserDaysRemaining(string sessionID);
		
		[System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/UserExpirationDate", ReplyAction="*")]
		[System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
		System.DateTime UserExpirationDate(string sessionID);
		
		[System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/GetWebServicesMetaData", ReplyAction="*")]
		[System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
		GeniusExcel.Core.MetaDataServices.WebServices GetWebServicesMetaData(string accessKey);
		
		[System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/GetWebMethods", ReplyAction="*")]
		[System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
		System.Data.DataSet GetWebMethods(string AccessKey);
		
		[System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/GetComplexWebMethods", ReplyAction="*")]
		[System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
		System.Data.DataSet GetComplexWebMethods(string AccessKey);
		
		[System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/GetInputParameters", ReplyAction="*")]
		[System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
		System.Data.DataSet GetInputParameters(string AccessKey);
		
		[System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/GetWebMethodMetaData", ReplyAction="*")]
		[System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
		System.Data.DataSet GetWebMethodMetaData(string AccessKey);
		
		[System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/GetServerName", ReplyAction="*")]
		[System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
		string GetServerName();
		
		[System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/GetServerDescription", ReplyAction="*")]
		[System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
		string GetServerDescription();
		
		[System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/GetServerNamespace", ReplyAction="*")]
		[System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
		string GetServerNamespace();
		
		[System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/SearchWebMethods", ReplyAction="*")]
		[System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
		System.Data.DataSet SearchWebMethods(string searchString);
		
		[System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/SearchWebServices", ReplyAction="*")]
		[System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
		System.Data.DataSet SearchWebServices(string searchString);
		
		[System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/GetString", ReplyAction="*")]
		[System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        string GetString(string AccessKey, string WebMethodID, string[] InputParameters);
		
		[System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/GetDouble", ReplyAction="*")]
		[System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        double GetDouble(string AccessKey, string WebMethodID, string[] InputParameters);
		
		[System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/GetInt", ReplyAction="*")]
		[System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        int GetInt(string AccessKey, string WebMethodID, string[] InputParameters);
		
		[System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/GetDataSet", ReplyAction="*")]
		[System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
		System.Data.DataSet GetDataSet(string AccessKey, string WebServiceNamespace, string MethodName, string[] InputParameters);
		
		[System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/GetRecordset", ReplyAction="*")]
		[System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        string GetRecordset(string AccessKey, string WebMethodID, string[] InputParameters, string ColumnMetaDataXML);
    }
}
