// Stand-in for the Genius server's metadata.asmx: the results of query operations.
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml.Linq;

namespace GeniusServer
{
    [WebService(Namespace = "http://tempuri.org/")]
    public class MetaData : WebService
    {
        [WebMethod]
        public string GetServerName() { return Catalog.Load().Get("name"); }

        /// <summary>
        /// Runs the query operation of that name in that service with the parameters as text.
        /// </summary>
        [WebMethod]
        public System.Data.DataSet GetDataSet(string accessKey, string webServiceNamespace, string methodName, string[] inputParameters)
        {
            Sessions.Check(accessKey);
            XElement operation = Catalog.Operation(null, webServiceNamespace, methodName);
            if (operation == null)
            {
                throw new SoapException("Unknown operation: " + webServiceNamespace + "." + methodName, SoapException.ClientFaultCode);
            }
            return (System.Data.DataSet)Operations.Compute(operation.Get("compute"), inputParameters ?? new string[0]);
        }
    }
}
