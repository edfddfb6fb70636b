/*
 * Carries a plan's reminder and time-range rule as strings, with begin_time and end_time exposing
 * the range strings as nullable DateTime values. Each time property re-parses its string on every
 * read whenever the string has text, so the string wins over anything assigned through the setter.
 * An unparsable string is wiped to null during the read, so a get changes list_begin_time or
 * list_end_time.
 */
using System;

namespace LorroRix.Model
{
    /// <summary>
    /// 计划规则模型
    /// </summary>
    public class ModelPlanCondition
    {
        /// <summary>
        /// 提醒时间，2019-05-28 15:57:06
        /// </summary>
        public string target_date { get; set; }

        /// <summary>
        /// 开始时间
        /// </summary>
        public string list_begin_time { get; set; }

        /// <summary>
        /// Backing value for begin_time; it is returned as-is only when list_begin_time is null,
        /// empty or whitespace.
        /// </summary>
        private DateTime? _begin_time;

        /// <summary>
        /// 开始时间
        /// </summary>
        public DateTime? begin_time
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(list_begin_time))
                {
                    DateTime temp;
                    // DateTime.TryParse with no format provider uses the current culture, so
                    // '2019-05-28 15:57:06' yields that date and time, while text like 'abc' takes
                    // the else branch.
                    if (DateTime.TryParse(list_begin_time, out temp))
                    {
                        _begin_time = temp;
                    }
                    else {
                        _begin_time = null;
                        list_begin_time = null;//格式不对，就清空掉
                    }
                }
                return _begin_time;
            }
            set
            {
                // Setting does not touch list_begin_time, so a non-blank string replaces this
                // value on the next read.
                _begin_time = value;
            }
        }

        private DateTime? _end_time;

        /// <summary>
        /// 结束时间
        /// </summary>
        public DateTime? end_time
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(list_end_time))
                {
                    DateTime temp;
                    if (DateTime.TryParse(list_end_time, out temp))
                    {
                        _end_time = temp;
                    }
                    else
                    {
                        _end_time = null;
                        list_end_time=null;//格式不对，就清空掉
                    }
                }
                return _end_time;
            }
            set
            {
                _end_time = value;
            }
        }

        /// <summary>
        /// 结束时间
        /// </summary>
        public string list_end_time { get; set; }
        /// <summary>
        /// 提示日期，2019-06-06
        /// </summary>
        public string remind_date { get; set; }
        /// <summary>
        /// 提示时间，22:12:23
        /// </summary>
        public string remind_time { get; set; }
        /// <summary>
        /// 是否全天
        /// </summary>
        public string list_all_day { get; set; }
        /// <summary>
        /// 描述
        /// </summary>
        public string describe { get; set; }
        /// <summary>
        /// 位置
        /// </summary>
        public string position { get; set; }
    }
}
