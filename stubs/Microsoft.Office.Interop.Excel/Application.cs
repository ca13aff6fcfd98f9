// Stand-in for Excel, the add-in's host program: a plain in-memory workbook with only the members
// of the Excel object model that the add-in calls. Run calls the functions of the .dna files
// registered through the Excel-DNA stand-in.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using ExcelDna.Integration;

namespace Microsoft.Office.Interop.Excel
{
    public delegate void AppEvents_SheetSelectionChangeEventHandler(object Sh, Range Target);

    public class Application
    {
        private readonly List<DnaLibrary> libraries = new List<DnaLibrary>();

        public Application()
        {
            ActiveWorkbook = new Workbook(this);
            ActiveSheet = ActiveWorkbook.Worksheets["Sheet1"];
            ActiveCell = ((Worksheet)ActiveSheet).get_Range("A1", Type.Missing);
        }

        public event AppEvents_SheetSelectionChangeEventHandler SheetSelectionChange;

        public Workbook ActiveWorkbook { get; private set; }

        public object ActiveSheet { get; set; }

        public Range ActiveCell { get; private set; }

        internal void Select(Range range)
        {
            ActiveSheet = range.Worksheet;
            ActiveCell = range.Worksheet.Cell(range.Row, range.Column);
            if (SheetSelectionChange != null)
            {
                SheetSelectionChange(range.Worksheet, range);
            }
        }

        /// <summary>
        /// Loads an add-in's function definitions: here, a .dna file. The latest load answers
        /// first, as Excel reloads an add-in that is registered again.
        /// </summary>
        public bool RegisterXLL(string Filename)
        {
            libraries.Insert(0, DnaLibrary.Load(Filename));
            return true;
        }

        /// <summary>
        /// Runs a macro: a function of a registered add-in, by its name.
        /// </summary>
        public object Run(object Macro, params object[] Args)
        {
            string name = Convert.ToString(Macro);
            foreach (DnaLibrary library in libraries)
            {
                if (library.HasFunction(name))
                {
                    return library.Call(name, Args);
                }
            }
            throw new COMException("Cannot run the macro '" + name + "'. The macro may not be available in this workbook.");
        }

        /// <summary>
        /// Evaluates a formula that calls one function with numbers and "text" as arguments, such
        /// as =Divide(6,3).
        /// </summary>
        public object Evaluate(object Name)
        {
            Match call = Regex.Match(Convert.ToString(Name).Trim(), @"^=?\s*([A-Za-z_][A-Za-z0-9_.]*)\s*\((.*)\)$");
            if (!call.Success)
            {
                return ExcelError.ExcelErrorName;
            }
            List<object> arguments = new List<object>();
            foreach (Match argument in Regex.Matches(call.Groups[2].Value, @"\s*(""(?:[^""]|"""")*""|[^,]+)\s*(,|$)"))
            {
                string text = argument.Groups[1].Value.Trim();
                double number;
                if (text.StartsWith("\""))
                {
                    arguments.Add(text.Substring(1, text.Length - 2).Replace("\"\"", "\""));
                }
                else if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                {
                    arguments.Add(number);
                }
                else
                {
                    arguments.Add(text);
                }
            }
            try
            {
                return Run(call.Groups[1].Value, arguments.ToArray());
            }
            catch (COMException)
            {
                return ExcelError.ExcelErrorName;
            }
        }
    }

    public class Workbook
    {
        public Workbook(Application application)
        {
            Worksheets = new Sheets();
            Worksheets.Add(new Worksheet(application, "Sheet1"));
        }

        public Sheets Worksheets { get; private set; }
    }

    public class Sheets
    {
        private readonly List<Worksheet> sheets = new List<Worksheet>();

        /// <summary>
        /// A sheet by its name, or by its 1-based position.
        /// </summary>
        public object this[object Index]
        {
            get { return Index is int ? sheets[(int)Index - 1] : sheets.Find(s => s.Name == Convert.ToString(Index)); }
        }

        internal Worksheet Add(Worksheet sheet)
        {
            sheets.Add(sheet);
            return sheet;
        }
    }
}
