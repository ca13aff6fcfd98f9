/*
 * Holds the in-memory registry of servers, keyed by namespace and loaded from GeniusDataDALC when
 * the class is first used, and answers lookups of servers, services and operations from it.
 * Changes to servers are saved back as the whole collection. Deleting or toggling a server reloads
 * or saves the registry and then regenerates the add-in source file from it through CodeGenerator.
 * UpdateDna sets ShouldReloadXll and raises OnReloadXllNeeded and then OnChange. Helpers also
 * recognise Genius operations in formula text and connection strings.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Xml.Serialization;
using System.Net;
using Dortedex.Genius.GeniusExcel.DataAccess;

namespace Dortedex.Genius.GeniusExcel
{
    public class MetaDataManager
    {
        public static event Action OnChange;
        public static event Action OnReloadXllNeeded;
        /// <summary>
        /// Raised at most once per process, by EnsureMetaData, when the registry is empty.
        /// </summary>
        public static event Action OnNoMetaData;

        private const string KEY_ASPX = "aspx?";
        private const string KEY_SERVER = "svr=";
        private const string KEY_SERVICE = "&svc=";
        private const string KEY_OPERATION = "&op=";
        
        /// <summary>
        /// Taken only by GetServer(string).
        /// </summary>
        private static object objectLock = new object();
        private static Dictionary<string, Server> servers = new Dictionary<string, Server>();
        /// <summary>
        /// Set to true by UpdateDna and reset only through the ShouldReloadXll setter.
        /// </summary>
        private static bool shouldReloadXll = false;
        /// <summary>
        /// Lets EnsureMetaData raise OnNoMetaData only once; nothing here resets it.
        /// </summary>
        private static bool noServersInfoHasbeenDisplayed = false;

        static MetaDataManager()
        {
            // The handler is added to the process-wide ServicePointManager callback, so it affects
            // other connections in the process too. A certificate passes only when no SSL policy
            // errors were found.
            ServicePointManager.ServerCertificateValidationCallback +=
            delegate(object sender, System.Security.Cryptography.X509Certificates.X509Certificate certificate,
                        System.Security.Cryptography.X509Certificates.X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors)
            {
                return sslPolicyErrors == System.Net.Security.SslPolicyErrors.None;
            };

            // A static constructor runs before the first use of any static member, so Servers is
            // filled before any lookup.
            LoadServers();
        }

        public static Dictionary<string, Server> Servers
        {
            get { return MetaDataManager.servers; }
        }

        public static bool ShouldReloadXll
        {
            get { return MetaDataManager.shouldReloadXll; }
            set { MetaDataManager.shouldReloadXll = value; }
        }

        private static void LoadServers()
        {
            List<Server> temp = GeniusDataDALC.GetServers();
            // The dictionary is cleared and refilled in place, so anything holding it through
            // Servers sees the new contents.
            servers.Clear();
            foreach (Server server in temp)
            {
                // When several servers share a namespace, the first one returned wins and later
                // ones are dropped.
                if (!servers.ContainsKey(server.Namespace))
                {
                    servers.Add(server.Namespace, server);
                }
            }
        }

        public static void SetProxies()
        {
            foreach (Server server in Servers.Values)
            {
                server.SetProxies();
            }
        }

        /// <summary>
        /// Updates the C# code dynamically in order to generate implementations of Genius functions.
        /// </summary>
        /// <returns>Whether the written code differs from what the file held.</returns>
        public static bool UpdateDna()
        {
            string code = CodeGenerator.Generate(servers);

            bool modified = UpdateDnaFile(code);

            // The reload flag is set and both events fire even when modified is false, so
            // listeners run on every call.
            shouldReloadXll = true;
            if (OnReloadXllNeeded != null)
            {
                OnReloadXllNeeded();
            }

            if (OnChange != null)
            {
                OnChange();
            }
            return modified;
        }

        private static bool UpdateDnaFile(string code)
        {
            string fileName = string.Empty;

            // The 64-bit and 32-bit Excel hosts use different target files.
            if (global::GeniusExcel.Core.ExcelUtils.Is64BitExcel)
            {
                fileName = Files.ExcelDna_Target_64;
            }
            else
            {
                fileName = Files.ExcelDna_Target;
            }

            // The comparison is made before writing, and a missing file counts as changed. The
            // file is rewritten in UTF-8 either way.
            bool modified = !File.Exists(fileName) || File.ReadAllText(fileName) != code;

            using (StreamWriter sw = new StreamWriter(fileName, false, Encoding.UTF8))
            {
                sw.Write(code);
            }
            return modified;
        }

        public static Server GetServer(string serverNamespace)
        {
            lock (objectLock)
            {
                try
                {
                    // A missing namespace makes the indexer throw. That is rethrown as a general
                    // Exception with a settings hint and the original as InnerException.
                    return servers[serverNamespace];
                }
                catch (Exception ex)
                {
                    throw new Exception("Server does not exist. Check your settings.", ex);
                }
            }
        }

        public static Server GetServerForExecutor(string serverName)
        {
            // Unlike GetServer, a missing name returns null rather than throwing.
            if (!Servers.ContainsKey(serverName)) return null;
            return Servers[serverName];
        }

        private static Server GetServer(Operation operation)
        {
            // Operation.ServerID is used as the namespace key, and an unknown ID throws
            // KeyNotFoundException.
            return servers[operation.ServerID];
        }

        public static List<string> GetOperationNames()
        {
            DataTable dataTable = GetOperationsDataTable();

            List<string> operationNames = new List<string>();
            foreach (DataRow dataRow in dataTable.Rows)
            {
                // Only rows of type "Function" count. Names are lower-cased and kept once each in
                // first-seen order, so "Sum" and "SUM" give one entry. Disabled servers are
                // already left out by GetOperationsDataTable.
                if (dataRow["Type"].ToString() == "Function" && !operationNames.Contains(dataRow["Name"].ToString().ToLower()))
                {
                    operationNames.Add(dataRow["Name"].ToString().ToLower());
                }
            }
            return operationNames;
        }

        public static Operation GetOperation(string serverName, string serviceName, string operationName)
        {
            Server server = GetServer(serverName);
            Service service = server.Services[serviceName];
            // Operations is a SortedDictionary, so an unknown operation name throws
            // KeyNotFoundException.
            Operation operation = service.Operations[operationName];

            return operation;
        }

        public static Operation GetOperationByIds(string serverName, string serviceName, string operationId)
        {
            Server server = GetServer(serverName);
            Service service = server.Services[serviceName];

            // A linear search by ID rather than by the name key; it returns null when no operation
            // matches.
            foreach (Operation operation in service.Operations.Values)
            {
                if (operation.ID == operationId)
                {
                    return operation;
                }
            }
            return null;
        }

        public static DataTable GetOperationsDataTable()
        {
            DataTable dt = CreateTable();

            foreach (Server server in servers.Values)
            {
                // Disabled servers contribute no rows.
                if (server.Enabled)
                {
                    foreach (Service service in server.Services.Values)
                    {
                        foreach (Operation operation in service.Operations.Values)
                        {
                            // Values follow the CreateTable column order. Type holds OperationType
                            // as text, which GetOperationNames tests against "Function".
                            dt.Rows.Add(operation.Name, operation.OperationType.ToString(), service.Name, server.Namespace, operation.IsCached);
                        }
                    }
                }
            }
            return dt;
        }

        public static string GetServerNamespaceFromOldUrl(string oldUrl)
        {
            foreach (Server server in Servers.Values)
            {
                if (server.Url1.ToLower().Contains(oldUrl.ToLower()))
                {
                    return server.Namespace;
                }
            }
            throw new Exception("Server not found");
        }

        public static bool ServerUrlExists(string url)
        {
            foreach (Server server in Servers.Values)
            {
                if (server.Url1.ToLower().Trim() == url.ToLower().Trim())
                {
                    return true;
                }
            }
            return false;
        }

        public static bool AlternateServerUrlExists(string url)
        {
            foreach (Server server in Servers.Values)
            {
                // Same comparison as ServerUrlExists, made against each server's Url2.
                if (server.Url2.ToLower().Trim() == url.ToLower().Trim())
                {
                    return true;
                }
            }
            return false;
        }
        
        public static void SaveServers()
        {
            foreach (Server server in servers.Values)
            {
                // Each modified server triggers a full save through SaveServer, so two modified
                // servers mean the whole collection is written twice.
                if (server.Modified)
                {
                    SaveServer(server);
                }
            }
        }

        public static void SaveServer(Server server)
        {
            // A new server joins the registry under its namespace before saving. If the namespace
            // already exists, its current entry stays, and the instance passed in is not put in
            // its place.
            if (!Servers.ContainsKey(server.Namespace))
            {
                Servers.Add(server.Namespace, server);
            }
            
            Server[] serverCollection = new Server[Servers.Count];
            int i = 0;
            foreach (Server currentServer in Servers.Values)
            {
                serverCollection[i] = currentServer;
                i++;
            }

            // Storage always receives every registered server, not just this one.
            GeniusDataDALC.SaveServers(serverCollection);

            // Only this server's flag is cleared; other modified servers stay marked.
            server.Modified = false;
        }

        public static void MarkOperationServerDirty(Operation operation)
        {
            // ServerID must match a namespace key of the registry, or the indexer throws.
            servers[operation.ServerID].Modified = true;
        }

        public static void DeleteServer(string nameSpace, string url)
        {
            // The server is removed by URL, then the registry is rebuilt from storage and the code
            // regenerated, so the removed server drops out of both.
            GeniusDataDALC.DeleteServer(url);
            LoadServers();
            UpdateDna();
        }

        public static void ToggleServerEnabled(Server server)
        {
            // The flipped state is saved at once and the generated code rebuilt from it.
            server.Enabled = !server.Enabled;

            SaveServer(server);
            UpdateDna();
        }

        private static DataTable CreateTable()
        {
            DataTable dt = new DataTable("SearchTable");
            dt.Columns.Add("Name");
            dt.Columns.Add("Type");
            dt.Columns.Add("Service");
            dt.Columns.Add("Server");
            dt.Columns.Add("IsCached", typeof(bool));

            return dt;
        }

        public static bool ContainsGeniusFormula(string formula)
        {
            foreach (Server server in servers.Values)
            {
                foreach (Service service in server.Services.Values)
                {
                    foreach (Operation operation in service.Operations.Values)
                    {
                        // A case-insensitive search for an operation name directly followed by
                        // "(": "=sum(MYFUNC(A1))" matches operation MyFunc. Unlike the search
                        // table, this includes disabled servers.
                        if (formula.ToLower().IndexOf(operation.Name.ToLower() + "(") != -1)
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        public static bool IsQueryConnectionAGeniusConnection(string connection)
        {
            // A case-insensitive test for the Genius page path inside the connection text.
            return connection.ToLower().Contains("geniusexcel/default.aspx");
        }

        public static Operation GetOperationByConnection(string connection)
        {
            try
            {
                // The query after the first "aspx?" is read by position: the first three
                // '&'-separated parts give server, service and operation, each as the text after
                // its first '='. Example: "...default.aspx?svr=NS&svc=Sales&op=Total" looks up
                // ("NS", "Sales", "Total").
                int startPosition = connection.ToLower().IndexOf(KEY_ASPX) + KEY_ASPX.Length;

                string query = connection.Substring(startPosition);
                string[] qparts = query.Split('&');
                string qServer = qparts[0];
                string qService = qparts[1];
                string qOperation = qparts[2];
                string serverName = qServer.Split('=')[1];
                string serviceName = qService.Split('=')[1];
                string operationName = qOperation.Split('=')[1];

                return MetaDataManager.GetOperation(serverName, serviceName, operationName);
            }
            catch (Exception)
            {
                // Any parse failure, such as fewer than three parts, or any failed lookup returns
                // null instead of an exception.
                return null;
            }
        }

        public static void EnsureMetaData()
        {
            // Only an empty registry counts. The flag is set even when no handler is attached, so
            // the event is never retried.
            if (MetaDataManager.Servers.Count == 0)
            {
                if (!noServersInfoHasbeenDisplayed)
                {
                    if (OnNoMetaData != null)
                    {
                        OnNoMetaData();
                    }

                    noServersInfoHasbeenDisplayed = true;
                }
            }
        }
    }
}
