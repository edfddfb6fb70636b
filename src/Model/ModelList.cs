using System;
using System.Collections.Generic;
using LorroRix.Common;
using LorroRix.Utils;

namespace LorroRix.Model
{
    /// <summary>
    /// A to-do or schedule item (table TList, server v5/list). The DateTime members are parsed from
    /// their strings and cached; the cache is parsed again when its string changes, a Refresh*
    /// call forces it, and a value set directly holds until the string changes.
    /// </summary>
    public class ModelList : ModelClientBase
    {
        public string list_id { get; set; }

        public string content { get; set; }

        public string checksum { get; set; }

        public string plan_id { get; set; }

        public List<string> tag_list { get; set; }

        public string done_time { get; set; }

        private DateTime? _done_timeEx;
        private string _done_timeSrc;
        private bool _done_timeParsed;
        /// <summary>
        /// Parsed from done_time until set; items from the server carry only the string.
        /// </summary>
        public DateTime? done_timeEx
        {
            get
            {
                if (!_done_timeParsed || _done_timeSrc != done_time)
                {
                    _done_timeEx = ParseTime(done_time);
                    _done_timeSrc = done_time;
                    _done_timeParsed = true;
                }
                return _done_timeEx;
            }
            set
            {
                _done_timeEx = value;
                _done_timeSrc = done_time;
                _done_timeParsed = true;
                RaisePropertyChanged("done_timeEx");
                this.client_update_timeStr = GetUserTime();
            }
        }

        public string stick_time { get; set; }

        private DateTime? _stick_timeEx;
        private string _stick_timeSrc;
        private bool _stick_timeParsed;
        /// <summary>
        /// Parsed from stick_time until set. Unpinning stores CState.dateNullDefault (1970).
        /// </summary>
        public DateTime? stick_timeEx
        {
            get
            {
                if (!_stick_timeParsed || _stick_timeSrc != stick_time)
                {
                    _stick_timeEx = ParseTime(stick_time);
                    _stick_timeSrc = stick_time;
                    _stick_timeParsed = true;
                }
                return _stick_timeEx;
            }
            set
            {
                _stick_timeEx = value;
                _stick_timeSrc = stick_time;
                _stick_timeParsed = true;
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

        private DateTime? _target_dateEx;
        private string _target_dateSrc;
        private bool _target_dateParsed;
        public DateTime? target_dateEx
        {
            get
            {
                if (!_target_dateParsed || _target_dateSrc != target_date)
                {
                    RefreshTargetDateEx();
                }
                return _target_dateEx;
            }
            set
            {
                _target_dateEx = value;
                _target_dateSrc = target_date;
                _target_dateParsed = true;
            }
        }

        public void RefreshTargetDateEx()
        {
            _target_dateEx = ParseTime(target_date);
            _target_dateSrc = target_date;
            _target_dateParsed = true;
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
                return ParseTime(remind_date + " " + remind_time);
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

        private DateTime? _begin_time;
        private string _begin_timeSrc;
        private bool _begin_timeParsed;
        public DateTime? begin_time
        {
            get
            {
                if (!_begin_timeParsed || _begin_timeSrc != list_begin_time)
                {
                    RefreshBeginTime();
                }
                return _begin_time;
            }
            set
            {
                _begin_time = value;
                _begin_timeSrc = list_begin_time;
                _begin_timeParsed = true;
            }
        }

        public void RefreshBeginTime()
        {
            _begin_time = ParseTime(list_begin_time);
            _begin_timeSrc = list_begin_time;
            _begin_timeParsed = true;
        }

        public string list_end_time { get; set; }

        private DateTime? _end_time;
        private string _end_timeSrc;
        private bool _end_timeParsed;
        public DateTime? end_time
        {
            get
            {
                if (!_end_timeParsed || _end_timeSrc != list_end_time)
                {
                    RefreshEndTime();
                }
                return _end_time;
            }
            set
            {
                _end_time = value;
                _end_timeSrc = list_end_time;
                _end_timeParsed = true;
            }
        }

        public void RefreshEndTime()
        {
            _end_time = ParseTime(list_end_time);
            _end_timeSrc = list_end_time;
            _end_timeParsed = true;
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

        public bool isWeekDay = false;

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
            if (done_timeEx == null)
            {
                return "";
            }
            DateTime doneDate = TimeZoneUtils.ConversionTimeZone(done_timeEx);
            DateTime now = CMethod.GetDateTimeNow();
            TimeSpan ts = now.Date - doneDate.Date;
            if (ts.Days <= 1)
            {
                isWeekDay = true;
                if (ts.Days == 0)
                {
                    if (CState.sysLanguage) return "今天";
                    return "Today";
                }
                if (ts.Days == 1)
                {
                    if (CState.sysLanguage) return "昨天";
                    return "Yesterday";
                }
                return "";
            }
            isWeekDay = false;
            string weekday = CState.sysLanguage ? CState.weekdaysZh[Convert.ToInt32(doneDate.DayOfWeek)] : CState.weekdayEnSim[Convert.ToInt32(doneDate.DayOfWeek)];
            return weekday + " " + doneDate.ToString("yyyy-MM-dd");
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

        private static DateTime? ParseTime(string text)
        {
            DateTime value;
            if (!string.IsNullOrWhiteSpace(text) && DateTime.TryParse(text, out value))
            {
                return value;
            }
            return null;
        }
    }
}
