using System;
using System.Windows.Forms;
using GeniusExcel.Core.Logging;

namespace GeniusExcel.Controls
{
    /// <summary>
    /// Runs the macros of the worksheet function add-in through Excel.
    /// </summary>
    public class MacroHelper
    {
        /// <summary>
        /// A macro that fails is logged and shown to the user in a message.
        /// </summary>
        public static object CallMacro(string name, params object[] parameters)
        {
            try
            {
                return CallMacroNoMessage(name, parameters);
            }
            catch (Exception ex)
            {
                Logger.Error("Error calling " + name, ex);
                MessageBox.Show("Genius Excel could not run " + name + ": " + ex.Message, "Genius Excel");
                return null;
            }
        }

        /// <summary>
        /// A macro that fails throws to the caller.
        /// </summary>
        public static object CallMacroNoMessage(string name, params object[] parameters)
        {
            return Globals.ThisAddIn.Application.Run(name, parameters);
        }
    }
}
