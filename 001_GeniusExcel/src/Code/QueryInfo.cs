using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace GeniusExcel.Code
{
    /// <summary>
    /// The columns and sort of a Genius query, as Form_Query writes them into the connection:
    /// "&amp;cols=2,0" and "&amp;sort=Price Desc, Date".
    /// </summary>
    public class QueryInfo
    {
        public QueryInfo(string connection)
        {
            ColumnIndexes = new List<int>();
            SortInfos = new List<SortInfo>();

            Match columns = Regex.Match(connection, "[?&]cols=([^&]*)");
            if (columns.Success)
            {
                foreach (string ordinal in columns.Groups[1].Value.Split(','))
                {
                    ColumnIndexes.Add(int.Parse(ordinal));
                }
            }

            Match sort = Regex.Match(connection, "[?&]sort=([^&]*)");
            if (sort.Success)
            {
                foreach (string level in sort.Groups[1].Value.Split(new[] { ", " }, StringSplitOptions.RemoveEmptyEntries))
                {
                    bool descending = level.EndsWith(" Desc");
                    string name = descending ? level.Substring(0, level.Length - " Desc".Length) : level;
                    SortInfos.Add(new SortInfo { ColumnName = Uri.UnescapeDataString(name), Descending = descending });
                }
            }
        }

        /// <summary>
        /// The ordinals of the included columns, in the order shown.
        /// </summary>
        public List<int> ColumnIndexes { get; private set; }

        public List<SortInfo> SortInfos { get; private set; }
    }

    public class SortInfo
    {
        public string ColumnName { get; set; }

        public bool Descending { get; set; }
    }
}
