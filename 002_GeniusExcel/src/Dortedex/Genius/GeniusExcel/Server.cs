using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Text;

namespace Dortedex.Genius.GeniusExcel
{
    /// <summary>
    /// A Genius server: its addresses, sign-in details, and the services it offers.
    /// </summary>
    [DataContract]
    public class Server
    {
        private string status;
        private SortedDictionary<string, Service> services;

        [DataMember]
        public bool Enabled { get; set; }

        [DataMember]
        public string Url1 { get; set; }

        /// <summary>
        /// The alternate server used when Url1 does not answer.
        /// </summary>
        [DataMember]
        public string Url2 { get; set; }

        [DataMember]
        public string Name { get; set; }

        /// <summary>
        /// Servers are keyed by namespace.
        /// </summary>
        [DataMember]
        public string Namespace { get; set; }

        [DataMember]
        public string Description { get; set; }

        [DataMember]
        public string Username { get; set; }

        [DataMember]
        public string Password { get; set; }

        [DataMember]
        public DateTime LastModified { get; set; }

        [DataMember]
        public DateTime LastUpdated { get; set; }

        [DataMember]
        public bool UseWindowsAuthentication { get; set; }

        [DataMember]
        public bool SupportsCache { get; set; }

        [DataMember]
        public string Version { get; set; }

        /// <summary>
        /// Set when the server has changes that are not saved yet; not stored.
        /// </summary>
        public bool Modified { get; set; }

        [DataMember]
        public SortedDictionary<string, Service> Services
        {
            // Created on first access, so Services never returns null, even after
            // deserialization where the constructor is not run.
            get { if (services == null) { services = new SortedDictionary<string, Service>(); } return services; }
            set { services = value; }
        }

        public void AddStatus(string stat)
        {
            if (!string.IsNullOrEmpty(status))
            {
                status = status + Environment.NewLine + stat;
            }
            else
            {
                status = stat;
            }
        }

        public string GetStatus()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("Server: " + Name + Environment.NewLine);
            sb.Append(status);
            return sb.ToString();
        }

        /// <summary>
        /// Merges the services read from the server, as Service.Update does for operations: new
        /// ones are added, missing ones removed and existing ones updated in place. Returns true
        /// when anything changed.
        /// </summary>
        public bool UpdateServices(List<Service> newServices)
        {
            bool modified = false;
            Dictionary<string, Service> byName = new Dictionary<string, Service>();
            foreach (Service service in newServices)
            {
                byName[service.Name] = service;
            }

            List<string> names = new List<string>();
            foreach (Service service in Services.Values)
            {
                if (!byName.ContainsKey(service.Name))
                {
                    names.Add(service.Name);
                }
            }

            foreach (string name in names)
            {
                Services.Remove(name);
                AddStatus("Removed Service: " + name);
                modified = true;
            }

            foreach (Service service in byName.Values)
            {
                if (!Services.ContainsKey(service.Name))
                {
                    Services.Add(service.Name, service);
                    AddStatus("Added Service: " + service.Name);
                    modified = true;
                }
                else if (Services[service.Name].Update(service))
                {
                    AddStatus(Services[service.Name].GetStatus());
                    modified = true;
                }
            }

            if (modified)
            {
                LastUpdated = DateTime.Now;
                Modified = true;
            }
            return modified;
        }

        /// <summary>
        /// Returns null when the service or the operation is unknown.
        /// </summary>
        public Operation GetOperation(string serviceName, string operationName)
        {
            Service service;
            Operation operation;
            if (Services.TryGetValue(serviceName, out service) && service.Operations.TryGetValue(operationName, out operation))
            {
                return operation;
            }
            return null;
        }

        /// <summary>
        /// Lets the clients that serve this server take the current proxy settings.
        /// </summary>
        public void SetProxies()
        {
            global::GeniusExcel.Core.BusinessObjects.AuthenticationManager.SetProxies(Url1);
            global::GeniusExcel.Core.BusinessObjects.AuthenticationManager.SetProxies(Url2);
        }
    }
}
