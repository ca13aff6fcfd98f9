using System;
using Microsoft.Office.Interop.Excel;

namespace GeniusExcel.Code
{
    /// <summary>
    /// Cell addresses and selection in the workbook, for the query dialog. Addresses look like
    /// "Sheet1!$B$2", or "B2" on the active sheet.
    /// </summary>
    public class QueryManager
    {
        public event Action<string> ActiveCellChanged;

        public QueryManager()
        {
            Application.SheetSelectionChange += (sheet, target) =>
            {
                if (ActiveCellChanged != null)
                {
                    ActiveCellChanged(AddressOf(target));
                }
            };
        }

        private static Application Application
        {
            get { return Globals.ThisAddIn.Application; }
        }

        public string ActiveCellAddressString
        {
            get { return Application.ActiveCell == null ? string.Empty : AddressOf(Application.ActiveCell); }
        }

        public bool IsExcelAddress(string text)
        {
            return GetRange(text) != null;
        }

        public bool IsCellAddress(string text)
        {
            Range range = GetRange(text);
            return range != null && !range.get_Address(Type.Missing, Type.Missing, XlReferenceStyle.xlA1, Type.Missing, Type.Missing).Contains(":");
        }

        /// <summary>
        /// The same rule as the query dialog's: a number in a cell whose format shows a year, or
        /// a month and a day.
        /// </summary>
        public bool IsExcelCellWithDateValue(string text)
        {
            Range range = IsCellAddress(text) ? GetRange(text) : null;
            if (range == null || !(range.Value2 is double))
            {
                return false;
            }
            string numberFormat = Convert.ToString(range.NumberFormat);
            return numberFormat.Contains("yy") || (numberFormat.Contains("m") && numberFormat.Contains("d"));
        }

        public void Select(string address)
        {
            Range range = GetRange(address);
            if (range != null)
            {
                range.Select();
            }
        }

        private static string AddressOf(Range range)
        {
            return range.Worksheet.Name + "!" + range.get_Address(Type.Missing, Type.Missing, XlReferenceStyle.xlA1, Type.Missing, Type.Missing);
        }

        /// <summary>
        /// Null when the text names no range of the workbook.
        /// </summary>
        private static Range GetRange(string text)
        {
            try
            {
                text = text.Trim();
                Worksheet worksheet = Application.ActiveSheet as Worksheet;
                if (text.Contains("!"))
                {
                    worksheet = Application.ActiveWorkbook.Worksheets[text.Substring(0, text.IndexOf("!")).Trim('\'')] as Worksheet;
                    text = text.Substring(text.IndexOf("!") + 1);
                }
                return worksheet.get_Range(text, Type.Missing);
            }
            catch
            {
                return null;
            }
        }
    }
}
