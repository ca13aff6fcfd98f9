using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Xml.Linq;
using Dortedex.Genius.GeniusExcel;

namespace GeniusExcel.Tests
{
    /// <summary>
    /// The Genius server stand-in, started in-process on a free loopback port with its own copy
    /// of the catalog, under a namespace of its own.
    /// </summary>
    public sealed class StandInServer : IDisposable
    {
        public readonly string Namespace = "T" + Guid.NewGuid().ToString("N").Substring(0, 8);

        /// <summary>
        /// The catalog's Finance service, under a name of its own: the result caches know an
        /// operation by its service and name.
        /// </summary>
        public readonly string Finance = "Finance" + Guid.NewGuid().ToString("N").Substring(0, 8);
        public readonly string CatalogFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
        public readonly GeniusServer.Server Server;

        public StandInServer(Action<XElement> edit = null)
        {
            EditCatalog(catalog =>
            {
                catalog.SetAttributeValue("namespace", Namespace);
                catalog.Elements("service").First().SetAttributeValue("name", Finance);
                if (edit != null) edit(catalog);
            }, "catalog.xml");
            Server = GeniusServer.Server.Start(FreePort(), CatalogFile);
        }

        public string Url
        {
            get { return Server.ExcelServiceUrl; }
        }

        public void EditCatalog(Action<XElement> edit, string from = null)
        {
            XElement catalog = XElement.Load(from ?? CatalogFile);
            edit(catalog);
            catalog.Save(CatalogFile);
        }

        /// <summary>
        /// A saved server entry pointing at this stand-in, with the catalog's user.
        /// </summary>
        public Server NewServer()
        {
            return new Server { Enabled = true, Namespace = Namespace, Name = "Genius Test Server", Url1 = Url, Url2 = "", Username = "demo", Password = "demo-password" };
        }

        public static int FreePort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// An address where nothing answers.
        /// </summary>
        public static string ClosedUrl()
        {
            return "http://127.0.0.1:" + FreePort() + "/webservices/excelservice.asmx";
        }

        public void Dispose()
        {
            Server.Dispose();
        }
    }
}
