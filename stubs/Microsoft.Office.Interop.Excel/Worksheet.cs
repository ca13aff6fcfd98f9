// Stand-in for Excel: worksheets and ranges of cells, kept in memory.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;

namespace Microsoft.Office.Interop.Excel
{
    /// <summary>
    /// Each sheet keeps its cells in one dictionary, keyed by the row shifted 20 bits left and OR'd
    /// with the column. A cell is created only on a write through ForEach, First(true) or GetCell
    /// with create set. A Range is just two corners over that store, so reading an absent cell
    /// gives null.
    /// </summary>
    public enum XlReferenceStyle { xlA1 = 1, xlR1C1 = -4150 }

    public enum XlAutoFilterOperator { xlAnd = 1, xlOr = 2 }

    public class Worksheet
    {
        internal readonly Dictionary<long, Cell> cells = new Dictionary<long, Cell>();

        public Worksheet(Application application, string name)
        {
            Application = application;
            Name = name;
            QueryTables = new QueryTables(this);
        }

        public Application Application { get; private set; }

        public string Name { get; set; }

        public QueryTables QueryTables { get; private set; }

        /// <summary>
        /// The smallest range that holds every cell with a value; A1 when there is none.
        /// </summary>
        public Range UsedRange
        {
            get
            {
                int row = int.MaxValue, column = int.MaxValue, lastRow = 1, lastColumn = 1;
                foreach (KeyValuePair<long, Cell> cell in cells)
                {
                    if (cell.Value.Value != null)
                    {
                        int r = (int)(cell.Key >> 20), c = (int)(cell.Key & 0xFFFFF);
                        row = Math.Min(row, r);
                        column = Math.Min(column, c);
                        lastRow = Math.Max(lastRow, r);
                        lastColumn = Math.Max(lastColumn, c);
                    }
                }
                return row == int.MaxValue ? Cell(1, 1) : new Range(this, row, column, lastRow, lastColumn);
            }
        }

        /// <summary>
        /// The range with the autofilter, if any.
        /// </summary>
        public Range AutoFilterRange { get; internal set; }

        /// <summary>
        /// A range by its A1 address, such as "B2", "$B$2" or "A1:C3".
        /// </summary>
        public Range get_Range(object Cell1, object Cell2)
        {
            // Cell2 is ignored in this stub, while Excel spans the range from Cell1 to Cell2;
            // defined names and R1C1 text also fail here, though Excel accepts names.
            Match match = Regex.Match(Convert.ToString(Cell1).Replace("$", "").ToUpperInvariant(), @"^([A-Z]+)(\d+)(?::([A-Z]+)(\d+))?$");
            if (!match.Success)
            {
                throw new COMException("Exception from HRESULT: 0x800A03EC");
            }
            int row = int.Parse(match.Groups[2].Value);
            int column = ColumnNumber(match.Groups[1].Value);
            if (!match.Groups[3].Success)
            {
                return new Range(this, row, column, row, column);
            }
            return new Range(this, row, column, int.Parse(match.Groups[4].Value), ColumnNumber(match.Groups[3].Value));
        }

        internal Range Cell(int row, int column)
        {
            return new Range(this, row, column, row, column);
        }

        internal Cell GetCell(int row, int column, bool create)
        {
            Cell cell;
            long key = (long)row << 20 | (uint)column;
            if (!cells.TryGetValue(key, out cell) && create)
            {
                cell = new Cell();
                cells[key] = cell;
            }
            return cell;
        }

        private static int ColumnNumber(string letters)
        {
            int number = 0;
            foreach (char letter in letters)
            {
                number = number * 26 + (letter - 'A' + 1);
            }
            return number;
        }

        internal static string ColumnLetters(int column)
        {
            StringBuilder letters = new StringBuilder();
            for (; column > 0; column = (column - 1) / 26)
            {
                letters.Insert(0, (char)('A' + (column - 1) % 26));
            }
            return letters.ToString();
        }
    }

    internal class Cell
    {
        public object Value;
        public object NumberFormat = "General";
        public bool Bold;
    }

    public class Font
    {
        private readonly Range range;

        internal Font(Range range)
        {
            this.range = range;
        }

        public object Bold
        {
            // Gives the first cell's setting, where Excel returns null for a range with mixed
            // bold.
            get { return range.First(true).Bold; }
            set { range.ForEach(cell => cell.Bold = Convert.ToBoolean(value)); }
        }
    }

    public class Range
    {
        private readonly bool rows;

        internal Range(Worksheet worksheet, int row, int column, int lastRow, int lastColumn, bool rows = false)
        {
            Worksheet = worksheet;
            Row = row;
            Column = column;
            LastRow = lastRow;
            LastColumn = lastColumn;
            this.rows = rows;
        }

        public Worksheet Worksheet { get; private set; }

        public int Row { get; private set; }

        public int Column { get; private set; }

        internal int LastRow { get; private set; }

        internal int LastColumn { get; private set; }

        public Range Rows
        {
            get { return new Range(Worksheet, Row, Column, LastRow, LastColumn, true); }
        }

        public Font Font
        {
            get { return new Font(this); }
        }

        /// <summary>
        /// The value of a single cell; an array [row, column] from 1 for a larger range.
        /// </summary>
        public object Value2
        {
            get
            {
                if (Row == LastRow && Column == LastColumn)
                {
                    Cell cell = Worksheet.GetCell(Row, Column, false);
                    return cell == null ? null : cell.Value;
                }
                object[,] values = (object[,])Array.CreateInstance(typeof(object), new[] { LastRow - Row + 1, LastColumn - Column + 1 }, new[] { 1, 1 });
                for (int r = Row; r <= LastRow; r++)
                {
                    for (int c = Column; c <= LastColumn; c++)
                    {
                        Cell cell = Worksheet.GetCell(r, c, false);
                        values[r - Row + 1, c - Column + 1] = cell == null ? null : cell.Value;
                    }
                }
                return values;
            }
            set { ForEach(cell => cell.Value = value); }
        }

        public object NumberFormat
        {
            get { return First(false).NumberFormat; }
            set { ForEach(cell => cell.NumberFormat = value); }
        }

        /// <summary>
        /// The query table whose results cover this range's first cell.
        /// </summary>
        public QueryTable QueryTable
        {
            get
            {
                foreach (QueryTable table in Worksheet.QueryTables)
                {
                    Range result = table.ResultRange;
                    if (result != null && Row >= result.Row && Row <= result.LastRow && Column >= result.Column && Column <= result.LastColumn)
                    {
                        return table;
                    }
                }
                throw new COMException("Exception from HRESULT: 0x800A03EC");
            }
        }

        public string get_Address(object RowAbsolute, object ColumnAbsolute, XlReferenceStyle ReferenceStyle, object External, object RelativeTo)
        {
            // All arguments are ignored and the result is always absolute A1, such as "$B$2:$C$3",
            // while Excel follows the absolute flags, reference style and external option.
            string address = "$" + Worksheet.ColumnLetters(Column) + "$" + Row;
            if (Row != LastRow || Column != LastColumn)
            {
                address += ":$" + Worksheet.ColumnLetters(LastColumn) + "$" + LastRow;
            }
            return address;
        }

        /// <summary>
        /// On a range's Rows, that row; otherwise the cell at that row and column, from 1.
        /// </summary>
        public object get__Default(object RowIndex, object ColumnIndex)
        {
            int row = Row + Convert.ToInt32(RowIndex) - 1;
            if (rows)
            {
                return new Range(Worksheet, row, Column, row, LastColumn);
            }
            int column = Column + Convert.ToInt32(ColumnIndex) - 1;
            return new Range(Worksheet, row, column, row, column);
        }

        public object ClearContents()
        {
            ForEach(cell => cell.Value = null);
            return true;
        }

        public object AutoFilter(object Field, object Criteria1, XlAutoFilterOperator Operator, object Criteria2, object VisibleDropDown)
        {
            // Field, criteria and operator are ignored and no rows get hidden; the stub only
            // records the range, which Excel would filter.
            Worksheet.AutoFilterRange = this;
            return true;
        }

        public object Select()
        {
            Worksheet.Application.Select(this);
            return true;
        }

        internal Cell First(bool create)
        {
            return Worksheet.GetCell(Row, Column, create) ?? new Cell();
        }

        internal void ForEach(Action<Cell> action)
        {
            for (int r = Row; r <= LastRow; r++)
            {
                for (int c = Column; c <= LastColumn; c++)
                {
                    action(Worksheet.GetCell(r, c, true));
                }
            }
        }
    }
}
