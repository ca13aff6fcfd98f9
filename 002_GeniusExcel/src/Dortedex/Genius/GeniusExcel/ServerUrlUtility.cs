using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using GeniusExcel.Core;
using GeniusExcel.Core.BusinessObjects;
using GeniusExcel.Core.ExcelASMX;
using GeniusExcel.Core.MetaDataASMX;
using GeniusExcel.Core.Logging;

namespace Dortedex.Genius.GeniusExcel
{
    /// <summary>
    /// Utility functions for validating server url's
    /// </summary>
    public class ServerUrlUtility
    {
        private const string CONST_ASMX = ".asmx";
        private const string CONST_METADATA = "metadata";
        private const string CONST_EXCELSERVICE = "excelservice";
        private const string CONST_USERACCESS = "useraccess";

        /// <summary>
        /// Checks if the url can be used to connect to the metadata.asmx or ExcelService.asmx server.
        /// </summary>
        /// <param name="url">The url of the server</param>
        /// <returns>True if a connection could be established.</returns>
        public static bool IsValidGeniusExcelUrl(string url)
        {
            // Any failure of the call, whatever its cause, is reported as an invalid url rather
            // than thrown.
            try
            {
                // Only urls ending in excelservice.asmx use the ExcelService client; every other
                // url is tried as a MetaData endpoint.
                if (IsExcelServiceServer(url))
                {
                    var agent = new ExcelService();
                    agent.Url = url;
                    agent.Credentials = CredentialCache.DefaultCredentials;
                    ProxyUtility.ConfigureProxy(agent);
                    // The returned name is ignored; the call only proves that the server answers
                    // with these credentials and proxy.
                    agent.GetServerName();
                }
                else
                {
                    var metaData = new MetaData();
                    metaData.Url = url;
                    metaData.Credentials = CredentialCache.DefaultCredentials;
                    ProxyUtility.ConfigureProxy(metaData);
                    metaData.GetServerName();
                }

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Test the connection speed
        /// </summary>
        /// <param name="url">url of server</param>
        /// <returns>String with blurb on connection speed.</returns>
        public static string TestConnection(string url)
        {
            try
            {
                string name = string.Empty;
                int testTimes = 10;
                Stopwatch sw = Stopwatch.StartNew();
                if (IsExcelServiceServer(url))
                {
                    ExcelService agent = new ExcelService();
                    agent.Url = url;
                    agent.Credentials = CredentialCache.DefaultCredentials;
                    ProxyUtility.ConfigureProxy(agent);
                    name = agent.GetServerName();
                    // The stopwatch is restarted after the first call so that connection setup and
                    // the first request are left out of the average.
                    sw = Stopwatch.StartNew();

                    for (int i = 0; i < testTimes; i++)
                    {
                        agent.GetServerName();
                    }
                }
                else
                {
                    MetaData metaData = new MetaData();
                    metaData.Url =url;
                    metaData.Credentials = CredentialCache.DefaultCredentials;
                    ProxyUtility.ConfigureProxy(metaData);
                    name = metaData.GetServerName();
                    sw = Stopwatch.StartNew();

                    for (int i = 0; i < testTimes; i++)
                    {
                        metaData.GetServerName();
                    }
                }

                // Average over the ten timed calls, e.g. 2.5 seconds in total gives 0.25 seconds
                // per call.
                var avgTime = sw.Elapsed.TotalSeconds / testTimes;

                return string.Format("Test of Server: {0}\n Average Response Time:\n {1} seconds", name, avgTime);
            }
            catch (Exception ex)
            {
                global::GeniusExcel.Core.Logging.Logger.Error(ex);
                return "There was an error:" + ex.Message;
            }
        }

        private static bool IsExcelServiceServer(string url)
        {
            // The comparison ignores case, so ExcelService.asmx and EXCELSERVICE.ASMX both match.
            return url.ToLower().EndsWith("excelservice.asmx");
        }
        #region Public Methods

        /// <summary>
        /// Takes a url and validates it. Then returns a string with the corrected url.
        /// </summary>
        /// <param name="url">The url of the server.</param>
        /// <returns>The corrected url.</returns>
        public static string ProcessUrl(string url)
        {
            string newUrl = string.Empty;

            //check direct url to excel service or metadata
            if (System.IO.Path.GetFileNameWithoutExtension(url).ToLower() == CONST_EXCELSERVICE
                || System.IO.Path.GetFileNameWithoutExtension(url).ToLower() == CONST_METADATA)
            {
                if (System.IO.Path.GetExtension(url).ToLower() == CONST_ASMX)
                {
                    return url;
                }
                else
                {
                    return url + CONST_ASMX;
                }
            }
            
            //pointing at a webservicesserver
            if (url.EndsWith("webservicesserver") || url.EndsWith("webservicesserver/"))
            {
                if (!url.EndsWith("/"))
                {
                    url += "/";
                }

                //check for new url for connecting to excel server.
                newUrl = url.Substring(0, url.Length - "webservicesserver/".Length) + "webservices/excelservice.asmx";
                if (IsValidGeniusExcelUrl(newUrl))
                {
                    return newUrl;
                }

                //use old url
                url += "metadata.asmx";
                return url;
            }

            //pointing at a webservices directly
            if (url.EndsWith("webservices") || url.EndsWith("webservices/"))
            {
                if (!url.EndsWith("/"))
                {
                    url += "/";
                }

                //new url to the excel service.
                newUrl = url + "excelservice.asmx";
                if (IsValidGeniusExcelUrl(newUrl))
                {
                    return newUrl;
                }

                //check for new metadata location.
                newUrl = url + "metadata.asmx";
                if (IsValidGeniusExcelUrl(newUrl))
                {
                    return newUrl;
                }

                // If neither service answers, the folder url with a trailing slash is returned
                // rather than an empty string.
                return url;
            }
            
            //add trailing on url that is just the domain.
            if (!url.EndsWith("/"))
            {
                url += "/";
            }
            
            //check if using new url structure 115.5
            newUrl = url + "webservices/excelservice.asmx";
            if (IsValidGeniusExcelUrl(newUrl))
            {
                return newUrl;
            }
  
            //check if using new url structure 115.5
            newUrl = url + "webservices/metadata.asmx";
            if (IsValidGeniusExcelUrl(newUrl))
            {
                return newUrl;
            }

            //check other structure
            newUrl = url + "webservicesserver/metadata.asmx";
            if (IsValidGeniusExcelUrl(newUrl))
            {
                return newUrl;
            }

            // An empty string means no known service layout answered for this url.
            return "";
        }

        #endregion

    }
}
