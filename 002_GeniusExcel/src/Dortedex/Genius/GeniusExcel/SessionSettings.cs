/*
 * Holds a process-wide flag for logging operation calls, kept only in memory: it is never saved
 * and starts false in each run.
 */
#region using


#endregion

namespace Dortedex.Genius.GeniusExcel
{
    public class SessionSettings
    {
        #region Log operation calls

        private static bool logOperationCalls;

        public static bool LogOperationCalls
        {
            get { return logOperationCalls; }
            set
            {
                if (logOperationCalls != value)
                    logOperationCalls = value;
            }
        }

        #endregion
    }
}
