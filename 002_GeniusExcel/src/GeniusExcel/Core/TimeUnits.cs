/*
 * Holds the unit names that TimeHelper switches on and the second counts it multiplies and divides
 * by, so 2 Hours gives 7200.
 */
namespace GeniusExcel.Core
{
    /// <summary>
    /// Literal time unit values.
    /// </summary>
    public class TimeUnits
    {
        public const string Minutes = "Minutes";
        public const string Seconds = "Seconds";
        public const string Hours = "Hours";
        public const string Days = "Days";

        public const int SecondsInMinute = 60;
        public const int SecondsInHour = 3600;
        public const int SecondsInDay = 86400;
    }
}
