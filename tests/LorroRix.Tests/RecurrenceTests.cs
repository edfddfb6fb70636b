using LorroRix.Utils;
using Xunit;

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
