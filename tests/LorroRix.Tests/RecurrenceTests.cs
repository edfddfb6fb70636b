using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Ical.Net.CalendarComponents;
using Ical.Net.DataTypes;
using LorroRix.Model;
using LorroRix.Module;
using LorroRix.Utils;
using Xunit;

// One test sets the process's time zone; no other test may run meanwhile.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LorroRix.Tests
{
    public class RecurrenceTests
    {
        [Fact]
        public void MonthlyByPositionBecomesWeekdayWithSetPosition()
        {
            // The scheduler takes the nth weekday as BYDAY plus BYSETPOS; interval and end stay.
            Assert.Equal("FREQ=MONTHLY;INTERVAL=3;UNTIL=20261231T000000;BYDAY=TU;BYSETPOS=2",
                StringUtil.ConvertToSyncfusionFormat("FREQ=MONTHLY;INTERVAL=3;UNTIL=20261231T000000;BYDAY=2TU"));
        }

        [Fact]
        public void SeveralPositionsAllMoveToSetPosition()
        {
            // 1st, 2nd and 4th Tuesday every 15 months, not every Tuesday.
            Assert.Equal("FREQ=MONTHLY;INTERVAL=15;BYDAY=TU,TU,TU;BYSETPOS=1,2,4",
                StringUtil.ConvertToSyncfusionFormat("FREQ=MONTHLY;BYDAY=1TU,2TU,4TU;INTERVAL=15"));
        }

        [Fact]
        public void MixedPositionsGiveEachWeekdayItsOwnPosition()
        {
            // First Monday and second Tuesday: in April 2025 the 7th and the 8th.
            string rule = StringUtil.ConvertToSyncfusionFormat("FREQ=MONTHLY;BYDAY=1MO,2TU");
            Assert.Equal(new[] { 7, 8 }, Days(rule, new DateTime(2025, 4, 1, 9, 0, 0), new DateTime(2025, 4, 1), new DateTime(2025, 5, 1)));
        }

        [Fact]
        public void UtcUntilIsComparedInLocalTime()
        {
            // Daily at 09:00 in China until 01:00 UTC on the 15th, which is 09:00 there: the 15th is the last day.
            string zone = Environment.GetEnvironmentVariable("TZ");
            Environment.SetEnvironmentVariable("TZ", "Asia/Shanghai");
            TimeZoneInfo.ClearCachedData();
            try
            {
                Assert.Equal(new[] { 12, 13, 14, 15 }, Days("FREQ=DAILY;UNTIL=20250315T010000Z", new DateTime(2025, 3, 12, 9, 0, 0), new DateTime(2025, 3, 10), new DateTime(2025, 3, 20)));
            }
            finally
            {
                Environment.SetEnvironmentVariable("TZ", zone);
                TimeZoneInfo.ClearCachedData();
            }
        }

        [Fact]
        public void RuleThatCanNeverOccurHasNoOccurrences()
        {
            Assert.Empty(Days("FREQ=YEARLY;BYMONTH=4;BYMONTHDAY=31", new DateTime(2025, 1, 1, 9, 0, 0), new DateTime(2025, 1, 1), new DateTime(2026, 1, 1)));
        }

        [Fact]
        public void LeapMonthIsNotTakenForTheMonthAfterIt()
        {
            // Lunar 2025 has a leap sixth month (2025-07-25 to 2025-08-22): the seventh month's 10th is
            // 2025-09-01, the leap sixth month's 10th (2025-08-03) is no seventh month.
            var plan = new ModelPlan { plan_type = CString.Plan_Type_Solar_Alarm, plan_rule = "FREQ=YEARLY;BYMONTH=7;BYMONTHDAY=10" };
            var condition = new ModelPlanCondition { target_date = "2025-01-01" };
            MethodInfo method = typeof(RepeatPlanSupport).GetMethod("GetIsVirtualCreate", BindingFlags.NonPublic | BindingFlags.Instance);
            var dates = (List<DateTime>)method.Invoke(new RepeatPlanSupport(), new object[] { plan, condition, new DateTime(2025, 7, 1), new DateTime(2025, 9, 30) });
            Assert.Equal(new[] { new DateTime(2025, 9, 1) }, dates);
        }

        private static int[] Days(string rule, DateTime begin, DateTime start, DateTime end)
        {
            var calendarEvent = new CalendarEvent { Start = DateTimeUtils.ToCalDateTime(begin) };
            calendarEvent.RecurrenceRules.Add(new RecurrencePattern(rule));
            return calendarEvent.GetOccurrences(start, end).Select(o => o.Period.StartTime.Value.Day).OrderBy(d => d).ToArray();
        }

        [Fact]
        public void RulesWithoutPositionArePassedOnUnchanged()
        {
            string daily = "FREQ=DAILY;INTERVAL=2;UNTIL=20260301T000000";
            string weekly = "FREQ=WEEKLY;BYDAY=MO";
            string workdays = "FREQ=WEEKLY;BYDAY=MO,TU,WE,TH,FR";
            Assert.Equal(daily, StringUtil.ConvertToSyncfusionFormat(daily));
            Assert.Equal(weekly, StringUtil.ConvertToSyncfusionFormat(weekly));
            Assert.Equal(workdays, StringUtil.ConvertToSyncfusionFormat(workdays));
        }

        [Fact]
        public void UnsupportedOrUnreadableRulesGiveNoRule()
        {
            Assert.Equal("", StringUtil.ConvertToSyncfusionFormat(null));
            // Yearly on a month day with no month is too complex for the scheduler.
            Assert.Equal("", StringUtil.ConvertToSyncfusionFormat("FREQ=YEARLY;BYMONTHDAY=15"));
            // A rule without FREQ does not parse.
            Assert.Equal("", StringUtil.ConvertToSyncfusionFormat("BYDAY=MO"));
        }
    }
}
