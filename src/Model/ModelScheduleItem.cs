using System;

namespace LorroRix.Model
{
    /// <summary>
    /// One row of the schedule widget (uScheduleItem's data); has_schedule false is the row that
    /// says a day has nothing.
    /// </summary>
    public class ModelScheduleItem
    {
        public string schedule_id { get; set; }

        public string uniqueId { get; set; }

        public bool has_schedule { get; set; } = true;

        public bool is_virtual { get; set; }

        public bool is_third { get; set; }

        public bool is_done { get; set; }

        public bool is_allday { get; set; }

        public bool is_expire { get; set; }

        public bool display_time { get; set; }

        public string ScheduleContent { get; set; }

        /// <summary>
        /// HH:mm
        /// </summary>
        public string StartTime { get; set; }

        /// <summary>
        /// HH:mm, or 24:00 for a segment that runs to the end of the day.
        /// </summary>
        public string EndTime { get; set; }

        /// <summary>
        /// Date shown in the row's date column; null on rows that do not show it.
        /// </summary>
        public DateTime? ScheduleDate { get; set; }

        /// <summary>
        /// Midnight of the row's day.
        /// </summary>
        public DateTime StartTimeEx { get; set; }

        /// <summary>
        /// Sort key within the day.
        /// </summary>
        public DateTime BeginTimeEx { get; set; }

        public ModelList modelList { get; set; }
    }
}
