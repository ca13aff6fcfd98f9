using System;
using System.Net;
using GeniusExcel.Core.BusinessObjects;
using GeniusExcel.Core.ExcelASMX;

namespace Dortedex.Genius.GeniusExcel
{
    /// <summary>
    /// Reads a server's name, namespace, description and version from its excel service.
    /// </summary>
    public class ServerInfoAgent
    {
        /// <summary>
        /// A server that does not answer gives Valid false and the error in ErrorMessage. Cache
        /// support means the server answers for its cache invalidations.
        /// </summary>
        public static ServerInfo GetServerInfo(string url)
        {
            ServerInfo info = new ServerInfo { Url = url };
            try
            {
                ExcelService agent = new ExcelService();
                agent.Url = url;
                agent.Credentials = CredentialCache.DefaultCredentials;
                ProxyUtility.ConfigureProxy(agent);

                info.Name = agent.GetServerName();
                info.Namespace = agent.GetServerNamespace();
                info.Description = agent.GetServerDescription();
                info.Version = agent.GetVersion();
                try
                {
                    agent.GetCacheInvalidations(new CacheInvalidationsRequest { ReferenceDate = DateTime.Now });
                    info.SupportsCache = true;
                }
                catch (Exception)
                {
                    info.SupportsCache = false;
                }
                info.Valid = true;
            }
            catch (Exception ex)
            {
                info.Valid = false;
                info.ErrorMessage = ex.Message;
            }
            return info;
        }
    }
}
