/*
 * Describes one holiday row whose date is kept as text, plus a small name-and-result pair in
 * holidayResult.
 */
using System;

namespace LorroRix.Model {
    public class ModelHoliday {
        public int id { get; set; }
        public string name { get; set; }
        public string date { get; set; }
        /// <summary>
        /// Parsed on every get with no caching, and blank or unparsable text gives null, so callers
        /// must handle a missing date.
        /// </summary>
        public DateTime? dateTime {
            get {
                if (!string.IsNullOrWhiteSpace(date))
                {
                    DateTime tempDate;
                    if (DateTime.TryParse(date, out tempDate))
                    {
                        return tempDate;
                    }
                    return null;
                }
                return null;
            }
        }
        public int is_holiday { get; set; }

        /// <summary>
        /// Column names of the table, for the SQL the Local classes build.
        /// </summary>
        public static class TableColumns
        {
            /// <summary>
            /// Only stored fields have a column name here; dateTime is derived and has none.
            /// </summary>
            public const string id = "id";
            public const string date = "date";
            public const string name = "name";
            public const string is_holiday = "is_holiday";
        }
    }
    public class holidayResult
    {
        public int res { get; set; }
        public string name { get; set; }
    }
}
