// Stand-in for Excel as the add-in's host program: makes the Application stand-in, registers the
// function definitions (.dna) as Excel opens the add-in's .xll at its start, starts the add-in
// through ThisAddIn, passes the user's commands on, and shuts the add-in down.
//   ExcelHost [server URL USER PASSWORD] [=FORMULA ...] [query SERVICE OPERATION CELL] [edit CELL]
// "server" adds a Genius server and brings in its metadata (the add-in's server settings do that
// in Excel); a formula is evaluated and its value printed; "query" opens the query dialog for a
// new query of the operation at the cell of Sheet1, "edit" the dialog of the query at the cell,
// and the cells of Sheet1 are printed when the dialog closes.
using System;
using System.IO;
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
            RegisterFunctions(application);
            ThisAddIn addIn = new ThisAddIn(application);
            addIn.Startup();
            try
            {
                for (int i = 0; i < args.Length; i++)
                {
                    if (args[i] == "server")
                    {
                        AddServer(args[i + 1], args[i + 2], args[i + 3]);
                        RegisterFunctions(application);
                        i += 3;
                    }
                    else if (args[i].StartsWith("="))
                    {
                        Console.WriteLine(args[i] + " -> " + application.Evaluate(args[i]));
                    }
                    else if (args[i] == "query")
                    {
                        Select(application, args[i + 3]);
                        addIn.NewQuery(FindOperation(args[i + 1], args[i + 2]));
                        PrintCells(application);
                        i += 3;
                    }
                    else if (args[i] == "edit")
                    {
                        Select(application, args[i + 1]);
                        if (!addIn.EditQuery())
                        {
                            Console.WriteLine("No Genius query at " + args[i + 1]);
                        }
                        PrintCells(application);
                        i += 1;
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

        /// <summary>
        /// Loads the .dna beside the add-in's .xll. The installed add-in always has one, so a
        /// profile without one gets the definitions of its servers (none yet) written first.
        /// </summary>
        private static void RegisterFunctions(Application application)
        {
            string dna = global::GeniusExcel.Core.ExcelUtils.Is64BitExcel ? Files.ExcelDna_Target_64 : Files.ExcelDna_Target;
            if (!File.Exists(dna))
            {
                MetaDataManager.UpdateDna();
            }
            application.RegisterXLL(dna);
        }

        private static void Select(Application application, string cell)
        {
            ((Worksheet)application.ActiveWorkbook.Worksheets["Sheet1"]).get_Range(cell, Type.Missing).Select();
        }

        private static Operation FindOperation(string service, string operation)
        {
            foreach (Server server in MetaDataManager.Servers.Values)
            {
                Operation found = server.GetOperation(service, operation);
                if (found != null)
                {
                    return found;
                }
            }
            throw new InvalidOperationException("No operation " + service + "." + operation);
        }

        /// <summary>
        /// One line a row of Sheet1's used cells, tab between the values.
        /// </summary>
        private static void PrintCells(Application application)
        {
            Range used = ((Worksheet)application.ActiveWorkbook.Worksheets["Sheet1"]).UsedRange;
            Console.WriteLine("Sheet1!" + used.get_Address(Type.Missing, Type.Missing, XlReferenceStyle.xlA1, Type.Missing, Type.Missing) + ":");
            object value = used.Value2;
            object[,] values = value as object[,] ?? new object[,] { { value } };
            for (int r = values.GetLowerBound(0); r <= values.GetUpperBound(0); r++)
            {
                string[] row = new string[values.GetLength(1)];
                for (int c = 0; c < row.Length; c++)
                {
                    row[c] = Convert.ToString(values[r, values.GetLowerBound(1) + c]);
                }
                Console.WriteLine(string.Join("\t", row));
            }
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
