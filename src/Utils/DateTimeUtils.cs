using System;
using System.Collections.Generic;
using System.Linq;
using Ical.Net;
using Ical.Net.CalendarComponents;
using Ical.Net.DataTypes;
using Ical.Net.Evaluation;

namespace LorroRix.Utils {
    /// <summary>
    /// Date helpers, plus conversion to Ical.Net times in the machine's zone.
    /// </summary>
    public static class DateTimeUtils {
        /// <summary>
        ///     判断两个日期是否为同一天
        /// </summary>
        /// <param name="dt1"></param>
        /// <param name="dt2"></param>
        /// <returns></returns>
        public static bool IsSameDate(DateTime dt1, DateTime dt2) {
            // Same as comparing .Date. Kind is not looked at, so a UTC and a local value are
            // compared by their clock readings.
            return dt1.Year == dt2.Year && dt1.Month == dt2.Month && dt1.Day == dt2.Day;
        }

        /// <summary>
        ///     dt2大于dt1日期
        /// </summary>
        /// <param name="dt1"></param>
        /// <param name="dt2"></param>
        /// <returns></returns>
        public static bool IsLargeDate(DateTime dt1, DateTime dt2) {
            // Time of day is ignored, and the same day gives false.
            return dt2.Date > dt1.Date;
        }

        /// <summary>
        ///     CalDateTime in the machine's time zone, so a UTC UNTIL is compared in local time; Ical.Net refuses DateTimeKind.Local
        /// </summary>
        /// <param name="dt"></param>
        /// <returns></returns>
        public static CalDateTime ToCalDateTime(DateTime dt) {
            // The ticks are kept as they are, so a UTC 08:00 becomes 08:00 local.
            return new CalDateTime(DateTime.SpecifyKind(dt, DateTimeKind.Unspecified), TimeZoneInfo.Local.Id);
        }

        /// <summary>
        ///     Occurrences that start from start and before end, as a set (the form the callers read); none for a rule that can never occur
        /// </summary>
        public static HashSet<Occurrence> GetOccurrences(this RecurringComponent component, DateTime start, DateTime end) {
            try {
                // End is exclusive: TakeWhileBefore stops at the first occurrence at or after it.
                // The set drops duplicate occurrences.
                return component.GetOccurrences(ToCalDateTime(start)).TakeWhileBefore(ToCalDateTime(end)).ToHashSet();
            } catch (EvaluationOutOfRangeException) {
                return new HashSet<Occurrence>();
            }
        }
    }
}
