// Stand-in for the installutil host (Mono's installutil.exe hands installers no Context, so their
// parameters never reach them). It does the host's part and no more: loads the assembly, and runs
// Install, Uninstall or Rollback on each of its [RunInstaller(true)] installers with a Context
// holding the /name=value parameters.
using System;
using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;
using System.Linq;
using System.Reflection;

namespace InstallUtil
{
    public class Program
    {
        /// <summary>
        /// InstallUtil [/u | /rollback] [/name=value ...] ASSEMBLY
        /// </summary>
        public static int Main(string[] args)
        {
            string action = args.Contains("/u") ? "uninstall" : args.Contains("/rollback") ? "rollback" : "install";
            // Mono's InstallContext keeps a leading '/' in the parameter names, so it is taken off here.
            string[] parameters = args.Where(a => a.StartsWith("/") && a.Contains("=")).Select(a => a.Substring(1)).ToArray();
            Assembly assembly = Assembly.LoadFrom(args.Last());

            foreach (Type type in assembly.GetTypes().Where(t => typeof(Installer).IsAssignableFrom(t)))
            {
                RunInstallerAttribute run = (RunInstallerAttribute)Attribute.GetCustomAttribute(type, typeof(RunInstallerAttribute));
                if (run == null || !run.RunInstaller)
                {
                    continue;
                }

                Installer installer = (Installer)Activator.CreateInstance(type);
                installer.Context = new InstallContext(null, parameters);
                IDictionary state = new Hashtable();
                if (action == "install")
                {
                    installer.Install(state);
                }
                else if (action == "uninstall")
                {
                    installer.Uninstall(state);
                }
                else
                {
                    installer.Rollback(state);
                }
                Console.WriteLine(type.FullName + ": " + action + " done");
            }
            return 0;
        }
    }
}
