using System;
using LorroRix.Utils;
using Xunit;

namespace LorroRix.Tests
{
    public class TimeCovTests
    {
        [Fact]
        public void MissingTimeIsEmptyTextAndNullForPlans()
        {
            DateTime? none = null;
            Assert.Equal(string.Empty, TimeCov.ToDateTimeStr(none));
            Assert.Equal(string.Empty, none.ToDateTimeStr(true));
            Assert.Null(none.ToDateTimeStrEx());
        }

        [Fact]
        public void TimeReadFromServerOrTableIsWrittenBackUnchanged()
        {
            // Parsed text has no kind: it already is in the server's zone.
            DateTime? parsed = DateTime.Parse("2026-01-15 08:30:05");
            Assert.Equal("2026-01-15 08:30:05", parsed.ToDateTimeStr());
            Assert.Equal("2026-01-15 08:30:05", parsed.ToDateTimeStr(true));
            Assert.Equal("2026-01-15 08:30:05", parsed.ToDateTimeStrEx());
        }

        [Fact]
        public void LocalClockTimeIsStoredInServerZoneAndShownBackAsLocal()
        {
            DateTime local = new DateTime(2026, 7, 1, 23, 45, 10, DateTimeKind.Local);
            string stored = TimeCov.ToDateTimeStr(local, true);
            // What the tables keep is read through TimeZoneUtils for display: the same local time.
            Assert.Equal("2026-07-01 23:45:10", TimeZoneUtils.ConversionTimeZoneByStr(stored));
            string expected = TimeZoneInfo.ConvertTimeBySystemTimeZoneId(local.ToUniversalTime(), "China Standard Time").ToString("yyyy-MM-dd HH:mm:ss");
            Assert.Equal(expected, stored);
            // Without the flag the local clock time is sent as it is.
            Assert.Equal("2026-07-01 23:45:10", TimeCov.ToDateTimeStr(local, false));
        }
    }
}
