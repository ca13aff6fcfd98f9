namespace GeniusExcel.Core.UserAccessServices
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://tempuri.org/", ConfigurationName="UserAccessServices.UserAccessSoap")]
    public interface UserAccessSoap
    {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/GetAccessKey", ReplyAction="*")]
        GeniusExcel.Core.UserAccessServices.GetAccessKeyResponse GetAccessKey(GeniusExcel.Core.UserAccessServices.GetAccessKeyRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/LogOn", ReplyAction="*")]
        GeniusExcel.Core.UserAccessServices.LogOnResponse LogOn(GeniusExcel.Core.UserAccessServices.LogOnRequest request);
    }
}
