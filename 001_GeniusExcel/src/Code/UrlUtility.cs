using System;

namespace GeniusExcel.Code
{
    public class UrlUtility
    {
        /// <summary>
        /// Escapes text for a URL's query string.
        /// </summary>
        public static string UrlEncode(string text)
        {
            return Uri.EscapeDataString(text);
        }
    }
}
