/*
 * One cached result with its expiry time, written to JSON under the short names k, e and v.
 */
namespace GeniusExcel.Core.Cache
{
    using System;
    using System.Data;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;
    using GeniusExcel.Core;
    public class CacheItem
    {
        [JsonProperty("k")]
        public string Key { get; set; }
        [JsonProperty("e"), JsonConverter(typeof(IsoDateTimeConverter))]
        public DateTime Expires { get; set; }
        [JsonIgnore]
        public bool IsExpired
        {
            // Compares against local time, so Expires has to be local time too.
            get { return this.Expires < DateTime.Now; }
        }

        /// <summary>
        /// Left out of the JSON when null; the DataSet below is never serialized.
        /// </summary>
        [JsonProperty("v", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public object Value { get; set; }
        [JsonIgnore]
        public DataSet DataSet { get; set; }

    }
}
