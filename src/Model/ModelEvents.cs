/*
 * Event record that keeps its dates and times as strings and exposes parsed DateTime? views of
 * them. remind joins remind_date and remind_time with a space before parsing, while begin_time and
 * end_time parse list_begin_time and list_end_time. Each of these getters parses again on every
 * read while its string holds text. TableColumns lists the column names used to build SQL.
 */
using Ical.Net.DataTypes;
using System;
using LorroRix.Common;
using LorroRix.Utils;

namespace LorroRix.Model
{
    public class ModelEvents : ModelClientBase
    {
        public string list_id { get; set; }

        public string source { get; set; }

        public string content { get; set; }

        public string target_date { get; set; }

        public string remind_date { get; set; }      

        public string remind_time { get; set; }

        private DateTime? _remind = null;
        public DateTime? remind
        {
            get
            {
                // A value assigned through the setter is overwritten on the next read whenever
                // remind_date holds text. It survives only while remind_date is empty or
                // whitespace.
                if (!string.IsNullOrWhiteSpace(remind_date))
                {
                    DateTime checkTime;
                    // Example: a date string and a time string such as 08:30 are joined into one
                    // text and parsed as a single DateTime.
                    if (DateTime.TryParse(remind_date + " " + remind_time, out checkTime))
                    {
                        _remind = checkTime;
                    }
                    else
                    {
                        // A failed parse clears the cached value but leaves remind_date in place,
                        // so every later read tries and fails again.
                        _remind = null;
                    }
                }
                return _remind;
            }
            set
            {
                _remind = value;
            }
        }

        public string list_begin_time { get; set; }

        private DateTime? _begin_time = null;
        public DateTime? begin_time
        {
            get
            {
                // Same rule as remind: while list_begin_time holds text, each read parses it again
                // and replaces whatever the setter stored.
                if (!string.IsNullOrWhiteSpace(list_begin_time))
                {
                    DateTime valueDate;
                    if (DateTime.TryParse(list_begin_time, out valueDate))
                    {
                        _begin_time = valueDate;
                    }
                    else
                    {
                        // Unlike in remind, a bad string is also cleared here. Later reads stop
                        // parsing and return the setter's value, which is null until one is set.
                        _begin_time = null;
                        list_begin_time = null;
                    }
                }
                return _begin_time;
            }
            set
            {
                _begin_time = value;
            }
        }

        public string list_end_time { get; set; }

        private DateTime? _end_time = null;
        public DateTime? end_time
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(list_end_time))
                {
                    DateTime valueDate;
                    if (DateTime.TryParse(list_end_time, out valueDate))
                    {
                        _end_time = valueDate;
                    }
                    else
                    {
                        // As with begin_time, the bad string is dropped, so the next read returns
                        // the cached null without retrying.
                        _end_time = null;
                        list_end_time = null;
                    }
                }
                return _end_time;
            }
            set
            {
                _end_time = value;
            }
        }

        public string list_all_day { get; set; }

        public string describe { get; set; }

        public string position { get; set; }

        public string freq { get; set; }

        public string event_color { get; set; }

        /// <summary>
        /// Column names of the table, for the SQL the Local classes build.
        /// </summary>
        public static class TableColumns
        {
            /// <summary>
            /// Each value is a literal column name, so renaming a constant does not change the
            /// column it supplies.
            /// </summary>
            public const string uid = "uid";
            public const string list_id = "list_id";
            public const string source = "source";
            public const string content = "content";
            public const string create_time = "create_time";
            public const string modify_time = "modify_time";
            public const string state = "state";
            public const string target_date = "target_date";
            public const string remind_date = "remind_date";
            public const string remind_time = "remind_time";
            public const string list_begin_time = "list_begin_time";
            public const string list_end_time = "list_end_time";
            public const string list_all_day = "list_all_day";
            public const string describe = "describe";
            public const string position = "position";
            public const string freq = "freq";
            public const string event_color = "event_color";
        }
    }
}
