// Stand-in for the Genius server: reads its catalog data file (server details, users, services,
// operations and cache invalidations) anew on every call, so a change to the file takes effect
// at once; keeps the sessions it issued.
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace GeniusServer
{
    public static class Catalog
    {
        public static string Path;

        public static XElement Load()
        {
            return XElement.Load(Path);
        }

        public static string Get(this XElement element, string name)
        {
            XAttribute attribute = element.Attribute(name);
            return attribute == null ? string.Empty : attribute.Value;
        }

        public static bool IsUser(string userName, string password)
        {
            return Load().Elements("user").Any(u => u.Get("name") == userName && u.Get("password") == password);
        }

        /// <summary>
        /// The operation with that id, or with that name in that service.
        /// </summary>
        public static XElement Operation(string id, string service = null, string name = null)
        {
            return Load().Elements("service")
                .Where(s => service == null || s.Get("name") == service)
                .SelectMany(s => s.Elements("operation"))
                .FirstOrDefault(o => name == null ? o.Get("id") == id : o.Get("name") == name);
        }

        public static DateTime Date(string text)
        {
            return DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);
        }
    }

    /// <summary>
    /// The sessions the server issued, with the user of each.
    /// </summary>
    public static class Sessions
    {
        private static readonly ConcurrentDictionary<string, string> issued = new ConcurrentDictionary<string, string>();

        public static string Issue(string userName)
        {
            string sessionID = Guid.NewGuid().ToString();
            issued[sessionID] = userName;
            return sessionID;
        }

        /// <summary>
        /// A session the server did not issue, or forgot, ends the call with a SOAP fault.
        /// </summary>
        public static void Check(string sessionID)
        {
            if (sessionID == null || !issued.ContainsKey(sessionID))
            {
                throw new System.Web.Services.Protocols.SoapException("The session is invalid. Log on again.", System.Web.Services.Protocols.SoapException.ClientFaultCode);
            }
        }

        public static void Clear()
        {
            issued.Clear();
        }
    }
}
