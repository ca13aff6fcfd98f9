// Stand-in for the remote Genius server: hosts its ASMX web services (excelservice.asmx,
// metadata.asmx, useraccess.asmx under /webservices/) in-process with Mono's ASP.NET runtime,
// fed by an HttpListener on a loopback address. The catalog data file says what the server
// offers. Start: mono GeniusServer.exe PORT [CATALOG]
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Web;
using System.Web.Hosting;

namespace GeniusServer
{
    public class Program
    {
        public static void Main(string[] args)
        {
            string catalog = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "catalog.xml");
            using (Server server = Server.Start(int.Parse(args[0]), Path.GetFullPath(catalog)))
            {
                Console.WriteLine("Genius server stand-in at " + server.Url);
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }

    /// <summary>
    /// One running server: the listener and the ASP.NET application that answers it.
    /// </summary>
    public class Server : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private WebHost host;

        public string Url { get; private set; }

        /// <summary>
        /// The address of the server's excel service.
        /// </summary>
        public string ExcelServiceUrl
        {
            get { return Url + "webservices/excelservice.asmx"; }
        }

        public static Server Start(int port, string catalog)
        {
            Server server = new Server();
            server.Url = "http://127.0.0.1:" + port + "/";
            server.host = WebHost.Create(catalog);
            server.listener.Prefixes.Add(server.Url);
            server.listener.Start();
            new Thread(server.Listen) { IsBackground = true }.Start();
            return server;
        }

        /// <summary>
        /// Forgets every session the server issued, as a restarted server does.
        /// </summary>
        public void ForgetSessions()
        {
            host.ForgetSessions();
        }

        private void Listen()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(_ => Answer(context));
            }
        }

        private void Answer(HttpListenerContext context)
        {
            try
            {
                HttpListenerRequest request = context.Request;
                MemoryStream body = new MemoryStream();
                request.InputStream.CopyTo(body);
                List<string> headers = new List<string>();
                foreach (string name in request.Headers.AllKeys)
                {
                    headers.Add(name);
                    headers.Add(request.Headers[name]);
                }
                string query = request.Url.Query.TrimStart('?');
                Reply reply = host.Process(request.HttpMethod, request.Url.AbsolutePath, query, headers.ToArray(), body.ToArray());

                context.Response.StatusCode = reply.Status;
                for (int i = 0; i < reply.Headers.Length; i += 2)
                {
                    if (reply.Headers[i] == "Content-Type")
                    {
                        context.Response.ContentType = reply.Headers[i + 1];
                    }
                }
                context.Response.OutputStream.Write(reply.Body, 0, reply.Body.Length);
            }
            catch (Exception ex)
            {
                context.Response.StatusCode = 500;
                Console.Error.WriteLine(ex);
            }
            context.Response.Close();
        }

        public void Dispose()
        {
            listener.Close();
        }
    }

    /// <summary>
    /// An HTTP answer, handed from the ASP.NET application's domain to the listener.
    /// </summary>
    [Serializable]
    public class Reply
    {
        public int Status;
        public string[] Headers;
        public byte[] Body;
    }

    /// <summary>
    /// Lives in the ASP.NET application's domain, whose site is the output folder with the
    /// webservices/*.asmx files.
    /// </summary>
    public class WebHost : MarshalByRefObject
    {
        public static WebHost Create(string catalog)
        {
            string site = AppDomain.CurrentDomain.BaseDirectory;
            // ASP.NET loads the site's classes from its bin folder.
            string bin = Path.Combine(site, "bin");
            Directory.CreateDirectory(bin);
            foreach (string file in Directory.GetFiles(site, "GeniusServer.*"))
            {
                File.Copy(file, Path.Combine(bin, Path.GetFileName(file)), true);
            }
            WebHost host = (WebHost)ApplicationHost.CreateApplicationHost(typeof(WebHost), "/", site);
            host.SetCatalog(catalog);
            return host;
        }

        public override object InitializeLifetimeService()
        {
            return null;
        }

        public void SetCatalog(string catalog)
        {
            Catalog.Path = catalog;
        }

        public void ForgetSessions()
        {
            Sessions.Clear();
        }

        public Reply Process(string verb, string path, string query, string[] headers, byte[] body)
        {
            WorkerRequest request = new WorkerRequest(verb, path.TrimStart('/'), query, headers, body);
            HttpRuntime.ProcessRequest(request);
            request.Done.WaitOne(TimeSpan.FromSeconds(60));
            return request.Reply;
        }
    }

    /// <summary>
    /// One request to the ASP.NET runtime, collecting its answer.
    /// </summary>
    public class WorkerRequest : SimpleWorkerRequest
    {
        private readonly string verb;
        private readonly string path;
        private readonly string query;
        private readonly Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private readonly byte[] body;
        private readonly MemoryStream output = new MemoryStream();
        private readonly List<string> responseHeaders = new List<string>();
        private int status = 200;

        public readonly ManualResetEvent Done = new ManualResetEvent(false);

        /// <summary>
        /// Unlike the base SimpleWorkerRequest, which writes the response body to its TextWriter
        /// and drops the status and headers, these overrides keep all three for Reply. That is why
        /// the base class gets TextWriter.Null.
        /// </summary>
        public WorkerRequest(string verb, string page, string query, string[] headers, byte[] body)
            : base(page, query, TextWriter.Null)
        {
            this.verb = verb;
            this.path = "/" + page;
            this.query = query;
            this.body = body;
            for (int i = 0; i < headers.Length; i += 2)
            {
                this.headers[headers[i]] = headers[i + 1];
            }
        }

        public Reply Reply
        {
            get { return new Reply { Status = status, Headers = responseHeaders.ToArray(), Body = output.ToArray() }; }
        }

        public override string GetHttpVerbName() { return verb; }

        // The base class takes what follows the page's first '/' as path info; here the whole
        // path is the page.
        public override string GetUriPath() { return path; }

        public override string GetFilePath() { return path; }

        public override string GetPathInfo() { return string.Empty; }

        public override string GetRawUrl() { return string.IsNullOrEmpty(query) ? path : path + "?" + query; }

        public override string GetFilePathTranslated() { return Path.Combine(GetAppPathTranslated(), path.TrimStart('/')); }

        public override string GetKnownRequestHeader(int index)
        {
            string value;
            return headers.TryGetValue(GetKnownRequestHeaderName(index), out value) ? value : null;
        }

        public override string GetUnknownRequestHeader(string name)
        {
            string value;
            return headers.TryGetValue(name, out value) ? value : null;
        }

        public override string[][] GetUnknownRequestHeaders()
        {
            return headers.Where(h => GetKnownRequestHeaderIndex(h.Key) < 0).Select(h => new[] { h.Key, h.Value }).ToArray();
        }

        public override byte[] GetPreloadedEntityBody() { return body; }

        public override bool IsEntireEntityBodyIsPreloaded() { return true; }

        public override int GetTotalEntityBodyLength() { return body.Length; }

        public override int ReadEntityBody(byte[] buffer, int size) { return 0; }

        public override void SendStatus(int statusCode, string statusDescription) { status = statusCode; }

        public override void SendKnownResponseHeader(int index, string value)
        {
            responseHeaders.Add(GetKnownResponseHeaderName(index));
            responseHeaders.Add(value);
        }

        public override void SendUnknownResponseHeader(string name, string value)
        {
            responseHeaders.Add(name);
            responseHeaders.Add(value);
        }

        public override void SendResponseFromMemory(byte[] data, int length) { output.Write(data, 0, length); }

        public override void EndOfRequest() { Done.Set(); }
    }
}
