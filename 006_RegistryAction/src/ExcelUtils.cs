using Microsoft.Win32;

namespace RegistryAction
{
    public class ExcelUtils
    {
        /// <summary>
        /// Whether that Office version (such as "16.0") is installed as 64-bit, as Office records
        /// it in the Bitness value of its Outlook key. An unknown version gives false.
        /// </summary>
        public static bool Is64Bit(string version)
        {
            if (string.IsNullOrEmpty(version))
            {
                return false;
            }

            using (RegistryKey machine = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
            using (RegistryKey outlook = machine.OpenSubKey(@"Software\Microsoft\Office\" + version + @"\Outlook"))
            {
                return outlook != null && "x64".Equals(outlook.GetValue("Bitness"));
            }
        }
    }
}
