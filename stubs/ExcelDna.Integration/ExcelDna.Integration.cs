// Stand-in for Excel-DNA, the host of the worksheet functions (not served by the package
// registry here): the types the functions and the generated .dna use, and the host's part,
// which loads a .dna file, compiles its C# project against its references, and calls a
// function by its Excel name.
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Microsoft.CSharp;

namespace ExcelDna.Integration
{
    /// <summary>
    /// Excel's error values, with the numbers Excel gives them.
    /// </summary>
    public enum ExcelError
    {
        ExcelErrorNull = 0,
        ExcelErrorDiv0 = 7,
        ExcelErrorValue = 15,
        ExcelErrorRef = 23,
        ExcelErrorName = 29,
        ExcelErrorNum = 36,
        ExcelErrorNA = 42,
        ExcelErrorGettingData = 43
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class ExcelFunctionAttribute : Attribute
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public bool IsThreadSafe { get; set; }
        public string HelpTopic { get; set; }
    }

    [AttributeUsage(AttributeTargets.Parameter)]
    public class ExcelArgumentAttribute : Attribute
    {
        public string Name { get; set; }
        public string Description { get; set; }
    }

    /// <summary>
    /// The functions of one loaded .dna file.
    /// </summary>
    public class DnaLibrary
    {
        private readonly Dictionary<string, MethodInfo> functions = new Dictionary<string, MethodInfo>(StringComparer.OrdinalIgnoreCase);

        public string Name { get; private set; }

        public IEnumerable<string> FunctionNames
        {
            get { return functions.Keys; }
        }

        /// <summary>
        /// Compiles the file's C# project. A reference is taken from the loaded assembly of that
        /// name, else from the .dna file's folder, else from the host's folder.
        /// </summary>
        public static DnaLibrary Load(string dnaFile)
        {
            XElement library = XElement.Load(dnaFile);
            XElement project = library.Element("Project");
            if ((string)project.Attribute("Language") != "CS")
            {
                throw new NotSupportedException("Only C# projects are compiled.");
            }

            CompilerParameters parameters = new CompilerParameters { GenerateInMemory = true };
            parameters.ReferencedAssemblies.Add("System.dll");
            parameters.ReferencedAssemblies.Add(typeof(DnaLibrary).Assembly.Location);
            foreach (XElement reference in project.Elements("Reference"))
            {
                parameters.ReferencedAssemblies.Add(ResolveReference((string)reference.Attribute("AssemblyPath"), Path.GetDirectoryName(Path.GetFullPath(dnaFile))));
            }

            CompilerResults results;
            using (CSharpCodeProvider provider = new CSharpCodeProvider())
            {
                results = provider.CompileAssemblyFromSource(parameters, project.Value);
            }
            if (results.Errors.HasErrors)
            {
                throw new InvalidOperationException("The .dna project does not compile: " + string.Join(Environment.NewLine, results.Errors.Cast<CompilerError>().Where(e => !e.IsWarning)));
            }

            DnaLibrary loaded = new DnaLibrary { Name = (string)library.Attribute("Name") };
            foreach (MethodInfo method in results.CompiledAssembly.GetTypes().SelectMany(t => t.GetMethods(BindingFlags.Public | BindingFlags.Static)))
            {
                ExcelFunctionAttribute function = method.GetCustomAttribute<ExcelFunctionAttribute>();
                if (function != null)
                {
                    loaded.functions[function.Name ?? method.Name] = method;
                }
            }
            return loaded;
        }

        private static string ResolveReference(string assemblyPath, string dnaFolder)
        {
            string name = Path.GetFileNameWithoutExtension(assemblyPath);
            Assembly loaded = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == name);
            if (loaded != null)
            {
                return loaded.Location;
            }
            string besideDna = Path.Combine(dnaFolder, assemblyPath);
            return File.Exists(besideDna) ? besideDna : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, assemblyPath);
        }

        public bool HasFunction(string name)
        {
            return functions.ContainsKey(name);
        }

        /// <summary>
        /// Calls a function as Excel does: each argument is converted to the parameter's type, and
        /// a missing one is passed as null.
        /// </summary>
        public object Call(string name, params object[] arguments)
        {
            MethodInfo method;
            if (!functions.TryGetValue(name, out method))
            {
                return ExcelError.ExcelErrorName;
            }

            ParameterInfo[] parameters = method.GetParameters();
            object[] values = new object[parameters.Length];
            for (int i = 0; i < parameters.Length; i++)
            {
                object argument = i < arguments.Length ? arguments[i] : null;
                Type type = parameters[i].ParameterType;
                values[i] = argument == null || type == typeof(object) || type.IsInstanceOfType(argument)
                    ? argument
                    : Convert.ChangeType(argument, type, CultureInfo.InvariantCulture);
            }
            return method.Invoke(null, values);
        }
    }
}
