using System;
using System.Collections.Generic;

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

        private readonly ParsedTime _done_timeEx = new ParsedTime();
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
            }
        }

        public string stick_time { get; set; }

        private readonly ParsedTime _stick_timeEx = new ParsedTime();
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
