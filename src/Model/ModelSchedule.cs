using System;
using System.Collections.Generic;

namespace LorroRix.Model
{
    /// <summary>
    /// An event of a third-party calendar (table TProgramme, server v5/programme). The DateTime
    /// members are derived from the strings on each read, as in ModelEvents.
    /// </summary>
    public class ModelSchedule
    {
        public string calendar_id { get; set; }

        public string event_id { get; set; }

        public string content { get; set; }

        public List<string> tag_list { get; set; }

        public string target_date { get; set; }

        public string remind_date { get; set; }

        public string remind_time { get; set; }

        public string list_begin_time { get; set; }

        public string list_end_time { get; set; }

        /// <summary>
        /// 1 is all-day.
        /// </summary>
        public int list_all_day { get; set; }

        /// <summary>
        /// RRULE text of a repeating event.
        /// </summary>
        public string rule_text { get; set; }

        public string event_color { get; set; }

        public DateTime? begin_time
        {
            get { return ParsedTime.Parse(list_begin_time); }
        }

        public DateTime? end_time
        {
            get { return ParsedTime.Parse(list_end_time); }
        }

        /// <summary>
        /// remind_date plus remind_time; null without a reminder date.
        /// </summary>
        public DateTime? remind
        {
            get
            {
                if (string.IsNullOrWhiteSpace(remind_date))
                {
                    return null;
                }
                return ParsedTime.Parse(remind_date + " " + remind_time);
            }
        }
    }
}
