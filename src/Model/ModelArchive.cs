/*
 * Bindable archive entry that is either a list or a memo, as flagged by is_list and is_memo, with
 * the matching ModelList or ModelMemo attached. The raw done_time string is parsed lazily into
 * done_timeEx. From that value GetUserTime builds the display text kept in client_update_timeStr:
 * Today or Yesterday for recent days, otherwise a weekday and a yyyy-MM-dd date. The static
 * overload lets ModelList produce the same text, and its ref flag reports which form was used.
 */
using System;
using LorroRix.Base;
using LorroRix.Common;
using LorroRix.Utils;

namespace LorroRix.Model
{
    public class ModelArchive : NotificationObject
    {
        private bool _is_list;
        public bool is_list
        {
            get { return _is_list; }
            set
            {
                _is_list = value;
                RaisePropertyChanged("is_list");
            }
        }

        private bool _is_memo;
        public bool is_memo
        {
            get { return _is_memo; }
            set
            {
                _is_memo = value;
                RaisePropertyChanged("is_memo");
            }
        }



        private string _archive_id;
        public string archive_id
        {
            get { return _archive_id; }
            set
            {
                _archive_id = value;
                RaisePropertyChanged("archive_id");
            }
        }

        private string _memo_name;
        public string memo_name
        {
            get { return _memo_name; }
            set
            {
                _memo_name = value;
                RaisePropertyChanged("memo_name");
            }
        }

        private string _content;
        public string content
        {
            get { return _content; }
            set
            {
                _content = value;
                RaisePropertyChanged("content");
            }
        }

        public ModelList modelList { get; set; }

        public ModelMemo modelMemo { get; set; }

        public string done_time { get; set; }

        private DateTime? _done_timeEx = null;
        /// <summary>
        /// 备忘录的最后更新时间
        /// </summary>
        public DateTime? done_timeEx
        {
            get
            {
                // Parsing runs only while no value is cached. Once a value is parsed, later
                // changes to done_time are ignored until done_timeEx is set back to null.
                if ((_done_timeEx == null) && (!string.IsNullOrWhiteSpace(done_time)))
                {
                    DateTime valueDate;
                    if (DateTime.TryParse(done_time, out valueDate))
                    {
                        _done_timeEx = valueDate;
                    }
                    else
                    {
                        // On a bad string both the cache and done_time are cleared, so later reads
                        // skip the parse and return null instead of retrying.
                        _done_timeEx = null;
                        done_time = null;
                    }
                }
                return _done_timeEx;
            }
            set
            {
                // Setting null here makes the GetUserTime call that follows parse done_time again,
                // as long as it still holds text.
                _done_timeEx = value;
                RaisePropertyChanged("done_time");
                this.client_update_timeStr = GetUserTime();
            }
        }

        /// <summary>
        /// client_update_timeStr
        /// </summary>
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
        /// Written through the ref parameter of GetUserTime: true for the Today/Yesterday form,
        /// false for the weekday-and-date form.
        /// </summary>
        public bool isWeekDay = false;


        private bool _isTimeVisible;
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

        /// <summary>
        /// The text is relative to the current date and is stored only once, so call this when the
        /// day may have changed to recompute it.
        /// </summary>
        public void RefreshTimeStr()
        {
            this.client_update_timeStr = GetUserTime();
        }

        private string GetUserTime()
        {
            return GetUserTime(done_timeEx, ref isWeekDay);
        }

        /// <summary>
        /// The text of GetUserTime for any done time; ModelList shows its done list the same way.
        /// </summary>
        internal static string GetUserTime(DateTime? done_timeEx, ref bool isWeekDay)
        {
            if (done_timeEx == null || done_timeEx == null)
            {
                return "";
            }
            DateTime doneDate = TimeZoneUtils.ConversionTimeZone(done_timeEx);
            DateTime now = CMethod.GetDateTimeNow();
            // Only calendar dates are compared, so the time of day does not matter. Done at 23:59
            // with now at 00:01 the next day gives Days 1, which shows Yesterday.
            TimeSpan ts = now.Date - doneDate.Date;
            // A done date later than today gives negative Days, which also enters this branch. It
            // sets the flag to true and falls through to the empty string.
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
            else
            {
                isWeekDay = false;
                string weekday = "";
                if (CState.sysLanguage)
                {
                    // DayOfWeek converts to 0 for Sunday through 6 for Saturday, and that index
                    // picks the name from the CState array.
                    weekday = CState.weekdaysZh[Convert.ToInt32(doneDate.DayOfWeek)];
                }
                else
                {
                    weekday = CState.weekdayEnSim[Convert.ToInt32(doneDate.DayOfWeek)];
                }
                // Example: a date done four days ago on a Thursday gives the name at index 4, a
                // space, and the date as yyyy-MM-dd.
                return weekday + " " + doneDate.ToString("yyyy-MM-dd");
            }
        }
    }
}
