/*
 * Settings of one plugin window: mode, the Sorption flag, layout, opacity, colors, font size,
 * position and the board it shows. None of its properties raise change notifications. The backing
 * fields supply defaults of mode 0, Sorption false, opacity 0.5, black background, white text and
 * font size 16.
 */
using System;
using System.Windows.Media;
using LorroRix.Common;

namespace LorroRix.Model
{
    public class ModelPlugin
    {
        public string pluginId { get; set; }
        public long uid { get; set; }
        private int winMode = 0;
        public int WinMode
        {
            get { return winMode; }
            set { winMode = value; }
        }
        private bool _Sorption = false;
        public bool Sorption
        {
            get { return _Sorption; }
            set { _Sorption = value; }
        }
        public int Layout { get; set; }
        private double _Opacity = 0.5;
        public double Opacity
        {
            get { return _Opacity; }
            set { _Opacity = value; }
        }

        private Color _BkgColor = Colors.Black;
        public Color BkgColor
        {
            get { return _BkgColor; }
            set { _BkgColor = value; }
        }

        private Color _FontColor = Colors.White;
        public Color FontColor
        {
            get { return _FontColor; }
            set { _FontColor = value; }
        }
        private int _FontSize = 16;
        public int FontSize
        {
            get { return _FontSize; }
            set { _FontSize = value; }
        }


        public string Position { get; set; }
       
        public int board_type { get; set; }

        public string board_id { get; set; }

        public string create_time { get; set; }

        private DateTime? _create_timeEx = null;
        public DateTime? create_timeEx
        {
            get
            {
                // Parsing runs while nothing is cached or the cached year is before 1970, so a
                // value set with year 1969 is replaced from create_time on the next read.
                if ((_create_timeEx == null) || (_create_timeEx.Value.Year < 1970))
                {
                    DateTime valueDate;
                    if (DateTime.TryParse(create_time, out valueDate))
                    {
                        _create_timeEx = valueDate;
                    }
                    else
                    {
                        // An unparsable or null create_time yields CState.dateNullDefault. If that
                        // value's year is before 1970, the parse is tried again on every read.
                        _create_timeEx = CState.dateNullDefault;
                    }
                }
                return _create_timeEx;
            }
            set
            {
                _create_timeEx = value;
            }
        }

        public int state { get; set; }

        public int isLock { get; set; }
    }
}
