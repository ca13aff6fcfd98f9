/*
 * With "RO" as the first argument, waits until no EXCEL process is running, then deletes per-user
 * configuration under the roaming application data folder and two add-in files in Excel's XLSTART
 * folder. The second argument decides whether server connection settings go too. Progress lines
 * collect in a shared StringBuilder log.
 */
using System;
using System.Text;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Threading;
using System.Diagnostics;

namespace ReConfiguration
{
	class Program
	{
		static void Main( string[] args )
		{
			StringBuilder log = new StringBuilder();

			if ( args.Length < 1 )
				throw new ArgumentOutOfRangeException( "Missing arguments, start with RO to remove old configuration!" );

			log.AppendFormat( "Starting Re Configuration {0}: ", args[0], Environment.NewLine );
			switch ( args[0] )
			{
				case "RO":
					// Excel is awaited before the second argument is checked, so a missing flag
					// only throws after Excel has closed.
					WaitForExcelToClose( log );
					if ( args.Length < 2 )
						throw new ArgumentOutOfRangeException( "Missing arguments, start with RO to remove old configuration!" );

					// bool.Parse takes "true" or "false" in any letter case; any other text throws
					// FormatException.
					bool removeServerSettings = bool.Parse( args[1] );
					log.AppendFormat( "Remove server settings: {0}{1}", removeServerSettings,  Environment.NewLine);
					RemoveOldConfiguration( removeServerSettings, log );
					break;
			}
		}

		static void WaitForExcelToClose( StringBuilder log )
		{
			Console.WriteLine( "Waiting for all instances of Excel to close!" );

			log.Append("Waiting for all instances of Excel to close!");
			// Polls once a second with no timeout, so this blocks for as long as any Excel process
			// exists.
			while ( HasMoreThanZeroInstanceRunning( "EXCEL" ) )
				Thread.Sleep(1000);
		}


		public static bool HasMoreThanZeroInstanceRunning( string processName )
		{
			try
			{
				return ( Process.GetProcessesByName(processName).Length > 0 );
			}
			catch
			{
				// A failed process lookup counts as Excel still running, so the wait goes on.
				return true;
			}
		}


		private static void RemoveOldConfiguration( bool removeServerSettings, StringBuilder log )
		{
			string sUserDirectory = Environment.GetFolderPath( Environment.SpecialFolder.ApplicationData );

			DirectoryInfo dir = new DirectoryInfo( Path.Combine( sUserDirectory, @"LanvaRix\Genius" ) );
			if ( dir.Exists )
			{
				log.Append("Deleting " + dir.FullName + Environment.NewLine);
				// Recursive delete removes all files and subdirectories.
				dir.Delete( true );
			}

			dir = new DirectoryInfo( Path.Combine( sUserDirectory, @"Dortedex\GeniusExcel" ) );
			if ( dir.Exists )
			{
				if ( removeServerSettings )
				{ 
					log.Append("Deleting " + dir.FullName + Environment.NewLine);
					dir.Delete(true);
				}
				else
				{ 
					// only delete non server connection setting configuration files
					foreach ( FileInfo fi in dir.GetFiles() )
					{
						// The name is lowercased first, so "GeniusData.ini" is kept as well.
						if ( !fi.Name.ToLower().StartsWith("geniusdata." ) )
						{ 
							log.Append("Deleting " + fi.FullName + Environment.NewLine);
							fi.Delete();
						}
					}
				}
			}

			// remove add-in
			FileInfo file = new FileInfo( Path.Combine( sUserDirectory, @"Microsoft\Excel\XLSTART\GeniusExcelAddin.xla" ) );
			if ( file.Exists )
			{
				log.Append("Deleting " + file.FullName + Environment.NewLine);
				file.Delete();
			}
			// Each add-in file is checked and deleted on its own, so either may be missing.
			file = new FileInfo( Path.Combine( sUserDirectory, @"Microsoft\Excel\XLSTART\Genius3.xla" ) );
			if ( file.Exists )
			{
				log.Append("Deleting " + file.FullName + Environment.NewLine);
				file.Delete();
			}
		}
	}
}
