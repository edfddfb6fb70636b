using System;
using LorroRix.Utils;
using Xunit;

namespace LorroRix.Tests
{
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
        public void MissingOrLocalTimesAreNotShifted()
        {
            Assert.Equal(string.Empty, TimeZoneUtils.ConversionTimeZoneByStr(""));
            Assert.Equal(string.Empty, TimeZoneUtils.ConversionTimeZoneByStr("not a date"));
            Assert.Equal(DateTime.MinValue, TimeZoneUtils.ConversionTimeZone(null));
            DateTime local = new DateTime(2026, 1, 15, 8, 30, 0, DateTimeKind.Local);
            Assert.Equal(local, TimeZoneUtils.ConversionTimeZone(local));
        }
    }
}
