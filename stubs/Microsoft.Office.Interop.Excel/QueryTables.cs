// Stand-in for Excel: web query tables. Refresh does Excel's part of a web query: each
// parameter's value goes in place of its ["Name"] placeholder, the URL after "URL;" is fetched,
// and the HTML table that comes back is written into the cells from the destination on.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;

namespace Microsoft.Office.Interop.Excel
{
    /// <summary>
    /// Add turns each ["Name"] placeholder of the connection into a Parameter, in order of
    /// appearance. SetParam gives that parameter a constant or a source cell. Refresh reads them
    /// back, clears the previous ResultRange and records the new one, which Range.QueryTable
    /// searches.
    /// </summary>
    public enum XlParameterType { xlPrompt = 0, xlConstant = 1, xlRange = 2 }

    /// <summary>
    /// Only three of the data types Excel defines are present in this stub.
    /// </summary>
    public enum XlParameterDataType { xlParamTypeUnknown = 0, xlParamTypeDate = 9, xlParamTypeVarChar = 12 }

    public enum XlWebFormatting { xlWebFormattingAll = 1, xlWebFormattingRTF = 2, xlWebFormattingNone = 3 }

    public enum XlWebSelectionType { xlEntirePage = 1, xlAllTables = 2, xlSpecifiedTables = 3 }

    public class QueryTables : IEnumerable
    {
        private readonly Worksheet worksheet;
        private readonly List<QueryTable> tables = new List<QueryTable>();

        internal QueryTables(Worksheet worksheet)
        {
            this.worksheet = worksheet;
        }

        public int Count
        {
            get { return tables.Count; }
        }

        /// <summary>
        /// A new query table; each ["Name"] placeholder of the connection becomes a parameter, in
        /// the order they stand.
        /// </summary>
        public QueryTable Add(object Connection, Range Destination, object Sql)
        {
            QueryTable table = new QueryTable(this, Convert.ToString(Connection), Destination);
            tables.Add(table);
            return table;
        }

        internal void Remove(QueryTable table)
        {
            tables.Remove(table);
        }

        public IEnumerator GetEnumerator()
        {
            return tables.GetEnumerator();
        }
    }

    public class QueryTable
    {
        private static readonly Regex placeholder = new Regex(@"\[""([^""]*)""\]");
        private readonly QueryTables tables;

        internal QueryTable(QueryTables tables, string connection, Range destination)
        {
            this.tables = tables;
            Connection = connection;
            Destination = destination;
            Parameters = new Parameters();
            foreach (Match match in placeholder.Matches(connection))
            {
                Parameters.Add(new Parameter(match.Groups[1].Value));
            }
        }

        public object Connection { get; set; }
        public Range Destination { get; private set; }
        public Range ResultRange { get; private set; }
        public Parameters Parameters { get; private set; }
        public string Name { get; set; }
        public bool BackgroundQuery { get; set; }
        public bool SaveData { get; set; }
        public bool PreserveFormatting { get; set; }
        public XlWebFormatting WebFormatting { get; set; }
        public XlWebSelectionType WebSelectionType { get; set; }
        public bool WebSingleBlockTextImport { get; set; }
        public bool WebDisableDateRecognition { get; set; }
        public bool RefreshOnFileOpen { get; set; }
        public bool AdjustColumnWidth { get; set; }
        public bool FillAdjacentFormulas { get; set; }
        public bool FieldNames { get; set; }

        public bool Refresh(object BackgroundQuery)
        {
            // The BackgroundQuery argument is ignored and the download always finishes before
            // Refresh returns, unlike Excel, where True returns at once and the query runs in the
            // background.
            string url = Convert.ToString(Connection).Substring("URL;".Length);
            url = placeholder.Replace(url, match => Uri.EscapeDataString(ParameterValue(match.Groups[1].Value)));

            string html;
            try
            {
                using (WebClient client = new WebClient { Proxy = null })
                {
                    html = client.DownloadString(url);
                }
            }
            catch (WebException ex)
            {
                throw new COMException("Unable to open " + url + ": " + ex.Message);
            }

            if (ResultRange != null)
            {
                ResultRange.ClearContents();
            }
            Worksheet sheet = Destination.Worksheet;
            int row = Destination.Row, lastColumn = Destination.Column;
            foreach (Match tableRow in Regex.Matches(html, @"<tr[^>]*>(.*?)</tr>", RegexOptions.Singleline | RegexOptions.IgnoreCase))
            {
                int column = Destination.Column;
                foreach (Match cell in Regex.Matches(tableRow.Groups[1].Value, @"<t[dh][^>]*>(.*?)</t[dh]>", RegexOptions.Singleline | RegexOptions.IgnoreCase))
                {
                    string text = WebUtility.HtmlDecode(cell.Groups[1].Value);
                    double number;
                    sheet.GetCell(row, column, true).Value = double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out number) ? (object)number : text;
                    lastColumn = Math.Max(lastColumn, column++);
                }
                row++;
            }
            ResultRange = new Range(sheet, Destination.Row, Destination.Column, Math.Max(Destination.Row, row - 1), lastColumn);
            return true;
        }

        /// <summary>
        /// A cell parameter sends the cell's value, a constant its text.
        /// </summary>
        private string ParameterValue(string name)
        {
            Parameter parameter = Parameters.Item(name);
            object value = parameter.Type == XlParameterType.xlRange ? ((Range)parameter.SourceRange).Value2 : parameter.Value;
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        public void Delete()
        {
            tables.Remove(this);
        }
    }

    public class Parameters : IEnumerable
    {
        private readonly List<Parameter> parameters = new List<Parameter>();

        /// <summary>
        /// A parameter by its 1-based position, or by its name.
        /// </summary>
        public Parameter Item(object Index)
        {
            return Index is int ? parameters[(int)Index - 1] : parameters.Find(p => p.Name == Convert.ToString(Index));
        }

        internal void Add(Parameter parameter)
        {
            parameters.Add(parameter);
        }

        public IEnumerator GetEnumerator()
        {
            return parameters.GetEnumerator();
        }
    }

    public class Parameter
    {
        internal Parameter(string name)
        {
            Name = name;
            Type = XlParameterType.xlPrompt;
        }

        public string Name { get; private set; }
        public XlParameterType Type { get; private set; }
        public object SourceRange { get; private set; }
        public object Value { get; private set; }
        public XlParameterDataType DataType { get; set; }
        /// <summary>
        /// Only stored in this stub; in Excel, True refreshes the query table whenever the
        /// parameter's source cell changes.
        /// </summary>
        public bool RefreshOnChange { get; set; }

        public void SetParam(XlParameterType Type, object Value)
        {
            this.Type = Type;
            if (Type == XlParameterType.xlRange)
            {
                SourceRange = Value;
            }
            else
            {
                this.Value = Value;
            }
        }
    }
}
