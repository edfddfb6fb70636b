using System;
using LorroRix.Utils;
using Xunit;

namespace LorroRix.Tests
{
    /// <summary>
    /// Times as the server writes them (China Standard Time) and as the app shows and stores them.
    /// </summary>
    public class DateRulesTests
    {
        [Fact]
        public void CalendarDaysCompareWithoutTimeOfDay()
        {
            Assert.True(DateTimeUtils.IsSameDate(new DateTime(2026, 3, 1, 0, 0, 0), new DateTime(2026, 3, 1, 23, 59, 59)));
            Assert.False(DateTimeUtils.IsSameDate(new DateTime(2026, 3, 1), new DateTime(2027, 3, 1)));
            Assert.True(DateTimeUtils.IsLargeDate(new DateTime(2026, 3, 1, 23, 0, 0), new DateTime(2026, 3, 2, 1, 0, 0)));
            Assert.False(DateTimeUtils.IsLargeDate(new DateTime(2026, 3, 1, 1, 0, 0), new DateTime(2026, 3, 1, 23, 0, 0)));
        }

        [Fact]
        public void ServerTimeInChinaStandardTimeIsShownInLocalTime()
        {
            // The server writes China Standard Time (UTC+8, no daylight saving).
            string expected = new DateTime(2026, 1, 15, 0, 30, 0, DateTimeKind.Utc).ToLocalTime().ToString("yyyy-MM-dd HH:mm:ss");
            Assert.Equal(expected, TimeZoneUtils.ConversionTimeZoneByStr("2026-01-15 08:30:00"));
            Assert.Equal(expected, TimeZoneUtils.ConversionTimeZoneEx(new DateTime(2026, 1, 15, 8, 30, 0)));
            Assert.Equal(expected, TimeZoneUtils.ConversionTimeZone(new DateTime(2026, 1, 15, 8, 30, 0)).ToString("yyyy-MM-dd HH:mm:ss"));
        }

        [Fact]
        public void UtcTimeIsShownInLocalTime()
        {
            DateTime utc = new DateTime(2026, 1, 15, 0, 30, 0, DateTimeKind.Utc);
            Assert.Equal(utc.ToLocalTime(), TimeZoneUtils.ConversionTimeZone(utc));
            Assert.Equal(utc.ToLocalTime().ToString("yyyy-MM-dd HH:mm:ss"), TimeZoneUtils.ConversionTimeZoneEx(utc));
        }

        [Fact]
        public void MissingOrLocalTimesAreNotShifted()
        {
            Assert.Equal(string.Empty, TimeZoneUtils.ConversionTimeZoneByStr(""));
            Assert.Equal(string.Empty, TimeZoneUtils.ConversionTimeZoneByStr("not a date"));
            Assert.Equal(DateTime.MinValue, TimeZoneUtils.ConversionTimeZone(null));
            DateTime local = new DateTime(2026, 1, 15, 8, 30, 0, DateTimeKind.Local);
            Assert.Equal(local, TimeZoneUtils.ConversionTimeZone(local));
        }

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
            // China Standard Time is UTC+8 all year.
            Assert.Equal(local.ToUniversalTime().AddHours(8).ToString("yyyy-MM-dd HH:mm:ss"), stored);
            // Without the flag the local clock time is sent as it is.
            Assert.Equal("2026-07-01 23:45:10", TimeCov.ToDateTimeStr(local, false));
        }
    }
}
