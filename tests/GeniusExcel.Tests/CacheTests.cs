/*
 * Checks when function and query cache entries persist. Entries whose duration is over an hour are
 * written at ShutDown and read by a fresh instance; shorter ones are not. A file older than the
 * operation's LastInvalidated is ignored. The last test checks OperationCache expirations when
 * only past dates may be cached.
 */
using System;
using System.Data;
using Dortedex.Genius.GeniusExcel;
using GeniusExcel.Core.Cache;
using GeniusExcel.Functions;
using Xunit;

namespace GeniusExcel.Tests
{
    public class CacheTests
    {
        /// <summary>
        /// All test operations share one server and service; 7200 s (two hours) is past the
        /// one-hour line, 60 s is not.
        /// </summary>
        private static Operation NewOperation(string name, int cacheDuration, string dataType = "System.Double")
        {
            return new Operation("CacheServer", "CacheService", name + "Id", name, "", dataType, true, cacheDuration);
        }

        private static DataSet NewDataSet(string value)
        {
            DataSet dataSet = new DataSet();
            dataSet.Tables.Add("Rows").Columns.Add("Value");
            dataSet.Tables[0].Rows.Add(value);
            return dataSet;
        }

        [Fact]
        public void FunctionResultsWithMoreThanAnHourToLiveSurviveARestart()
        {
            Operation longLived = NewOperation("LongFunction", 7200);
            Operation shortLived = NewOperation("ShortFunction", 60);
            object[] parameters = { 2.0, "x" };

            FunctionCache cache = new FunctionCache();
            cache.Insert(longLived, parameters, 42.5);
            cache.Insert(shortLived, parameters, 7.0);
            Assert.Equal(7.0, cache.GetValue(shortLived, parameters));
            cache.ShutDown();

            FunctionCache restarted = new FunctionCache();
            Assert.Equal(42.5, Convert.ToDouble(restarted.GetValue(longLived, parameters)));
            Assert.Null(restarted.GetValue(shortLived, parameters));
            // The lookup also matches the parameters: 3.0 instead of 2.0 finds nothing.
            Assert.Null(restarted.GetValue(longLived, new object[] { 3.0, "x" }));

            // A file older than the operation's last invalidation is dropped.
            restarted.ShutDown();
            // Moving LastInvalidated a minute past now makes the file written by ShutDown older
            // than the invalidation.
            longLived.LastInvalidated = DateTime.UtcNow.AddMinutes(1);
            Assert.Null(new FunctionCache().GetValue(longLived, parameters));
        }

        [Fact]
        public void QueryResultsWithMoreThanAnHourToLiveSurviveARestart()
        {
            Operation longLived = NewOperation("LongQuery", 7200, "System.Data.DataSet");
            Operation shortLived = NewOperation("ShortQuery", 60, "System.Data.DataSet");
            object[] parameters = { "EUR", new DateTime(2020, 1, 2) };

            QueryCache cache = new QueryCache();
            cache.Insert(longLived, parameters, NewDataSet("kept"));
            cache.Insert(shortLived, parameters, NewDataSet("short"));
            Assert.Equal("short", cache.GetValue(shortLived, parameters).Tables[0].Rows[0]["Value"]);
            cache.ShutDown();

            QueryCache restarted = new QueryCache();
            Assert.Equal("kept", restarted.GetValue(longLived, parameters).Tables[0].Rows[0]["Value"]);
            Assert.Null(restarted.GetValue(shortLived, parameters));

            restarted.ShutDown();
            longLived.LastInvalidated = DateTime.UtcNow.AddMinutes(1);
            Assert.Null(new QueryCache().GetValue(longLived, parameters));
        }

        [Fact]
        public void PastDatesOnlyKeepsTodaysResultsForTheDefaultDuration()
        {
            Operation operation = NewOperation("PastDates", 7200);
            operation.CachePastDatesOnly = true;
            OperationCache cache = new OperationCache(operation);

            // A result for today's date lives at most DEFAULT_CACHE_DURATION seconds. Yesterday's
            // gets the operation's own 7200 s, more than an hour.
            Assert.True(cache.GetExpiration(new object[] { DateTime.Today }) <= DateTime.Now.AddSeconds(CacheConstants.DEFAULT_CACHE_DURATION));
            Assert.True(cache.GetExpiration(new object[] { DateTime.Today.AddDays(-1) }) > DateTime.Now.AddHours(1));

            // This is a time that has already passed today. The assert expects an expiry more than
            // 23 hours away, as when that time is next reached tomorrow: at 10:30, "10:29" lies
            // about 23 h 59 min ahead.
            operation.ExpirationTime = DateTime.Now.AddMinutes(-1).ToString("HH:mm");
            Assert.True(cache.GetExpiration(new object[] { DateTime.Today.AddDays(-1) }) > DateTime.Now.AddHours(23));
        }
    }
}
