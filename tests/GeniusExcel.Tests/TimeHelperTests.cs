/*
 * Tests TimeHelper's choice of unit and its conversions between seconds and units. The attribute
 * turns off parallel runs for the whole assembly.
 */
using GeniusExcel.Core;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GeniusExcel.Tests
{
    public class TimeHelperTests
    {
        [Theory]
        [InlineData(45, TimeUnits.Seconds, 45)]
        [InlineData(150, TimeUnits.Minutes, 2)]
        [InlineData(7200, TimeUnits.Hours, 2)]
        [InlineData(172800, TimeUnits.Days, 2)]
        public void UnitChoiceAndSecondsRoundTrip(int seconds, string unit, int units)
        {
            Assert.Equal(unit, TimeHelper.GetTimeUnit(seconds));
            Assert.Equal(units, TimeHelper.GetNumberOfUnits(seconds, unit));
            // Converting back drops the remainder: 150 seconds gives 2 minutes, which is 120
            // seconds, that is 150 minus 150 % 60.
            Assert.Equal(seconds - seconds % TimeHelper.GetNumberOfSeconds(1, unit), TimeHelper.GetNumberOfSeconds(units, unit));
        }

        [Fact]
        public void DescriptionShowsDaysOnlyFromOneDayUp()
        {
            Assert.Equal("02:05", TimeHelper.GetTimeDescription(125));
            // 90061 seconds is 1 day, 1 hour, 1 minute and 1 second.
            Assert.Equal("01.01:01:01", TimeHelper.GetTimeDescription(90061));
        }
    }
}
