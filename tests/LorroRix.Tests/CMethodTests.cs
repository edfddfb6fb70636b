/*
 * Tests CMethod's shared clock and helpers: Unix-second timestamps, the server time difference
 * that GetDateTimeNow applies, prefixed unique IDs, and tag-list JSON. The clock test changes
 * static state and sets the difference back to zero in finally, so other tests see the plain local
 * clock even after a failed assertion.
 */
using System;
using System.Collections.Generic;
using LorroRix.Common;
using Xunit;

namespace LorroRix.Tests
{
    /// <summary>
    /// Tests in one xUnit collection never run in parallel with each other, so other "AppClock"
    /// tests cannot read the clock while this class shifts it.
    /// </summary>
    [Collection("AppClock")]
    public class CMethodTests
    {
        [Fact]
        public void TimeStampIsUnixSeconds()
        {
            Assert.Equal(1767225600L, CMethod.GetTimeStamp(new DateTime(2026, 1, 1, 0, 0, 0, DateTimeKind.Utc)));
            DateTime local = new DateTime(2026, 1, 1, 8, 0, 0, DateTimeKind.Local);
            // A Local time converts through the machine's own offset, so the expected value comes
            // from DateTimeOffset rather than a fixed number; this keeps the test valid in any
            // time zone.
            Assert.Equal(new DateTimeOffset(local).ToUnixTimeSeconds(), CMethod.GetTimeStamp(local));
            // A parsed time without kind counts as local.
            Assert.Equal(CMethod.GetTimeStamp(local), CMethod.GetTimeStamp(DateTime.SpecifyKind(local, DateTimeKind.Unspecified)));
        }

        [Fact]
        public void NowFollowsTheLastServerTimeDifference()
        {
            try
            {
                CMethod.AddDiffTimeStamp(3600);
                // After these two calls GetDateTimeNow sits about -7200 seconds from DateTime.Now;
                // the five-second margin covers the time between the two clock reads.
                CMethod.AddDiffTimeStamp(-7200);
                // The last difference counts; they do not add up.
                double offset = (CMethod.GetDateTimeNow() - DateTime.Now).TotalSeconds;
                Assert.InRange(offset, -7205, -7195);

                CMethod.AddDiffTimeStamp(0);
                Assert.InRange((CMethod.GetDateTimeNow() - DateTime.Now).TotalSeconds, -5, 5);
            }
            finally
            {
                CMethod.AddDiffTimeStamp(0);
            }
        }

        [Fact]
        public void NewIdsKeepThePrefixAndNeverRepeat()
        {
            HashSet<string> ids = new HashSet<string>();
            // Two thousand IDs made back to back means many are created within one clock tick;
            // HashSet.Add returns false on any repeat.
            for (int i = 0; i < 2000; i++)
            {
                string id = CMethod.GetTimestampNewGuid("Todo");
                Assert.StartsWith("Todo", id);
                Assert.True(ids.Add(id));
            }
        }

        [Fact]
        public void TagListSurvivesTheJsonRoundTrip()
        {
            // The embedded quote checks that escaping survives the round trip, and the Chinese tag
            // checks non-ASCII text.
            List<string> tags = new List<string> { "Tag1767225600abc", "工作", "a\"b" };
            string json = CMethod.SerializeJson(tags);
            Assert.Equal(tags, CMethod.DeserializeJson(json));
        }

        /// <summary>
        /// Whitespace, the JSON literal null and unparsable text must each give an empty list,
        /// never null or an exception.
        /// </summary>
        [Theory]
        [InlineData("   ")]
        [InlineData("null")]
        [InlineData("not json")]
        public void EmptyOrBadTagJsonGivesAnEmptyList(string json)
        {
            List<string> tags = CMethod.DeserializeJson(json);
            Assert.NotNull(tags);
            Assert.Empty(tags);
        }
    }
}
