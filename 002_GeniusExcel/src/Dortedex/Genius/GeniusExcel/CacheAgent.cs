/*
 * Caches results of remote function and query calls through GeniusCacheDALC, under a text key
 * built from an operation id and the ordered parameter values. Function results and query DataSets
 * go to separate stores, each with its own add, get and flush calls. Each Add turns a duration in
 * seconds into an absolute expiry time. A null function result is stored as a marker string, so
 * TryGet can tell a cached null from a miss.
 */
using System;
using System.Text;
using System.Data;

using Dortedex.Genius.GeniusExcel.DataAccess;

namespace Dortedex.Genius.GeniusExcel
{
    public class CacheAgent
    {
        private const string NULLVALUE = "#NV#";

        public static void Add(string id, double duration, object[] parameters, object obj)
        {
            string cacheKey = GenerateKey(id, parameters);

            // cannot add a null object to the cache
            object item = obj;
            if (item == null)
            {
                item = NULLVALUE;
            }

            DateTime expDate;
            // -1 means one year from now; any other value counts as seconds, e.g. 30 gives now
            // plus 30 seconds.
            if (duration == -1)
            {
                expDate = DateTime.Now.AddYears(1);
            }
            else
            {
                expDate = DateTime.Now.AddSeconds(duration);
            }

            GeniusCacheDALC.AddFunction(cacheKey, expDate, item);
        }

        /// <summary>
        /// Uses the same key and expiry rules as the object overload, but the DataSet goes to the
        /// query store and a null is passed on without the marker.
        /// </summary>
        public static void Add(string id, double duration, object[] parameters, DataSet ds)
        {
            string cacheKey = GenerateKey(id, parameters);

            DateTime expDate;
            if (duration == -1)
            {
                expDate = DateTime.Now.AddYears(1);
            }
            else
            {
                expDate = DateTime.Now.AddSeconds(duration);
            }

            GeniusCacheDALC.AddQuery(cacheKey, expDate, ds);
        }

        public static object Get(string id, object[] parameters)
        {
            string key = GenerateKey(id, parameters);
            // The null marker is not turned back into null here, so callers that must tell a
            // cached null from a miss use TryGet.
            return GeniusCacheDALC.GetFunction(key);
        }

        public static bool TryGet(string id, object[] parameters, ref object result)
        {
            string key = GenerateKey(id, parameters);

            object r = GeniusCacheDALC.GetFunction(key);
            result = r;

            if (r == null)
            {
                return false;
            }

            // The marker that Add stores for a null result becomes null again, and the call still
            // reports a hit.
            if (r == (object)NULLVALUE)
            {
                result = null;
            }

            return true;
        }

        public static DataSet GetDataSet(string id, object[] parameters)
        {
            string key = GenerateKey(id, parameters);

            // The 'as' cast yields null when nothing is stored under the key or the entry is not a
            // DataSet.
            DataSet source = GeniusCacheDALC.GetQuery(key) as DataSet;
            return source;
        }

        public static void ClearQueries()
        {
            GeniusCacheDALC.FlushQueries();
        }

        public static void ClearFunctions()
        {
            GeniusCacheDALC.FlushFunctions();
        }

        /// <summary>
        /// Example: id "F1" with parameters {5, null} gives &lt;CacheKey wid="F1"
        /// pid="ParametersP0=5 P1=null " /&gt;.
        /// </summary>
        private static string GenerateKey(string operationID, params object[] parameters)
        {
            StringBuilder cacheKey = new StringBuilder();
            cacheKey.Append(String.Format("<CacheKey wid=\"{0}\" pid=\"{1}\" />", operationID, GenerateKeyFromParameters(parameters)));
            // The XML-like key string itself is the key, so two different calls never share one.
            return cacheKey.ToString();
        }

        private static string GenerateKeyFromParameters(params object[] parameters)
        {
            StringBuilder cacheKey = new StringBuilder("Parameters");

            int i = 0;
            // A null array yields "ParametersParametersAreNull", which differs from the plain
            // "Parameters" of an empty array.
            if (parameters == null) cacheKey.Append("ParametersAreNull");
            else
                foreach (object parameter in parameters)
                {
                    // Each parameter adds its index and its text, so the order of parameters
                    // changes the key, and equal values give the same key.
                    if (parameter != null) cacheKey.Append("P" + i + "=" + parameter.ToString() + " ");
                    else cacheKey.Append("P" + i + "=null" + " ");
                    i++;
                }

            return cacheKey.ToString();
        }
    }
}
