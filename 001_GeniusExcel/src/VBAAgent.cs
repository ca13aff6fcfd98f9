/*
 * Forwards logging, error-display, shutdown and cache settings to named workbook macros through
 * MacroHelper, passing flags and durations as ToString text. The methods are static, share no
 * state and need no call order; only SetLogOperationCalls and ShutDownFunctions catch and log
 * exceptions.
 */
using GeniusExcel;
using GeniusExcel.Controls;
using GeniusExcel.Core.Logging;
using Logger = GeniusExcel.Core.Logging.Logger;
using Dortedex.Genius.GeniusExcel;
using Microsoft.Office.Interop.Excel;
using System;

namespace GeniusExcel
{
    public class VBAAgent
    {
        static object missing = System.Reflection.Missing.Value;

        internal static void SaveLogs()
        {
            MacroHelper.CallMacroNoMessage("SaveGeniusLogs");
        }

        // Call this to set such that calls to remote
        // servers from operations are saved into local log files
        public static void SetLogOperationCalls(bool logCalls)
        {
            try
            {
                // The flag reaches the macro as its ToString text, "True" or "False".
                MacroHelper.CallMacroNoMessage("SetLogOperationCalls", logCalls.ToString());
            }
            catch (Exception ex)
            {
                // The failure is logged and not rethrown, so the caller carries on.
                Logger.Error("Error calling SetLogOperationCalls", ex);
            }
        }

        public static void SetHideErrors(bool hideErrors)
        {
            MacroHelper.CallMacroNoMessage("SetHideErrors", hideErrors.ToString());
        }

        public static void ClearFunctions()
        {
            MacroHelper.CallMacro("ClearGeniusFunctions");
        }

        public static void ShutDownFunctions()
        {
            try
            {
                MacroHelper.CallMacroNoMessage("ShutDownFunctions");
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        public static void ChangeCache(Operation operation)
        {
            // Arguments are positional, in this order: server, service, operation ID, duration,
            // expiration time, past-dates-only flag.
            MacroHelper.CallMacroNoMessage("ChangeCacheDuration", operation.ServerID, operation.ServiceID, operation.ID, operation.CacheDuration.ToString(), operation.ExpirationTime, operation.CachePastDatesOnly.ToString());
        }

        public static void InvalidateCache(Operation operation)
        {
            // Invalidation reuses the ChangeCacheDuration macro, with "invalidate" in the duration
            // slot and empty expiration and past-dates arguments.
            MacroHelper.CallMacroNoMessage("ChangeCacheDuration", operation.ServerID, operation.ServiceID, operation.ID, "invalidate", "", "");
        }
    }
}
