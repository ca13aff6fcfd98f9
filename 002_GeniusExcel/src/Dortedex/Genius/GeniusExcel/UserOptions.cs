/*
 * Holds the user's option flags and proxy settings for data contract serialization: only
 * properties marked DataMember are written and read back, so a new option needs that attribute to
 * be kept.
 */
using System.Runtime.Serialization;

namespace Dortedex.Genius.GeniusExcel
{
    /// <summary>
    /// The user's options, stored by Settings in GeniusSettings.xml.
    /// </summary>
    [DataContract]
    public class UserOptions
    {
        [DataMember]
        public bool DoNotShowMeSPWaringAgain { get; set; }

        [DataMember]
        public bool UseMultithreadedFunctions { get; set; }

        [DataMember]
        public bool UseCustomProxy { get; set; }

        [DataMember]
        public bool ProxyBypassOnLocall { get; set; }

        [DataMember]
        public string ProxyAddress { get; set; }

        [DataMember]
        public string ProxyBypassList { get; set; }

        [DataMember]
        public bool DisableCache { get; set; }
    }
}
