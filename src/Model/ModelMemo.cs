using System;
using System.Collections.Generic;
using LorroRix.Common;

namespace LorroRix.Model
{
    /// <summary>
    /// A memo (table TMemo, server v5/memo). State 1 normal, 2 deleted, 3 done (archived). The done
    /// and stick times are parsed from their strings until set, as in ModelList.
    /// </summary>
    public class ModelMemo : ModelClientBase
    {
        public string memo_id { get; set; }

        public string board_id { get; set; }

        public string content { get; set; }

        public string checksum { get; set; }

        public int memo_type { get; set; }

        public string memo_name { get; set; }

        public List<string> tag_list { get; set; }

        public string done_time { get; set; }

        private DateTime? _done_timeEx;
        private string _done_timeSrc;
        private bool _done_timeParsed;
        public DateTime? done_timeEx
        {
            get
            {
                if (!_done_timeParsed || _done_timeSrc != done_time)
                {
                    DateTime value;
                    _done_timeEx = !string.IsNullOrWhiteSpace(done_time) && DateTime.TryParse(done_time, out value) ? value : (DateTime?)null;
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
            }
        }

        public string stick_time { get; set; }

        private DateTime? _stick_timeEx;
        private string _stick_timeSrc;
        private bool _stick_timeParsed;
        public DateTime? stick_timeEx
        {
            get
            {
                if (!_stick_timeParsed || _stick_timeSrc != stick_time)
                {
                    DateTime value;
                    _stick_timeEx = !string.IsNullOrWhiteSpace(stick_time) && DateTime.TryParse(stick_time, out value) ? value : (DateTime?)null;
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
        /// Pinned when the stick time lies after CState.dateNull; unpinning stores 1970.
        /// </summary>
        public bool IsStick
        {
            get
            {
                return stick_timeEx != null && stick_timeEx > CState.dateNull;
            }
        }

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
        /// A draft the memo widget has just added and not saved yet.
        /// </summary>
        public bool is_new_memo { get; set; }
    }
}
