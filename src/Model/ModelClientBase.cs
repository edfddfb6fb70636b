/*
 * Base for client records. uid and state raise change notifications through NotificationObject.
 * Each timestamp is held both as raw text and as a lazily parsed DateTime?. The string properties
 * raise no notification, and the parsed value is cached, so changing the text later has no effect
 * while a cached value from 1970 or later remains.
 */
using LorroRix.Base;
using LorroRix.Common;
using System;

namespace LorroRix.Model
{
    public class ModelClientBase : NotificationObject
    {
        private long _uid;
        public long uid
        {
            get
            {
                return _uid;
            }
            set
            {
                _uid = value;
                RaisePropertyChanged("uid");
            }
        }

        public string create_time { get; set; }
        private DateTime? _create_timeEx;
        /// <summary>
        /// The getter parses create_time only when the cache is null or before the year 1970, and
        /// text that fails to parse yields CState.dateNullDefault. Setting null forces the next get
        /// to parse the text again. Updating the cache inside the getter raises no notification.
        /// </summary>
        public DateTime? create_timeEx
        {
            get
            {
                var tempVal = new DateTime();
                if (_create_timeEx == null || _create_timeEx.Value.Year < 1970)
                {
                    if (DateTime.TryParse(create_time, out tempVal))
                    {
                        _create_timeEx = tempVal;
                    }
                    else
                    {
                        _create_timeEx = CState.dateNullDefault;
                    }
                }
                return _create_timeEx;
            }
            set
            {
                _create_timeEx = value;
                RaisePropertyChanged("create_timeEx");
            }
        }
        public string modify_time { get; set; }
        private DateTime? _modify_timeEx;
        /// <summary>
        /// Follows the same caching and fallback rules as create_timeEx, reading modify_time.
        /// </summary>
        public DateTime? modify_timeEx
        {
            get
            {
                var tempVal = new DateTime();
                if (_modify_timeEx == null || _modify_timeEx.Value.Year < 1970)
                {
                    if (DateTime.TryParse(modify_time, out tempVal))
                    {
                        _modify_timeEx = tempVal;
                    }
                    else
                    {
                        _modify_timeEx = CState.dateNullDefault;
                    }
                }
                return _modify_timeEx;
            }
            set
            {
                _modify_timeEx = value;
                RaisePropertyChanged("modify_timeEx");
            }
        }
        /// <summary>
        /// A new record starts with state 1.
        /// </summary>
        private int _state = 1;
        public int state
        {
            get
            {
                return _state;
            }
            set
            {
                _state = value;
                RaisePropertyChanged("state");
            }
        }
    }
}
