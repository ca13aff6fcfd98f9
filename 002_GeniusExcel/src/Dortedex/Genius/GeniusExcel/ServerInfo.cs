namespace Dortedex.Genius.GeniusExcel
{
    /// <summary>
    ///This class contains all the information about a specific server (i.e. GeniusExcel server).
    /// </summary>
    public class ServerInfo
    {

        #region Public Methods

        /// <summary>
        /// Url of the server.
        /// </summary>
        public string Url { get; set; }

        /// <summary>
        /// Name of the server.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Namespace of the server.
        /// </summary>
        public string Namespace { get; set; }

        /// <summary>
        /// Short description of the server.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Version number of the server.
        /// </summary>
        public string Version { get; set; }

        /// <summary>
        /// Whether or not the server supports caching.
        /// </summary>
        public bool SupportsCache { get; set; }

        /// <summary>
        /// Whether or not the url is valid.
        /// </summary>
        public bool Valid { get; set; }

        /// <summary>
        /// Error message if invalid url.
        /// </summary>
        public string ErrorMessage { get; set; }

        #endregion

    }
}
