using System;
using System.Collections.Generic;

namespace LorroRix.Model
{
    /// <summary>
    /// A to-do or schedule item (table TList, server v5/list). The DateTime members are parsed from
    /// their strings and cached (ParsedTime); a Refresh* call forces the parse.
    /// </summary>
    public class ModelList : ModelClientBase
    {
        public string list_id { get; set; }

        public string content { get; set; }

        public string checksum { get; set; }

        public string plan_id { get; set; }

        public List<string> tag_list { get; set; }

        public string done_time { get; set; }

        private readonly ParsedTime _done_timeEx = new ParsedTime();
        /// <summary>
        /// Parsed from done_time until set; items from the server carry only the string.
        /// </summary>
        public DateTime? done_timeEx
        {
            get
            {
                return _done_timeEx.Get(done_time);
            }
            set
            {
                _done_timeEx.Set(value, done_time);
                RaisePropertyChanged("done_timeEx");
                this.client_update_timeStr = GetUserTime();
            }
        }

        public string stick_time { get; set; }

        private readonly ParsedTime _stick_timeEx = new ParsedTime();
        /// <summary>
        /// Parsed from stick_time until set. Unpinning stores CState.dateNullDefault (1970).
        /// </summary>
        public DateTime? stick_timeEx
        {
            get
            {
                return _stick_timeEx.Get(stick_time);
            }
            set
            {
                _stick_timeEx.Set(value, stick_time);
                RaisePropertyChanged("stick_timeEx");
            }
        }

        /// <summary>
        /// Pinned when the stick time lies after CState.dateNull.
        /// </summary>
        public bool IsStickList
        {
            get
            {
                return stick_timeEx.HasValue && stick_timeEx.Value > CState.dateNull;
            }
        }

        /// <summary>
        /// Countdown date, yyyy-MM-dd.
        /// </summary>
        public string target_date { get; set; }

        private readonly ParsedTime _target_dateEx = new ParsedTime();
        public DateTime? target_dateEx
        {
            get
            {
                return _target_dateEx.Get(target_date);
            }
            set
            {
                _target_dateEx.Set(value, target_date);
            }
        }

        public void RefreshTargetDateEx()
        {
            _target_dateEx.Refresh(target_date);
        }

        public string remind_date { get; set; }

        public string remind_time { get; set; }

        /// <summary>
        /// remind_date plus remind_time; null when either is missing or they do not parse.
        /// </summary>
        public DateTime? remind
        {
            get
            {
                if (string.IsNullOrWhiteSpace(remind_date) || string.IsNullOrWhiteSpace(remind_time))
                {
                    return null;
                }
                return ParsedTime.Parse(remind_date + " " + remind_time);
            }
        }

        /// <summary>
        /// The reminder as the tips window shows it; empty without a reminder.
        /// </summary>
        public string remindText
        {
            get
            {
                DateTime? value = remind;
                return value.HasValue ? value.Value.ToString("MM-dd HH:mm") : string.Empty;
            }
        }

        /// <summary>
        /// yyyy-MM-dd HH:mm[:ss]
        /// </summary>
        public string list_begin_time { get; set; }

        private readonly ParsedTime _begin_time = new ParsedTime();
        public DateTime? begin_time
        {
            get
            {
                return _begin_time.Get(list_begin_time);
            }
            set
            {
                _begin_time.Set(value, list_begin_time);
            }
        }

        public void RefreshBeginTime()
        {
            _begin_time.Refresh(list_begin_time);
        }

        public string list_end_time { get; set; }

        private readonly ParsedTime _end_time = new ParsedTime();
        public DateTime? end_time
        {
            get
            {
                return _end_time.Get(list_end_time);
            }
            set
            {
                _end_time.Set(value, list_end_time);
            }
        }

        public void RefreshEndTime()
        {
            _end_time.Refresh(list_end_time);
        }

        /// <summary>
        /// "0" is not all-day; any other value counts as all-day.
        /// </summary>
        public string list_all_day { get; set; }

        public string describe { get; set; }

        public string position { get; set; }

        /// <summary>
        /// Local only; not sent to the server.
        /// </summary>
        public string list_color { get; set; }

        /// <summary>
        /// An occurrence generated from a repeat plan, not stored.
        /// </summary>
        public bool isVirtual { get; set; }

        /// <summary>
        /// Built from a third-party calendar.
        /// </summary>
        public bool IsThird { get; set; }

        public string calendar_id { get; set; }

        /// <summary>
        /// calendar_id plus the occurrence number, which tells repeats of one event apart.
        /// </summary>
        public string calendar_index { get; set; }

        /// <summary>
        /// The plan's plan_rule, for items a plan generates.
        /// </summary>
        public string freq { get; set; }

        private bool _isTimeVisible;
        /// <summary>
        /// Marks the first item of each day in the done list.
        /// </summary>
        public bool isTimeVisible
        {
            get { return _isTimeVisible; }
            set
            {
                if (value != _isTimeVisible)
                {
                    _isTimeVisible = value;
                    RaisePropertyChanged("isTimeVisible");
                }
            }
        }

        private string _update_timeStr;
        public string client_update_timeStr
        {
            get
            {
                return _update_timeStr;
            }
            set
            {
                if (value != _update_timeStr)
                {
                    _update_timeStr = value;
                    RaisePropertyChanged("client_update_timeStr");
                }
            }
        }

        /// <summary>
        /// Call this when the current day or the language changes, so that Today and Yesterday stay
        /// correct.
        /// </summary>
        public void RefreshTimeStr()
        {
            this.client_update_timeStr = GetUserTime();
        }

        /// <summary>
        /// Today or Yesterday for the done date, otherwise the weekday plus the date, as
        /// ModelArchive shows it.
        /// </summary>
        private string GetUserTime()
        {
            bool isWeekDay = false;
            return ModelArchive.GetUserTime(done_timeEx, ref isWeekDay);
        }

        /// <summary>
        /// A schedule: the item has a begin time.
        /// </summary>
        public bool IsEvent()
        {
            return begin_time.HasValue;
        }

        /// <summary>
        /// A countdown: the item has a target date.
        /// </summary>
        public bool IsCountDown()
        {
            return target_dateEx.HasValue;
        }

        /// <summary>
        /// Begin and end fall on different days.
        /// </summary>
        public bool IsCrossDaySchedule()
        {
            return begin_time.HasValue && end_time.HasValue && end_time.Value.Date > begin_time.Value.Date;
        }

        /// <summary>
        /// Every date from the begin date to the end date, both included; empty without both times
        /// or when the end lies before the begin.
        /// </summary>
        public List<DateTime> GetCrossScheduleDateArray()
        {
            var dates = new List<DateTime>();
            if (!begin_time.HasValue || !end_time.HasValue)
            {
                return dates;
            }
            for (DateTime day = begin_time.Value.Date; day <= end_time.Value.Date; day = day.AddDays(1))
            {
                dates.Add(day);
            }
            return dates;
        }
    }
}
