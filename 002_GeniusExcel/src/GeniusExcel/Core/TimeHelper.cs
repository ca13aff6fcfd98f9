using System;
namespace GeniusExcel.Core
{
    /// <summary>
    ///  Helper methods for interpreting times from the time units.
    /// </summary>
    public class TimeHelper
    {


        /// <summary>
        /// Gets a string representation of the time seconds.
        /// </summary>
        /// <param name="cacheDuration">The number of seconds.</param>
        /// <returns></returns>
        public static string GetTimeDescription(int cacheDuration)
        {
            TimeSpan span = TimeSpan.FromSeconds(cacheDuration);

            if (span.Days > 0)
            {
                // Days are shown only from one day up, e.g. 90061 seconds gives 01.01.01.01.
                return span.ToString("dd\\.hh\\:mm\\:ss");
            }

            if (span.Hours > 0)
            {
                return span.ToString("hh\\:mm\\:ss");
            }

            // Under one hour only minutes and seconds show, e.g. 125 gives 02:05.
            return span.ToString("mm\\:ss");

        }

        /// <summary>
        /// This method takes an amount of time and a unit and gets the seconds.
        /// </summary>
        /// <param name="value">The number of minutes/hours/seconds/days.</param>
        /// <param name="unit">The unit.</param>
        /// <returns></returns>
        public static int GetNumberOfSeconds(int value, string unit)
        {
            int seconds = 0;

            // An unknown unit gives 0 seconds.
            switch (unit)
            {
                case TimeUnits.Seconds:
                    seconds = value;
                    break;
                case TimeUnits.Minutes:
                    seconds = value * TimeUnits.SecondsInMinute;
                    break;
                case TimeUnits.Hours:
                    seconds = value * TimeUnits.SecondsInHour;
                    break;
                case TimeUnits.Days:
                    // Int multiplication can overflow for large day counts, e.g. 24856 days
                    // exceeds Int32.MaxValue seconds.
                    seconds = value * TimeUnits.SecondsInDay;
                    break;

            }

            return seconds;
        }

        /// <summary>
        /// This method gets a time unit for a specific duration. Used for calculating the unit to use
        /// for updating a text box with a time and unit.
        /// </summary>
        /// <param name="cacheDuration">The number of seconds.</param>
        /// <returns></returns>
        public static string GetTimeUnit(int cacheDuration)
        {
            string unit = TimeUnits.Seconds;

            // Picks the largest unit the duration reaches, e.g. 7200 gives Hours; values under 60,
            // including negatives, give Seconds.
            if (cacheDuration >= TimeUnits.SecondsInMinute && cacheDuration < TimeUnits.SecondsInHour)
            {
                unit = TimeUnits.Minutes;
            }
            else if (cacheDuration >= TimeUnits.SecondsInHour && cacheDuration < TimeUnits.SecondsInDay)
            {
                unit = TimeUnits.Hours;
            }
            else if (cacheDuration >= TimeUnits.SecondsInDay)
            {
                unit = TimeUnits.Days;
            }

            return unit;
        }

        /// <summary>
        /// This method calculates the number of units the duration represents.
        /// </summary>
        /// <param name="cacheDuration">The number of seconds.</param>
        /// <param name="timeUnit">The unit to convert to.</param>
        /// <returns></returns>
        public static int GetNumberOfUnits(int cacheDuration, string timeUnit)
        {
            int numUnits = 0;

            switch (timeUnit)
            {
                case TimeUnits.Seconds:
                    numUnits = cacheDuration;
                    break;
                case TimeUnits.Minutes:
                    // Integer division drops remainders, e.g. 150 seconds is 2 minutes.
                    numUnits = cacheDuration / TimeUnits.SecondsInMinute;
                    break;
                case TimeUnits.Hours:
                    numUnits = cacheDuration / TimeUnits.SecondsInHour;
                    break;
                case TimeUnits.Days:
                    numUnits = cacheDuration / TimeUnits.SecondsInDay;
                    break;

            }
            return numUnits;
        }
    }
}
