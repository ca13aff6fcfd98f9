using System;
using System.Text;
using System.Net;
using System.IO;
using Dortedex.Genius.GeniusExcel;
using GeniusExcel.Core.BusinessObjects;

namespace GeniusExcel.Functions
{
    /// <summary>
    /// This exception is thrown if a web request is retuning that the session is not valid
    /// </summary>
    public class InvalidSessionException : Exception
    {
        public InvalidSessionException() : base()
        { }

        public InvalidSessionException(string message) : base(message)
        { }
    }

    /// <summary>
    /// This class is where the HttpWebService calls are made to the server.
    /// </summary>
    public class FunctionExecutor
    {
        /// <summary>
        /// The encoding used to pass SOAP messages
        /// </summary>
        private UTF8Encoding encoding = new UTF8Encoding();

        /// <summary>
        /// The method called to execute a operation details with given parameters
        /// </summary>
        /// <param name="url">The server URL</param>
        /// <param name="sessionId">The session that has been given or is already defined</param>
        /// <param name="operationId">The operation id that has been passed</param>
        /// <param name="parameters">The parameter array that contais the values and the types in the soap format.</param>
        /// <returns></returns>
        public object Execute(string url, string sessionId, string operationId, object[] parameters)
        {
            try
            {
                // build SOAP request
                string soapRequest = BuildRequestSoap(sessionId, operationId, parameters);
                // ContentLength must be the UTF-8 byte count, not the character count; for
                // example, "é" is one char but two bytes.
                byte[] bytes = encoding.GetBytes(soapRequest);

                // send message 
                HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(url);
                request.Method = "POST";
                request.ContentType = "text/xml; charset=utf-8";
                // The SOAPAction must name the Execute method in the same namespace used by the
                // body built below.
                request.Headers.Add("SOAPAction", "http://tempuri.org/Execute");
                request.ContentLength = bytes.Length;

                // The proxy must be set before GetRequestStream, which opens the connection.
                SetProxy(request);

                Stream stream = request.GetRequestStream();
                stream.Write(bytes, 0, bytes.Length);
                stream.Close();
                stream.Dispose();

                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                {
                    using (StreamReader reader = new StreamReader(response.GetResponseStream()))
                    {
                        string soapResponse = reader.ReadToEnd();
                        reader.Close();
                        response.Close();

                        return SoapFormatter.ParseResult(soapResponse);
                    }
                }
            }
            catch (WebException ex)
            {
                // SOAP faults arrive as HTTP 500 with a body, so only that case is read for the
                // server's message.
                if (ex.Response != null && ex.Status == WebExceptionStatus.ProtocolError && ((HttpWebResponse)ex.Response).StatusCode == HttpStatusCode.InternalServerError)
                {
                    StreamReader sr = new StreamReader(ex.Response.GetResponseStream());
                    string errMessage = sr.ReadToEnd().ToLower();
                    ex.Response.Close();
                    Logger.LogTrace(errMessage);
                    // The body is lowercased first, so this match ignores case; an invalid session
                    // is reported separately so ServerObject can renew it and retry.
                    if (errMessage.IndexOf(SessionExceptionInformation.INVALID_SESSION_TEXT) != -1)
                    {
                        throw new InvalidSessionException();
                    }
                    else
                    {
                        // Other SOAP faults are plain exceptions, so they trigger neither a
                        // session renewal nor a server change.
                        throw new Exception("Error: " + errMessage);
                    }
                }
                else
                {
                    // Timeouts, connection failures and non-500 statuses become
                    // BadServerException, which makes ServerObject try another server.
                    throw new BadServerException("Server error", ex);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// If a proxy is being set in the settings of the Excel Add-in.
        /// </summary>
        /// <param name="request"></param>
        private void SetProxy(HttpWebRequest request)
        {
            try
            {
                // When the custom proxy is off or its address is empty, the request keeps its
                // default proxy.
                if (Dortedex.Genius.GeniusExcel.Settings.UseCustomProxy)
                {
                    string address = Dortedex.Genius.GeniusExcel.Settings.ProxyAddress;
                    if (!string.IsNullOrEmpty(address))
                    {
                        // The bypass list is only used when bypass-on-local is on.
                        bool bypass = Dortedex.Genius.GeniusExcel.Settings.ProxyBypassOnLocall;
                        string[] addresses = null;

                        if (bypass && !string.IsNullOrEmpty(Dortedex.Genius.GeniusExcel.Settings.ProxyBypassList))
                        {
                            // Entries are separated by semicolons, e.g. "a;b" gives two entries;
                            // WebProxy treats each one as a regular expression.
                            addresses = Dortedex.Genius.GeniusExcel.Settings.ProxyBypassList.Split(';');
                        }
                        request.Proxy = new WebProxy(address, bypass, addresses);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
                throw;
            }
        }

        /// <summary>
        /// This method is building the SOAP XML document that is sent for SOAP calls. All parameters are also based on that.
        /// </summary>
        /// <param name="sessionId">Sesison Id</param>
        /// <param name="operationId">Operation id</param>
        /// <param name="parameters">operation parameters</param>
        /// <returns></returns>
        private string BuildRequestSoap(string sessionId, string operationId, object[] parameters)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("<s:Envelope xmlns:s=\"http://schemas.xmlsoap.org/soap/envelope/\"><s:Body xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\">");
            sb.AppendLine("<Execute xmlns=\"http://tempuri.org/\">");
            sb.AppendLine(string.Format("<sessionID>{0}</sessionID>", sessionId));
            sb.AppendLine(string.Format("<operationID>{0}</operationID>", operationId));
            sb.AppendLine("<parameters>");

            // Null parameters produce an empty parameters element rather than an error.
            if (parameters != null)
            {
                foreach (object o in parameters)
                {
                    // Values are sent in array order, each as one anyType element, so their
                    // position must match what the operation expects.
                    sb.AppendLine(SoapFormatter.Format(o));
                }
            }
            sb.AppendLine("</parameters>");
            sb.AppendLine("</Execute></s:Body></s:Envelope>");
            return sb.ToString();
        }
    }

    /// <summary>
    /// This is a bad serve exception, called if the call was not possible to be made because of several reasons.
    /// </summary>
    public class BadServerException : Exception
    {
        public BadServerException(string message, WebException ex)
            : base(message, ex)
        { }
    }
}
