// Stand-in for Excel as the add-in's host program: makes the Application stand-in, starts the
// add-in through ThisAddIn, registers the generated function definitions (.dna) as Excel
// registers the add-in's .xll, passes the user's commands on, and shuts the add-in down.
//   ExcelHost [server URL USER PASSWORD] [=FORMULA ...]
// "server" adds a Genius server and brings in its metadata (the add-in's server settings do that
// in Excel); a formula is evaluated and its value printed.
using System;
using Dortedex.Genius.GeniusExcel;
using GeniusExcel;
using Microsoft.Office.Interop.Excel;

namespace ExcelHost
{
    public class Program
    {
        [STAThread]
        public static int Main(string[] args)
        {
            Application application = new Application();
            ThisAddIn addIn = new ThisAddIn(application);
            addIn.Startup();
            bool registered = false;
            try
            {
                for (int i = 0; i < args.Length; i++)
                {
                    if (args[i] == "server")
                    {
                        AddServer(args[i + 1], args[i + 2], args[i + 3]);
                        i += 3;
                    }
                    else if (args[i].StartsWith("="))
                    {
                        if (!registered)
                        {
                            application.RegisterXLL(global::GeniusExcel.Core.ExcelUtils.Is64BitExcel ? Files.ExcelDna_Target_64 : Files.ExcelDna_Target);
                            registered = true;
                        }
                        Console.WriteLine(args[i] + " -> " + application.Evaluate(args[i]));
                    }
                    else
                    {
                        Console.Error.WriteLine("Unknown command: " + args[i]);
                        return 1;
                    }
                }
            }
            finally
            {
                addIn.Shutdown();
            }
            return 0;
        }

        private static void AddServer(string address, string userName, string password)
        {
            string url = ServerUrlUtility.ProcessUrl(address);
            ServerInfo info = ServerInfoAgent.GetServerInfo(url);
            if (!info.Valid)
            {
                throw new InvalidOperationException("No Genius server at " + address + ": " + info.ErrorMessage);
            }
            Server server = new Server { Enabled = true, Url1 = url, Url2 = string.Empty, Name = info.Name, Namespace = info.Namespace, Description = info.Description, Username = userName, Password = password };
            MetaDataManager.SaveServer(server);
            UpdateManager manager = new UpdateManager(server);
            manager.Update();
            Console.WriteLine(manager.UpdateFailed ? manager.Report : "Server " + server.Name + " updated.");
        }
    }
}
