/*
 * Resolves full paths of the add-in's files by concatenating the application-data folder with each
 * file name, recomputed on every read. No separator is inserted, so the folder value must end with
 * one for the paths to be valid.
 */
using Microsoft.Win32;

namespace Dortedex.Genius.GeniusExcel
{
	#region Files

	public class Files
	{
		public static string ExcelDnaXll
		{
			get
			{
				return Folders.ApplicationData_GeniusExcel + FileNames.ExcelDnaXll;
			}
		}
		
		/// <summary>
		/// The 64-bit counterparts live in the same folder and differ only in file name.
		/// </summary>
		public static string ExcelDnaXll64
		{
			get
			{
				return Folders.ApplicationData_GeniusExcel + FileNames.ExcelDnaXll64;
			}
		}
		
		public static string GeniusExcelError
		{
			get
			{
				return Folders.ApplicationData_GeniusExcel + FileNames.GeniusExcelError;
			}
		}
		
		public static string GeniusExcelDllConfig
		{
			get
			{
				return Folders.ApplicationData_GeniusExcel + FileNames.GeniusExcelDllConfig;
			}
		}
		
		public static string GeniusData
		{
			get
			{
				return Folders.ApplicationData_GeniusExcel + FileNames.GeniusData;
			}
		}

		public static string ExcelDna_Target
		{
			get
			{
				return Folders.ApplicationData_GeniusExcel + FileNames.ExcelDna;
			}
		}
		
		public static string ExcelDna_Target_64
		{
			get
			{
				return Folders.ApplicationData_GeniusExcel + FileNames.ExcelDna64;
			}
		}
		
		public static string SettingsFile
		{
			get
			{
				return Folders.ApplicationData_GeniusExcel + FileNames.SettingsFile;
			}
		}
		
	}
	#endregion
}
