using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;

namespace Dortedex.Genius.GeniusExcel.DataAccess
{
    /// <summary>
    /// Stores the server list in GeniusData.xml with the DataContractSerializer, as Settings does
    /// for the user options.
    /// </summary>
    public class GeniusDataDALC
    {
        private static object sync = new object();

        /// <summary>
        /// Returns an empty list when the file does not exist yet.
        /// </summary>
        public static List<Server> GetServers()
        {
            lock (sync)
            {
                if (!File.Exists(Files.GeniusData))
                {
                    return new List<Server>();
                }

                using (FileStream fileStream = new FileStream(Files.GeniusData, FileMode.Open, FileAccess.Read))
                {
                    DataContractSerializer ser = new DataContractSerializer(typeof(Server[]));
                    return new List<Server>((Server[])ser.ReadObject(fileStream));
                }
            }
        }

        /// <summary>
        /// Writes the whole list, replacing what the file held.
        /// </summary>
        public static void SaveServers(Server[] servers)
        {
            lock (sync)
            {
                using (FileStream fileStream = new FileStream(Files.GeniusData, FileMode.Create, FileAccess.ReadWrite))
                {
                    DataContractSerializer ser = new DataContractSerializer(typeof(Server[]));
                    ser.WriteObject(fileStream, servers);
                }
            }
        }

        /// <summary>
        /// Removes the stored servers whose Url1 is the given url, ignoring case.
        /// </summary>
        public static void DeleteServer(string url)
        {
            List<Server> servers = GetServers();
            servers.RemoveAll(server => string.Equals(server.Url1, url, StringComparison.OrdinalIgnoreCase));
            SaveServers(servers.ToArray());
        }
    }
}
