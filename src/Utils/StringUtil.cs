/*
 * String helpers covering Unix timestamps in both directions, byte-wise percent encoding, deep
 * copies through JSON, and regex checks for CJK characters and HH:mm times. It also converts an
 * iCalendar RRULE so that week-of-month positions are moved from BYDAY into BYSETPOS.
 */
using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Ical.Net;
using Ical.Net.DataTypes;
using Ical.Net.CalendarComponents;
using Newtonsoft.Json;

namespace LorroRix.Utils {
    /// <summary>
    ///     字符串相关工具类
    /// </summary>
    public class StringUtil {
        /// <summary>
        ///     获取当前时间的时间戳
        /// </summary>
        /// <returns>
        ///     返回当前时间的时间戳
        /// </returns>
        public static string GetTimeStamp() {
            var ts = DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0);
            // Convert.ToInt64 rounds the fractional seconds to the nearest whole second rather
            // than truncating them.
            return Convert.ToInt64(ts.TotalSeconds).ToString();
        }

        /// <summary>
        ///     以%浮点值的方式替换unicod编码
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static string UrlEncode(string str) {
            var sb = new StringBuilder();
            var byStr = Encoding.UTF8.GetBytes(str);
            foreach (var b in byStr) {
                // Every byte is escaped, ASCII letters included. Convert.ToString(b, 16) gives
                // lowercase hex with no leading zero, so 'A' becomes %41, byte 0x0A becomes %a,
                // and one CJK character becomes three escapes.
                sb.Append("%" + Convert.ToString(b, 16));
            }

            return sb.ToString();
        }

        /// <summary>
        ///     深拷贝
        /// </summary>
        /// <param name="obj"></param>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public static T DeepCopyJson<T>(T obj) {
            // Only what Json.NET serializes and can read back is copied; members it skips come
            // back at their defaults.
            return JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(obj));
        }

        /// <summary>
        ///     Unix时间戳转换为DateTime
        /// </summary>
        /// <param name="unixTimeStamp"></param>
        /// <returns></returns>
        public static DateTime ConvertUnixTimeStampToDateTime(double unixTimeStamp) {
            // Unix时间戳是从1970年1月1日（UTC）开始的秒数
            var start = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            // 将时间戳转换为DateTime类型
            start = start.AddSeconds(unixTimeStamp).ToLocalTime();
            // The result has Kind Local; for example, 0 gives the epoch expressed in the machine's
            // time zone.
            return start;
        }


        /// <summary>
        ///     正则表达匹配判断指定字符串是否属于中文
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static bool IsChinese(string str) {
            // Matches if any single character lies in U+4E00–U+9FA5, so mixed text also counts.
            return Regex.IsMatch(str, @"[\u4e00-\u9fa5]");
        }

        /// <summary>
        ///     正则表达匹配判断时间格式
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static bool IsValidTime(string str) {
            var pattern = @"^(0[0-9]|1[0-9]|2[0-3]):[0-5][0-9]$";
            // Accepts only two-digit 24-hour times: "09:30" matches, while "9:30" and "24:00" do
            // not.
            return Regex.IsMatch(str, pattern);
        }


        /// <summary>
        ///     转换Ical规则为Syncfusion规则格式
        /// </summary>
        /// <param name="rule"></param>
        /// <returns></returns>
        public static string ConvertToSyncfusionFormat(string rule) {
            if (string.IsNullOrEmpty(rule)) {
                return string.Empty;
            }

            try {
                var icalEvent = new CalendarEvent();
                // Parses the RRULE text. A malformed rule throws and ends in the catch below,
                // which returns an empty string.
                var pattern = new RecurrencePattern(rule);
                icalEvent.RecurrenceRules.Add(pattern);

                // 不支持按年且只按月中日期（未指定月份）的规则，过于复杂
                if (pattern.Frequency == Ical.Net.FrequencyType.Yearly &&
                    pattern.ByMonthDay.Count > 0 && pattern.ByMonth.Count == 0) {
                    // An empty result means the rule is not converted.
                    return string.Empty;
                }

                // 没有星期概念
                if (pattern.ByDay.Count == 0) {
                    return rule;
                }

                // 只有一个星期
                if (pattern.ByDay.Count == 1) {
                    // 如果头部无数字表示不是每月第几星期 无头部数字是代表每周
                    if (pattern.ByDay[0].Offset == null) {
                        return rule;
                    }

                    // 记录是第几周
                    var setPos = pattern.ByDay[0].Offset.Value;
                    // 清除头部数字，这样序列化时星期信息就不带第几周了
                    pattern.ByDay[0].Offset = null;
                    // 最后再加上第几周
                    pattern.BySetPosition =
                        new System.Collections.Generic.List<int> {
                            setPos
                        };
                    // Example: BYDAY=-1FR gives setPos -1, and the rule comes back with BYDAY=FR
                    // and BYSETPOS=-1. The text is serialized by Ical.Net rather than copied from
                    // the input.
                    return pattern.ToString();
                }

                // 有多个星期 如:FREQ=MONTHLY;BYDAY=1TU;BYDAY=2TU;BYDAY=4TU;INTERVAL=15;
                // BYSETPOS picks from all the listed weekdays together, so it holds positions of one weekday only;
                // mixed ones (1MO,2TU) stay in BYDAY as they are
                if (pattern.ByDay.Any(day => day.Offset == null || day.DayOfWeek != pattern.ByDay[0].DayOfWeek)) {
                    // Reached when any entry lacks a position or names a different weekday from
                    // the first, so only lists such as 1TU,2TU,4TU go on to be rewritten.
                    return rule;
                }
                var atlist = new System.Collections.Generic.List<int>();
                foreach (WeekDay day in pattern.ByDay) {
                    if (day.Offset != null) {
                        var pos = day.Offset.Value;
                        day.Offset = null;
                        atlist.Add(pos);
                    }
                }

                // 没有设置具体星期几
                if (atlist.Count == 0) {
                    return rule;
                }

                // For 1TU,2TU,4TU, the positions 1, 2 and 4 become BYSETPOS and the BYDAY entries
                // lose their offsets.
                pattern.BySetPosition = atlist;
                return pattern.ToString();
            } catch {
                // 忽略报错
                return string.Empty;
            }
        }
    }
}
