// Stand-in for the installutil host (Mono's installutil.exe hands installers no Context, so their
// parameters never reach them). It does the host's part and no more: loads the assembly, and runs
// Install, Uninstall or Rollback on each of its [RunInstaller(true)] installers with a Context
// holding the /name=value parameters as given; a failed Install is rolled back.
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
            // Mono's InstallContext(logFile, args) turns values such as "1" into "true", so the
            // parameters are put in unchanged, named without the leading '/'.
            InstallContext context = new InstallContext();
            foreach (string parameter in args.Where(a => a.StartsWith("/") && a.Contains("=")))
            {
                int equals = parameter.IndexOf('=');
                context.Parameters[parameter.Substring(1, equals - 1)] = parameter.Substring(equals + 1);
            }
            Assembly assembly = Assembly.LoadFrom(args.Last());

            foreach (Type type in assembly.GetTypes().Where(t => typeof(Installer).IsAssignableFrom(t)))
            {
                RunInstallerAttribute run = (RunInstallerAttribute)Attribute.GetCustomAttribute(type, typeof(RunInstallerAttribute));
                if (run == null || !run.RunInstaller)
                {
                    continue;
                }

                Installer installer = (Installer)Activator.CreateInstance(type);
                installer.Context = context;
                IDictionary state = new Hashtable();
                if (action == "install")
                {
                    try
                    {
                        installer.Install(state);
                    }
                    catch (Exception ex)
                    {
                        // As installutil does: a failed install is rolled back, and the run fails.
                        Console.WriteLine(type.FullName + ": install failed, rolled back: " + ex.Message);
                        installer.Rollback(state);
                        return 1;
                    }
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
