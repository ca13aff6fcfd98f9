/*
 * Recognizes failure texts that the server returns in exception messages or in place of a session
 * ID. Every comparison lowercases its input first, so case does not matter.
 */
namespace GeniusExcel.Core.BusinessObjects
{
    using System;

    public class SessionExceptionInformation
    {
        public const string INVALID_SESSION_TEXT = "the session is invalid";
        public const string INVALID_USER_TEXT = "invalid user";
        public const string ACCESS_DENIED_TEXT = "access denied";
        public const string OPERATION_DISABLED_TEXT = "operation is currently disabled";

        public static bool IsInvalidSessionException(Exception ex)
        {
            // Matches anywhere in the message, so "Error: The session is invalid." counts.
            if (ex.Message.ToLower().Contains(SessionExceptionInformation.INVALID_SESSION_TEXT))
            {
                return true;
            }
            return false;
        }

        public static bool IsInvalidUser(string sessionId)
        {
            if (String.IsNullOrEmpty(sessionId))
            {
                return false;
            }
            // Needs an exact match after lowercasing: "Invalid User" returns true, but "invalid
            // user name" does not.
            if (sessionId.ToLower() == SessionExceptionInformation.INVALID_USER_TEXT)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Rejects a null or empty ID and the exact invalid user or access denied texts; any other
        /// string counts as valid.
        /// </summary>
        public static bool IsValidSessionId(string sessionId)
        {
            if (String.IsNullOrEmpty(sessionId))
            {
                return false;
            }
            string temp = sessionId.ToLower();
            if (temp == SessionExceptionInformation.INVALID_USER_TEXT)
            {
                return false;
            }
            if (temp == SessionExceptionInformation.ACCESS_DENIED_TEXT)
            {
                return false;
            }
            return true;
        }
    }
}
