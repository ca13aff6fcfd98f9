/*
 * Shows a string operation type as an image in a DataGridView column: the column installs the
 * custom cell as its template, and each cell stores a string but draws one of two shared resource
 * images.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using GeniusExcel.Properties;

namespace GeniusExcel.TaskPanes
{
    public class OperationTypeImageColumn : DataGridViewImageColumn
    {
        public OperationTypeImageColumn()
        {
            CellTemplate = new OperationTypeImageCell();
            // Stored values are strings, not images; the cell converts them to images only when
            // formatting.
            ValueType = typeof (string);
        }
    }

    public class OperationTypeImageCell : DataGridViewImageCell
    {
        private static Image functionImage = Resources.ImageFunction3;
        private static Image queryImage = Resources.Table2;

        public OperationTypeImageCell()
        {
            ValueType = typeof(string);
        }

        protected override object GetFormattedValue(object value, int rowIndex, ref DataGridViewCellStyle cellStyle, TypeConverter valueTypeConverter, TypeConverter formattedValueTypeConverter, DataGridViewDataErrorContexts context)
        {
            // Only an exact "Query" gets the table image; null or any other string falls through
            // to the function image.
            if (Object.Equals(value, "Query")) return queryImage;
            return functionImage;
        }

        public override object DefaultNewRowValue
        {
            // New rows start as "Function", so they show the function image.
            get { return "Function"; }
        }
    }
}
