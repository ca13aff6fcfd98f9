/*
 * Holds fixed names for the add-in's assembly, data, configuration, error, settings and help
 * files, plus the Excel-DNA .dna and .xll files in plain and 64 forms.
 */
namespace Dortedex.Genius.GeniusExcel
{
    public class FileNames
    {
        public const string GeniusExcelDLL = "Dortedex.Genius.GeniusExcel.dll";
        public const string GeniusData = "GeniusData.xml";
        public const string GeniusExcelDllConfig = "GeniusExcel.dll.config";
        public const string GeniusExcelError = "GeniusExcelError.txt";
        public const string ExcelDna = "GeniusFunctions.dna";
        public const string ExcelDna64 = "GeniusFunctions64.dna";
        public const string ExcelDnaXll = "GeniusFunctions.xll";
        public const string ExcelDnaXll64 = "GeniusFunctions64.xll";
        public const string SettingsFile = "GeniusSettings.xml";
        /// <summary>
        /// This value is more than a file name: a "!100" suffix follows the .chm name.
        /// </summary>
        public const string HelpFile = "GeniusHelp.chm!100";
    }
}
