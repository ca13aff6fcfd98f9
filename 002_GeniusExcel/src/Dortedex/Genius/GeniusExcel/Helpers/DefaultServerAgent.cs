/*
 * Supplies the built-in server entry: a new Server object on each call, enabled, with a single
 * URL, fixed name, namespace, description and credentials, Windows authentication off, and both
 * timestamps set to the local time of the call.
 */
using System;

namespace Dortedex.Genius.GeniusExcel.Helpers
{
    public class DefaultServerAgent
    {
        public static Server GetDefautServer()
        {
            return new Server()
            {
                Enabled = true,
                Url1 = "http://quotes.example/genius/webservices/excelservice.asmx",
                Url2 = "",
                Name = "FJORDTEK fjármálaþjónustur fyrir Excel",
                Namespace = "Fjord",
                Description = "FJORDTEK Vefþjónustur fyrir Excel - Fjordtek ehf.",
                Username = "demo-user",
                Password = "<password>",
                LastModified = DateTime.Now,
                LastUpdated = DateTime.Now,
                UseWindowsAuthentication = false // default setting
            };
        }
    }
}
