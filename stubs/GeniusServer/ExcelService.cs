// Stand-in for the Genius server's excelservice.asmx: server details, sign-in, the metadata of
// its services, cache invalidations, and the execution of function operations.
using System;
using System.Data;
using System.Linq;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace GeniusServer
{
    [WebService(Namespace = "http://tempuri.org/")]
    public class ExcelService : WebService
    {
        public const string INVALID_USER = "invalid user";

        [WebMethod]
        public string GetServerName() { return Catalog.Load().Get("name"); }

        [WebMethod]
        public string GetServerNamespace() { return Catalog.Load().Get("namespace"); }

        [WebMethod]
        public string GetServerDescription() { return Catalog.Load().Get("description"); }

        [WebMethod]
        public string GetVersion() { return Catalog.Load().Get("version"); }

        /// <summary>
        /// A server whose catalog says authenticate="false" knows only the legacy LogOn.
        /// </summary>
        [WebMethod]
        public string Authenticate(string userName, string password, SystemInfo systemInfo)
        {
            if (Catalog.Load().Get("authenticate") == "false")
            {
                throw new SoapException("Authenticate is not supported by this server.", SoapException.ServerFaultCode);
            }
            return LogOn(null, userName, password);
        }

        [WebMethod]
        public string LogOn(string applicationID, string userName, string password)
        {
            return Catalog.IsUser(userName, password) ? Sessions.Issue(userName) : INVALID_USER;
        }

        [WebMethod]
        public DataSet GetExcelWebServicesMetaData(string sessionID)
        {
            Sessions.Check(sessionID);
            DataSet dataSet = new DataSet("ExcelWebServices");
            DataTable services = dataSet.Tables.Add("WebService");
            services.Columns.Add("ID");
            services.Columns.Add("Name");
            services.Columns.Add("Description");
            DataTable methods = dataSet.Tables.Add("WebMethod");
            methods.Columns.Add("ID");
            methods.Columns.Add("WebServiceID");
            methods.Columns.Add("Name");
            methods.Columns.Add("Description");
            methods.Columns.Add("SystemType");
            methods.Columns.Add("UseCache", typeof(bool));
            methods.Columns.Add("CacheDuration", typeof(int));
            DataTable parameters = dataSet.Tables.Add("InputParameter");
            DataTable columns = dataSet.Tables.Add("Column");
            foreach (DataTable table in new[] { parameters, columns })
            {
                table.Columns.Add("WebMethodID");
                table.Columns.Add("Name");
                table.Columns.Add("SystemType");
                table.Columns.Add("Ordinal", typeof(int));
            }
            parameters.Columns.Add("Description");

            foreach (XElement service in Catalog.Load().Elements("service"))
            {
                services.Rows.Add(service.Get("id"), service.Get("name"), service.Get("description"));
                foreach (XElement operation in service.Elements("operation"))
                {
                    string id = operation.Get("id");
                    methods.Rows.Add(id, service.Get("id"), operation.Get("name"), operation.Get("description"), operation.Get("type"),
                        operation.Get("useCache") == "true", int.Parse(operation.Get("cacheDuration")));
                    foreach (XElement parameter in operation.Elements("parameter"))
                    {
                        parameters.Rows.Add(id, parameter.Get("name"), parameter.Get("type"), int.Parse(parameter.Get("ordinal")), parameter.Get("description"));
                    }
                    foreach (XElement column in operation.Elements("column"))
                    {
                        columns.Rows.Add(id, column.Get("name"), column.Get("type"), int.Parse(column.Get("ordinal")));
                    }
                }
            }
            return dataSet;
        }

        /// <summary>
        /// The invalidations after the reference date, or all of them when it is null.
        /// </summary>
        [WebMethod]
        public CacheInvalidationsResponse GetCacheInvalidations(CacheInvalidationsRequest request)
        {
            XElement catalog = Catalog.Load();
            if (catalog.Get("supportsCache") != "true")
            {
                throw new SoapException("Cache invalidations are not supported by this server.", SoapException.ServerFaultCode);
            }
            return new CacheInvalidationsResponse
            {
                CacheInvalidations = catalog.Elements("invalidation")
                    .Select(i => new CacheInvalidation { WebMethodId = i.Get("webMethodId"), InvalidationDate = Catalog.Date(i.Get("date")) })
                    .Where(i => request.ReferenceDate == null || i.InvalidationDate > request.ReferenceDate.Value.ToUniversalTime())
                    .ToArray()
            };
        }

        [WebMethod]
        public object Execute(string sessionID, string operationID, object[] parameters)
        {
            Sessions.Check(sessionID);
            XElement operation = Catalog.Operation(operationID);
            if (operation == null)
            {
                throw new SoapException("Unknown operation: " + operationID, SoapException.ClientFaultCode);
            }
            return Operations.Compute(operation.Get("compute"), parameters ?? new object[0]);
        }
    }

    [XmlType(Namespace = "http://tempuri.org/")]
    public class SystemInfo
    {
        public string OperatingSystem { get; set; }
        public string MachineName { get; set; }
        public string OtherInformation { get; set; }
        public string ApplicationVerion { get; set; }
    }

    [XmlType(Namespace = "http://tempuri.org/")]
    public class CacheInvalidationsRequest
    {
        [XmlElement(IsNullable = true)]
        public DateTime? ReferenceDate { get; set; }
    }

    [XmlType(Namespace = "http://tempuri.org/")]
    public class CacheInvalidationsResponse
    {
        public CacheInvalidation[] CacheInvalidations { get; set; }
    }

    [XmlType(Namespace = "http://tempuri.org/")]
    public class CacheInvalidation
    {
        public string WebMethodId { get; set; }
        public DateTime InvalidationDate { get; set; }
    }
}
