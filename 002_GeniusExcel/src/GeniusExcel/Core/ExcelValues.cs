namespace GeniusExcel.Core
{
    /// <summary>
    ///  Values to use when setting cells to certain values. 
    /// </summary>
    public class ExcelValues
    {
        /// <summary>
        /// Use for when no values are returned or null.
        /// </summary>
        public const string NULLVALUE = "#NV#";
    }
}
