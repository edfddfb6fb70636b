using System;
using System.Globalization;

namespace LorroRix
{
    /// <summary>
    /// Time text as the local tables and the server keep it: "yyyy-MM-dd HH:mm:ss".
    /// Stored and server times are China Standard Time (dateNullDefault is the Unix epoch there, and
    /// TimeZoneUtils reads every time that is not of local kind in that zone).
    /// </summary>
    public static class TimeCov
    {
        private const string Format = "yyyy-MM-dd HH:mm:ss";

        /// <summary>
        /// No value gives "". With toServerZone, a time of local kind (the clock's now) is written
        /// in China Standard Time, as the local tables and the sync queries keep it; any other time
        /// is written as it is.
        /// </summary>
        public static string ToDateTimeStr(this DateTime? dt, bool toServerZone = false)
        {
            if (!dt.HasValue)
            {
                return string.Empty;
            }
            DateTime value = dt.Value;
            if (toServerZone && value.Kind == DateTimeKind.Local)
            {
                TimeZoneInfo china = TimeZoneInfo.FindSystemTimeZoneById("China Standard Time");
                value = TimeZoneInfo.ConvertTime(value, TimeZoneInfo.Local, china);
            }
            return value.ToString(Format, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// For the plan requests: no value is sent as JSON null (the plan's DateTime? fields read
        /// it back as null), otherwise the same text as ToDateTimeStr.
        /// </summary>
        public static string ToDateTimeStrEx(this DateTime? dt)
        {
            return dt.HasValue ? ToDateTimeStr(dt) : null;
        }
    }
}
