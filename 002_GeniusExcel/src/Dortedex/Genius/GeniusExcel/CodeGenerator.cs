/*
 * Produces the text of an Excel-DNA .dna file: a DnaLibrary element holding a C# project inside
 * CDATA, whose GeniusFunctions class Excel-DNA compiles when it loads the add-in. Generate writes
 * the fixed header, a date-serial helper and six internal-use worksheet functions. It then walks
 * the enabled servers, their services and their operations, and calls CreateFunction to append one
 * wrapper method for each qualifying operation. Every generated method catches exceptions, writes
 * them to Debug output and returns Excel's #VALUE! error. Names, types and descriptions pass
 * through the sanitizing and escaping helpers before being spliced in, so quotes, backslashes and
 * '>' do not break the generated source or the CDATA section.
 */
using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using GeniusExcel.Core;
using System.Collections.Specialized;
using System.Collections.Generic;

namespace Dortedex.Genius.GeniusExcel
{
	/// <summary>
	/// Builds the Excel-DNA .dna file: a C# project in CDATA whose class exposes one worksheet
	/// function per enabled Function operation, plus internal helpers.
	/// </summary>
	public class CodeGenerator
	{
		/// <summary>
		/// Only the dictionary's Values are read, in enumeration order, and that order decides
		/// which of two colliding operations keeps the bare name.
		/// </summary>
		public static string Generate(Dictionary<string, Server> servers) 
		{
			// Holds the lowercased names of operation wrappers already emitted, so collisions are
			// found regardless of case; the fixed helper names are not recorded here.
			StringCollection functionNames = new StringCollection();
			
			StringBuilder builder = new StringBuilder();
			builder.Append("<DnaLibrary Name=\"Genius Excel Addin\" RuntimeVersion=\"v4.0\">" + Environment.NewLine);
			builder.Append("<Project Language=\"CS\">" + Environment.NewLine);
			builder.AppendLine(@"<Reference AssemblyPath=""GeniusExcel.Functions.dll""/>");
			builder.AppendLine(@"<![CDATA[" + Environment.NewLine);
			builder.AppendLine("using System;");
            builder.AppendLine("using GeniusExcel.Functions;");
            builder.AppendLine("using ExcelDna.Integration;");
            builder.AppendLine("public class GeniusFunctions{");

            // Converts an Excel date serial by counting days from 1 January 1900: serial 61 gives
            // 1900-01-01 plus 59 days, which is 1 March 1900, matching Excel for serials from 61
            // up. A fractional serial keeps its time of day because AddDays takes a double.
            builder.AppendLine("public static DateTime DateSerialToDate(object value)");
            builder.AppendLine("{");
            builder.AppendLine("  double dVal = Convert.ToDouble(value);");
            builder.AppendLine("  DateTime dt = new DateTime(1900, 1, 1);");
            builder.AppendLine("  return dt.AddDays(dVal - 2);");
            builder.AppendLine("}");
            // The six helpers are emitted before any operation wrapper and sit outside the
            // functionNames collision check.
            builder.AppendLine(GenerateSetHideErrors());
            builder.AppendLine();
            builder.AppendLine(GenerateClearFunctions());
            builder.AppendLine();
            builder.AppendLine(GenerateChangeCacheDuration());
            builder.AppendLine();
            builder.AppendLine(GenerateSaveGeniusLogs());
            builder.AppendLine();
            builder.AppendLine(GenerateSetLogOperationCalls());
            builder.AppendLine();
            builder.AppendLine(GenerateShutDownFunctions());
            builder.AppendLine();

			
			foreach (Server server in servers.Values) 
			{
				if (server.Enabled)
				{
					foreach (Service service in server.Services.Values)
					{
						foreach (Operation operation in service.Operations.Values) 
						{
							// Only Function operations with a non-void return type become functions.
							if (operation.OperationType == OperationType.Function && 
							    operation.DataType.ToLower().IndexOf("void") == -1)
							{
								string operationName = ReplaceSpacesWithUnderline(operation.Name);
								
								// Up to three names are tried: the bare name, then the name with
								// the service name appended, then the name with the server name
								// appended, reduced to ASCII letters and digits. For example, 'Get
								// Price' in services 'Quotes' and 'Rates' gives Get_Price and
								// Get_Price_Rates; a third one in server 'Srv-2', service 'Rates',
								// gives Get_Price_Rates_Srv2.
								if(functionNames.Contains(operationName.ToLower())) 
								{
									operationName = ReplaceSpacesWithUnderline(operationName + "_" + service.Name);
								}
								
								if(functionNames.Contains(operationName.ToLower())) 
								{
									operationName = operationName + "_" + Regex.Replace(server.Name, "[^A-Za-z0-9]", string.Empty);
								}
								
								if(functionNames.Contains(operationName.ToLower()))
								{
									// An operation whose name is still taken after both suffixes
									// gets no worksheet function at all.
									continue;
								}
								
								functionNames.Add(operationName.ToLower());

								// The generated call identifies its target by server.Namespace,
								// service.Name and the unmodified operation.Name, so Excel sees
								// the possibly suffixed name while Executor still receives the
								// original one.
								builder.Append(CreateFunction
                               (server.Namespace
                                , service.Name
                                , operationName
                                , operation));
								
								builder.Append(Environment.NewLine);
							}
						}
					}
				}
			}
			
			builder.Append("}" + Environment.NewLine);
			builder.Append("]]>" + Environment.NewLine);
			builder.Append("</Project>" + Environment.NewLine);
			builder.Append("</DnaLibrary>" + Environment.NewLine);

			//layout and return XML
			StringBuilder sb = new StringBuilder();
			using (StringWriter sw = new StringWriter(sb)) 
			{
				// WriteRaw passes the assembled markup through without escaping it, so the
				// returned string is the builder's text.
				XmlTextWriter writer = new XmlTextWriter(sw);
				writer.WriteRaw(builder.ToString());
			}
			
			return sb.ToString();
		}
		
        /// <summary>
        /// All six arguments stay strings and go to Executor.ChangeCacheDuration unparsed; the
        /// worksheet call returns 1 on success and #VALUE! if Executor throws.
        /// </summary>
        private static string GenerateChangeCacheDuration()
        {
            string result = @"[ExcelFunction(Name = ""ChangeCacheDuration"", Description = ""Internal Use"")]" + Environment.NewLine +
                "public static object ChangeCacheDuration(string serverId, string serviceId, string operationId, string duration, string expirationTime, string cachePastDatesOnly)\n" +
            "{\n" +
                "\ttry\n" +
                "\t{\n" +
                    "\t\tExecutor.ChangeCacheDuration(serverId, serviceId, operationId, duration, expirationTime, cachePastDatesOnly);\n" +
                    "\t\treturn 1;\n" +
                "\t}\n" +
                "\tcatch (Exception ex)\n" +
                "\t{\n" +
                "\t\tSystem.Diagnostics.Debug.WriteLine(ex.ToString());\n" +
                "\t\treturn ExcelDna.Integration.ExcelError.ExcelErrorValue;\n" +
                "\t}\n" +
            "}";
            
            return result;
        }

		private static string GenerateClearFunctions()
		{
			string result = @"[ExcelFunction(Name = ""ClearGeniusFunctions"", Description = ""Internal Use"")]" + Environment.NewLine +
				            "public static object ClearGeniusFunctions()\n" +
				            "{\n" +
				            "\ttry\n" +
				            "\t{\n" +
				            "\t\tExecutor.ClearFunctionCache();\n" +
				            "\t\treturn 1;\n" +
				            "\t}\n" +
				            "\tcatch (Exception ex)\n" +
				            "\t{\n" +
				            "\t\tSystem.Diagnostics.Debug.WriteLine(ex.ToString());\n" +
				            "\t\treturn ExcelDna.Integration.ExcelError.ExcelErrorValue;\n" +
				            "\t}\n" +
				            "}";
			
			return result;
		}
        /// <summary>
        /// bool.Parse accepts only 'true' or 'false' in any letter case; any other text, such as
        /// '1', throws inside the try, so the call returns #VALUE! and Executor.SetHideErrors is
        /// not reached.
        /// </summary>
        private static string GenerateSetHideErrors()
        {
            string result = @"[ExcelFunction(Name = ""SetHideErrors"", Description = ""Internal Use"")]" + Environment.NewLine +
                            "public static object SetHideErrors(string hideErrors)\n" +
                            "{\n" +
                            "\ttry\n" +
                            "\t{\n" +
                            "\t\tExecutor.SetHideErrors(bool.Parse(hideErrors));\n" +
                            "\t\treturn 1;\n" +
                            "\t}\n" +
                            "\tcatch (Exception ex)\n" +
                            "\t{\n" +
                            "\t\tSystem.Diagnostics.Debug.WriteLine(ex.ToString());\n" +
                            "\t\treturn ExcelDna.Integration.ExcelError.ExcelErrorValue;\n" +
                            "\t}\n" +
                            "}";
            
            return result;
        }


        private static string GenerateSaveGeniusLogs()
        {
            string result = @"[ExcelFunction(Name = ""SaveGeniusLogs"", Description = ""Internal Use"")]" + Environment.NewLine +
                            "public static object SaveGeniusLogs()\n" +
                            "{\n" +
                            "\ttry\n" +
                            "\t{\n" +
                            "\t\tExecutor.SaveGeniusLogs();\n" +
                            "\t\treturn 1;\n" +
                            "\t}\n" +
                            "\tcatch (Exception ex)\n" +
                            "\t{\n" +
                            "\t\tSystem.Diagnostics.Debug.WriteLine(ex.ToString());\n" +
                            "\t\treturn ExcelDna.Integration.ExcelError.ExcelErrorValue;\n" +
                            "\t}\n" +
                            "}";

            return result;
        }

        private static string GenerateShutDownFunctions()
        {
            string result = @"[ExcelFunction(Name = ""ShutDownFunctions"", Description = ""Internal Use"")]" + Environment.NewLine +
                            "public static object ShutDownFunctions()\n" +
                            "{\n" +
                            "\ttry\n" +
                            "\t{\n" +
                            "\t\tExecutor.ShutDownFunctions();\n" +
                            "\t\treturn 1;\n" +
                            "\t}\n" +
                            "\tcatch (Exception ex)\n" +
                            "\t{\n" +
                            "\t\tSystem.Diagnostics.Debug.WriteLine(ex.ToString());\n" +
                            "\t\treturn ExcelDna.Integration.ExcelError.ExcelErrorValue;\n" +
                            "\t}\n" +
                            "}";

            return result;
        }

        /// <summary>
        /// Uses the same text-to-bool rule as SetHideErrors; the extra tabs only change the layout
        /// of the generated source.
        /// </summary>
        private static string GenerateSetLogOperationCalls()
        {
            string result = @"[ExcelFunction(Name = ""SetLogOperationCalls"", Description = ""Internal Use"")]" + Environment.NewLine +
                            "public static object SetLogOperationCalls(string logCalls)\n" +
                            "\t{\n" +
                            "\t\ttry\n" +
                            "\t\t{\n" +
                            "\t\t\tExecutor.SetLogOperationCalls(bool.Parse(logCalls));\n" +
                            "\t\t\treturn 1;\n" +
                            "\t\t}\n" +
                            "\t\tcatch (Exception ex)\n" +
                            "\t\t{\n" +
                            "\t\t\tSystem.Diagnostics.Debug.WriteLine(ex.ToString());\n" +
                            "\t\t\treturn ExcelDna.Integration.ExcelError.ExcelErrorValue;\n" +
                            "\t\t}\n" +
                            "\t}";

            return result;
        }

		private static string EncodeDescription(string s)
		{
            // Replace any smart quotes with ASCII quotes.  Note that this is only required for the description.
            string temp = s.Replace('“', '"').Replace('”', '"').Replace(Environment.NewLine, " ");
            temp = temp.Replace(Environment.NewLine, " ");
            // CRLF is replaced before a lone LF, so a Windows line break becomes one space rather
            // than two.
            temp = temp.Replace("\r\n", " ");
            temp = temp.Replace("\n", " ");
            temp = temp.Trim();
            
            //hack: сделано, потому что 255 - максимальное разрешенное описания параметра
            //см. ограничения в Excel
            if (temp.Length > 255)
            {
            	temp = temp.Substring(0, 255);
            }
            
			return EscapeStringLiteral(temp);
		}
		
		private static string EscapeStringLiteral(string s)
		{
			StringBuilder sb = new StringBuilder(s.Length);
			foreach (char c in s)
			{
				if (c == '\\')
				{
					sb.Append("\\\\");
				}
				else if (c == '"')
				{
					sb.Append("\\\"");
				}
				else if (c == '>' || c < ' ' || c == '\u0085' || c == '\u2028' || c == '\u2029')
				{
					sb.Append("\\u").Append(((int)c).ToString("X4"));
				}
				else
				{
					sb.Append(c);
				}
			}
			return sb.ToString();
		}
		
		/// <summary>
		/// Keeps only letters, digits, '_', '.', '[', ']' and ',' and drops everything else, so
		/// 'System.Int32[ ]' becomes 'System.Int32[]'.
		/// </summary>
		private static string TypeName(string dataType)
		{
			StringBuilder sb = new StringBuilder(dataType.Length);
			foreach (char c in dataType)
			{
				if (char.IsLetterOrDigit(c) || c == '_' || c == '.' || c == '[' || c == ']' || c == ',')
				{
					sb.Append(c);
				}
			}
			return sb.ToString();
		}
		
        /// <summary>
        /// Every character that is not a letter, digit or underscore becomes '_', so 'Price-EUR
        /// (mid)' gives 'Price_EUR__mid_'. Length is preserved and applying it twice changes
        /// nothing.
        /// </summary>
        private static string ReplaceSpacesWithUnderline(string token)
        {
        	StringBuilder sb = new StringBuilder(token.Length);
        	foreach (char c in token)
        	{
        		sb.Append(char.IsLetterOrDigit(c) || c == '_' ? c : '_');
        	}
        	return sb.ToString();
        }
		
		/// <summary>
		/// Builds one wrapper method: the attribute, a parameter list in InputParameters order, and
		/// a try block that converts date parameters to locals and returns Executor.Execute. The
		/// server argument is the server's namespace, as Generate passes it.
		/// </summary>
		private static string CreateFunction(string server, string service, string operationName, Operation operation)
		{
			StringBuilder codeB = new StringBuilder();
			
			// Generate has already cleaned the name, so this leaves it identical to the entry
			// recorded in functionNames.
			operationName = ReplaceSpacesWithUnderline(operationName);
			
            string helpTopic = FileNames.HelpFile;

            // The two attributes differ only by IsThreadSafe=true, which lets Excel call the
            // function from several calculation threads.
            if (Settings.UseMultithreadedFunctions)
            {
                codeB.Append(@"[ExcelFunction(Name=""" + operationName + @""", Description=""" + EncodeDescription(operation.Description) + @""", IsThreadSafe=true, HelpTopic=""" + helpTopic + @""")]" + Environment.NewLine);
            }
            else
            {
                codeB.Append(@"[ExcelFunction(Name=""" + operationName + @""", Description=""" + EncodeDescription(operation.Description) + @""", HelpTopic=""" + helpTopic + @""")]" + Environment.NewLine);
            }
			codeB.Append("public static object " + operationName + "(");
			
			if (operation.InputParameters.Count > 0) 
			{
				int counter = 0;
				foreach (InputParameter ip in operation.InputParameters.Values) 
				{
					counter++;
					
					// Date parameters are declared as System.Object because the worksheet may pass
					// a serial number, text or another value; the body converts them.
					if (ip.DataType == "System.DateTime")
					{
						codeB.Append(@"[ExcelArgument(Description=""" + EncodeDescription(ip.Description) + @""", Name=""" + ReplaceSpacesWithUnderline(ip.Name) + @""")] System.Object " + ReplaceSpacesWithUnderline(ip.Name));
					}
					else
					{
						codeB.Append(@"[ExcelArgument(Description=""" + EncodeDescription(ip.Description) + @""", Name=""" + ReplaceSpacesWithUnderline(ip.Name) + @""")] " + TypeName(ip.DataType) + " " + ReplaceSpacesWithUnderline(ip.Name));
					}
					if (counter < operation.InputParameters.Count) 
					{
						codeB.Append(", ");
					}
				}
			}
			
			codeB.Append(")" + Environment.NewLine);
			codeB.Append("{" + Environment.NewLine);
			
			codeB.AppendFormat("try{0}{1}{0}", Environment.NewLine, "{");
			
			if (operation.InputParameters.Count > 0)
			{
				// cnt numbers only the date parameters and must advance exactly like localCnt
				// below, so the declared locals match the names passed to Execute. For example,
				// 'Start Date' and 'End Date' give dtStart_Date0 and dtEnd_Date1.
				int cnt = 0;
				
				foreach (InputParameter ip in operation.InputParameters.Values) 
				{
					if (ip.DataType == "System.DateTime")
					{
						string gname = ReplaceSpacesWithUnderline(ip.Name);
						
						codeB.AppendFormat("\t{1} dt{2}{3};{0}", Environment.NewLine, ip.DataType, gname, cnt);
						
						// The runtime type picks the conversion: a double is treated as an Excel
						// serial, a string is parsed, and anything else is cast, which throws for
						// non-dates and ends in #VALUE!.
						codeB.AppendFormat("\tif({0}.GetType() == typeof(double)){1}", gname, Environment.NewLine);
						codeB.AppendLine("\t{");
						// cnt distinguishes between variables named dt{2}
						codeB.AppendFormat("\t\tdt{1}{2} = DateSerialToDate({1});{3}", ip.DataType, gname, cnt, Environment.NewLine);
						codeB.AppendLine("\t}");
						
						codeB.AppendFormat("\telse if({0}.GetType() == typeof(string)){1}", gname, Environment.NewLine);
						codeB.AppendLine("\t{");
						// A string that fails to parse throws, and the generated catch gives #VALUE!.
						codeB.AppendFormat("\t\tdt{1}{2} = DateTime.Parse({1}.ToString());{0}", Environment.NewLine, gname, cnt);
						codeB.AppendLine("\t}");
			
						codeB.AppendLine("\telse");
						codeB.AppendLine("\t{");
						codeB.AppendFormat("\t\tdt{1}{2} = (DateTime){1};{0}", Environment.NewLine, gname, cnt);
						codeB.AppendLine("\t}");
						
						cnt++;
					}
				}
			}
			
			
			// Execute receives the escaped names as string literals, followed by an object array
			// of arguments, or null when there are no parameters.
			codeB.Append("\treturn Executor.Execute(\"" + EscapeStringLiteral(server) + "\", \"" + EscapeStringLiteral(service) + "\", \"" + EscapeStringLiteral(operation.Name) + "\", ");
			
			int localCnt = 0;
			
			if (operation.InputParameters.Count > 0) 
			{
				codeB.Append("new object[]{");
				int inputParamCounter = 0;
				foreach (InputParameter ip in operation.InputParameters.Values) 
				{
					inputParamCounter++;
					
					if (ip.DataType == "System.DateTime") 
					{
						codeB.AppendFormat("dt{0}{1}", ReplaceSpacesWithUnderline(ip.Name), localCnt);
						localCnt++;
					}
					else
					{
						codeB.Append(ReplaceSpacesWithUnderline(ip.Name));
					}
					
					if (inputParamCounter < operation.InputParameters.Count) 
					{
						codeB.Append(", ");
					}
				}
				codeB.Append("}");
			}
			else
			{
				codeB.Append("null");
			}
			
			codeB.AppendLine(");");
			codeB.AppendLine("}");
			
			// Any exception from a date conversion or from Execute is written to Debug output, and
			// the cell shows #VALUE!.
			string catchPart = "catch(Exception ex)\n" +
			                   "\t{\n" +
			                   "\t\tSystem.Diagnostics.Debug.WriteLine(ex.ToString());\n" +
			                   "\t\treturn ExcelDna.Integration.ExcelError.ExcelErrorValue;\n" +
			                   "}";

			codeB.AppendLine(catchPart);
			
			codeB.AppendLine("}");
			
			return codeB.ToString();
		}
	}
}
