/*
 * Answers each Genius query over local HTTP with an HTML table. Start opens the listener and the
 * query cache, then runs Listen on its own thread. Listen hands each request to Answer on the
 * thread pool. Answer gets the table from GetTable, which finds the operation from the request's
 * URL, reads its parameters, takes a cached DataSet or calls the service and caches the result,
 * then renders it with ToHtml. The listener and the cache are shared by all these threads; Stop
 * closes the listener, which ends Listen.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Net;
using System.Text;
using System.Threading;
using Dortedex.Genius.GeniusExcel;
using GeniusExcel.Core.BusinessObjects;
using GeniusExcel.Core.Cache;
using Logger = GeniusExcel.Core.Logging.Logger;

namespace GeniusExcel.Code
{
    /// <summary>
    /// Answers the web queries of the Genius query tables, at the address Form_Query writes into
    /// their connection: http://localhost:7982/GeniusExcel/Default.aspx?svr=..&amp;svc=..&amp;op=..
    /// [&amp;ShowHeader=False][&amp;cols=2,0][&amp;sort=Price Desc, Date]&amp;p0=..&amp;pd1=..
    /// with one HTML table of the operation's results.
    /// </summary>
    public class QueryServer
    {
        public const string PREFIX = "http://localhost:7982/GeniusExcel/";

        private readonly HttpListener listener = new HttpListener();
        private readonly QueryCache queryCache = new QueryCache();

        public void Start()
        {
            listener.Prefixes.Add(PREFIX);
            listener.Start();
            queryCache.Start();
            // A background thread, so a listener still waiting here does not keep the process
            // alive.
            new Thread(Listen) { IsBackground = true, Name = "Genius query server" }.Start();
        }

        /// <summary>
        /// Stops answering and saves the query results that should outlive Excel.
        /// </summary>
        public void Stop()
        {
            listener.Close();
            queryCache.ShutDown();
        }

        private void Listen()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    // GetContext blocks until a request comes; once Stop closes the listener it
                    // throws, and returning ends this thread.
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                // The context is a new local on each pass, so each queued call answers its own
                // request, and a slow service call does not delay the next one.
                ThreadPool.QueueUserWorkItem(_ => Answer(context));
            }
        }

        private void Answer(HttpListenerContext context)
        {
            int status = 200;
            string html;
            try
            {
                html = GetTable(context.Request);
                if (html == null)
                {
                    status = 404;
                    html = "Unknown Genius operation";
                }
            }
            catch (Exception ex)
            {
                Logger.Error("Genius query failed: " + context.Request.RawUrl, ex);
                status = 500;
                html = WebUtility.HtmlEncode(ex.Message);
            }

            // The response is written in its own try, so a client that has gone away only causes a
            // logged error.
            try
            {
                byte[] body = Encoding.UTF8.GetBytes(html);
                context.Response.StatusCode = status;
                context.Response.ContentType = "text/html; charset=utf-8";
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        /// <summary>
        /// Null when the connection names no known operation.
        /// </summary>
        private string GetTable(HttpListenerRequest request)
        {
            // The whole raw URL is unescaped before it is matched to an operation.
            Operation operation = MetaDataManager.GetOperationByConnection(Uri.UnescapeDataString(request.RawUrl));
            if (operation == null)
            {
                return null;
            }

            // pN is a constant or a cell's value; pdN is a date cell's value, a date serial.
            List<string> parameters = new List<string>();
            // Indexes run from 0 and stop at the first gap: with p0, pd1 and p3, only two values
            // are passed, because index 2 is missing.
            for (int i = 0; request.QueryString["p" + i] != null || request.QueryString["pd" + i] != null; i++)
            {
                string value = request.QueryString["p" + i];
                double serial;
                if (value == null)
                {
                    value = request.QueryString["pd" + i];
                    // A pd value that does not parse as a number is passed on as it stands; a
                    // serial's fraction is dropped, since only the date is formatted.
                    if (double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out serial))
                    {
                        value = DateTime.FromOADate(serial).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
                    }
                }
                parameters.Add(value);
            }

            string[] values = parameters.ToArray();
            // A null from the cache is a miss; the service's answer is then stored under the same
            // operation and values.
            DataSet result = queryCache.GetValue(operation, values);
            if (result == null)
            {
                Server server = MetaDataManager.GetServer(operation.ServerID);
                result = new QueryService(server).ExecuteDataSet(operation.ServiceID, operation.Name, values);
                queryCache.Insert(operation, values, result);
            }

            // Only the first table of the DataSet is shown, and the header is left out only when
            // ShowHeader is exactly "False".
            return ToHtml(operation, result.Tables[0], request.QueryString["cols"], request.QueryString["sort"], request.QueryString["ShowHeader"] != "False");
        }

        /// <summary>
        /// The chosen columns, by ordinal and in the chosen order (all when none is chosen), with
        /// the rows sorted as asked, such as "Price Desc, Date".
        /// </summary>
        private static string ToHtml(Operation operation, DataTable table, string cols, string sort, bool showHeader)
        {
            List<DataColumn> columns = new List<DataColumn>();
            // With no cols, every column the operation knows is shown in ascending ordinal order,
            // as the SortedDictionary keeps them; a non-numeric ordinal makes int.Parse throw,
            // which Answer turns into a 500.
            IEnumerable<int> ordinals = string.IsNullOrEmpty(cols) ? (IEnumerable<int>)operation.Columns.Keys : Array.ConvertAll(cols.Split(','), int.Parse);
            foreach (int ordinal in ordinals)
            {
                Column column;
                // A column is found by its known name when the table has it, otherwise by
                // position; for cols=2,0 the third and then the first column are shown.
                columns.Add(operation.Columns.TryGetValue(ordinal, out column) && table.Columns.Contains(column.Name) ? table.Columns[column.Name] : table.Columns[ordinal]);
            }

            DataView view = new DataView(table);
            if (!string.IsNullOrEmpty(sort))
            {
                List<string> levels = new List<string>();
                foreach (string level in sort.Split(','))
                {
                    string name = level.Trim();
                    bool descending = name.EndsWith(" Desc");
                    // Each name is bracketed so DataView accepts names with spaces: "Price Desc,
                    // Date" becomes "[Price] DESC, [Date]".
                    levels.Add("[" + (descending ? name.Substring(0, name.Length - " Desc".Length) : name) + "]" + (descending ? " DESC" : string.Empty));
                }
                view.Sort = string.Join(", ", levels);
            }

            StringBuilder html = new StringBuilder("<html><body><table>");
            if (showHeader)
            {
                html.Append("<tr>");
                columns.ForEach(column => html.Append("<th>" + WebUtility.HtmlEncode(column.ColumnName) + "</th>"));
                html.Append("</tr>");
            }
            foreach (DataRowView row in view)
            {
                html.Append("<tr>");
                columns.ForEach(column => html.Append("<td>" + WebUtility.HtmlEncode(Format(row[column.ColumnName])) + "</td>"));
                html.Append("</tr>");
            }
            return html.Append("</table></body></html>").ToString();
        }

        private static string Format(object value)
        {
            if (value is DateTime)
            {
                DateTime date = (DateTime)value;
                // A value at midnight is written as a date only, any other with its time.
                return date.ToString(date == date.Date ? "yyyy-MM-dd" : "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            }
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }
    }
}
