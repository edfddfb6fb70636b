/*
 * Converts date-times to the machine's local time zone, choosing the source zone from the
 * DateTimeKind. Local values are kept, Utc values are converted from UTC, and Unspecified values
 * are taken as China Standard Time. The methods apply this rule to a DateTime or nullable
 * DateTime, to a DateTime formatted as yyyy-MM-dd HH:mm:ss, and to a parsed string.
 */
using System;

namespace LorroRix.Utils {
    /// <summary>
    ///     时区转换
    /// </summary>
    public static class TimeZoneUtils {
        public static DateTime ConversionTimeZone(this DateTime? dateTime) {
            if (!dateTime.HasValue) {
                // A null input yields DateTime.MinValue rather than null.
                return DateTime.MinValue;
            }

            var dt = dateTime.Value;

            if (dt.Kind == DateTimeKind.Local) {
                return dt;
            }

            // Windows 时区名称
            var localTimeZone = TimeZoneInfo.Local;
            var utcTimeZone = dt.Kind == DateTimeKind.Utc
                ? TimeZoneInfo.Utc
                : TimeZoneInfo.FindSystemTimeZoneById("China Standard Time");
            // Example: an Unspecified 08:00 on a machine set to UTC becomes 00:00, since China
            // Standard Time is UTC+8. FindSystemTimeZoneById throws if the system has no zone with
            // that id.
            return TimeZoneInfo.ConvertTime(dt, utcTimeZone, localTimeZone);
        }

        // Extension form for a plain DateTime (a DateTime? receiver does not bind to a DateTime).
        public static DateTime ConversionTimeZone(this DateTime dateTime) => ConversionTimeZone((DateTime?)dateTime);

        public static string ConversionTimeZoneEx(DateTime dt) {
            if (dt.Kind == DateTimeKind.Local) {
                return dt.ToString("yyyy-MM-dd HH:mm:ss");
            }

            // Windows 时区名称
            var localTimeZone = TimeZoneInfo.Local;
            var utcTimeZone = dt.Kind == DateTimeKind.Utc
                ? TimeZoneInfo.Utc
                : TimeZoneInfo.FindSystemTimeZoneById("China Standard Time");
            return TimeZoneInfo.ConvertTime(dt, utcTimeZone, localTimeZone)
                .ToString("yyyy-MM-dd HH:mm:ss");
        }

        public static string ConversionTimeZoneByStr(this string dt) {
            if (string.IsNullOrEmpty(dt)) {
                return string.Empty;
            }

            var dateTime = new DateTime();
            // With default styles, TryParse turns a string that carries Z or an offset into Kind
            // Local, already adjusted, and gives Unspecified otherwise. So only strings without
            // zone information are converted from China Standard Time below, and unparseable text
            // yields an empty string.
            var res = DateTime.TryParse(dt, out dateTime);
            if (res) {
                if (dateTime.Kind == DateTimeKind.Local) {
                    return dateTime.ToString("yyyy-MM-dd HH:mm:ss");
                }

                // Windows 时区名称
                var localTimeZone = TimeZoneInfo.Local;
                var utcTimeZone = TimeZoneInfo.FindSystemTimeZoneById("China Standard Time");
                return TimeZoneInfo.ConvertTime(dateTime, utcTimeZone, localTimeZone)
                    .ToString("yyyy-MM-dd HH:mm:ss");
            }

            return string.Empty;
        }
    }
}
