/*
 * Shared cache limits; the durations are in seconds, and -1 as a cache duration means permanent.
 */
namespace GeniusExcel.Core.Cache
{
    public class CacheConstants
    {
        public const int DEFAULT_CACHE_DURATION = 15;
        public const int SAVE_TO_FILE_THRESHOLD = 3600;
        public const int SAVE_TO_PERMANENT_DURATION = 31104000;
        public const int SAVE_PERMANENT_VALUE = -1;

        public const string INVALIDATE = "invalidate";
    }
}
