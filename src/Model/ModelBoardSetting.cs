/*
 * Holds one board's display and placement settings as plain read-write properties. Defaults sit in
 * the field initializers, so a new instance already has usable text and color settings. Every
 * setting without an initializer starts at zero, false or null. No setter checks ranges, and the
 * class implements no change notification, so a UI bound to an instance is not told when a value
 * changes.
 */
using LorroRix.Base;

namespace LorroRix.Model {
    public class ModelBoardSetting {
        private string _board_id;
        public string board_id {
            get { return _board_id; }
            set { _board_id = value; }
        }
        private int winMode;
        public int WinMode {
            get { return winMode; }
            set { winMode = value; }
        }
        /// <summary>
        /// The default is 0.5, and the setter stores any double as given, including values outside
        /// 0 to 1.
        /// </summary>
        private double _Opacity = 0.5;
        public double Opacity {
            get { return _Opacity; }
            set { _Opacity = value; }
        }
        /// <summary>
        /// These are WPF media colors; the background defaults to black here and the text to white
        /// below.
        /// </summary>
        private System.Windows.Media.Color _BkgColor = System.Windows.Media.Colors.Black;
        public System.Windows.Media.Color BkgColor {
            get { return _BkgColor; }
            set { _BkgColor = value; }
        }
        /// <summary>
        /// Title size, font size, border margin and font interval default to 30, 14, 16 and 1, and
        /// any int, including zero or a negative value, is stored unchecked.
        /// </summary>
        private int _TitleSize = 30;
        public int TitleSize {
            get { return _TitleSize; }
            set { _TitleSize = value; }
        }
        private int _FontSize = 14;
        public int FontSize {
            get { return _FontSize; }
            set { _FontSize = value; }
        }
        private int _BorderMargin = 16;
        public int BorderMargin {
            get { return _BorderMargin; }
            set { _BorderMargin = value; }
        }
        private int _FontInterval = 1;
        public int FontInterval {
            get { return _FontInterval; }
            set { _FontInterval = value; }
        }
        /// <summary>
        /// Kept as a font name string; nothing here checks that such a font exists.
        /// </summary>
        private string _Font = "Arial";
        public string Font {
            get { return _Font; }
            set { _Font = value; }
        }
        private System.Windows.Media.Color _FontColor = System.Windows.Media.Colors.White;
        public System.Windows.Media.Color FontColor {
            get { return _FontColor; }
            set { _FontColor = value; }
        }
        private bool _Sorption;
        public bool Sorption {
            get { return _Sorption; }
            set { _Sorption = value; }
        }
        private bool _Hide;
        public bool Hide {
            get { return _Hide; }
            set { _Hide = value; }
        }
        private bool _TodoSorption;
        public bool TodoSorption {
            get { return _TodoSorption; }
            set { _TodoSorption = value; }
        }
        private bool _DoneSorption;
        public bool DoneSorption {
            get { return _DoneSorption; }
            set { _DoneSorption = value; }
        }
        private bool _RealSorption;
        public bool RealSorption {
            get { return _RealSorption; }
            set { _RealSorption = value; }
        }
        /// <summary>
        /// Starts at 0 and accepts any int; no mapping to a day is done here.
        /// </summary>
        private int _WeekStart;
        public int WeekStart {
            get { return _WeekStart; }
            set { _WeekStart = value; }
        }
        /// <summary>
        /// Holiday and lunar display are the only flags that start true.
        /// </summary>
        private bool _DisplayHoliday = true;
        public bool DisplayHoliday {
            get { return _DisplayHoliday; }
            set { _DisplayHoliday = value; }
        }
        private bool _DisplayLunar = true;
        public bool DisplayLunar {
            get { return _DisplayLunar; }
            set { _DisplayLunar = value; }
        }
        /// <summary>
        /// These auto-properties have no initializer, so the ints start at 0 and the two weather
        /// strings at null.
        /// </summary>
        public int DisplayWeather { get; set; }
        public string WeatherAddress { get; set; }
        public string WeatherLocation { get; set; }
        public int HiddenMemoTime { get; set; }
        public int HiddenMemoTag { get; set; }
        public int HiddenEvents { get; set; }
        public int HiddenCountdowns { get; set; }
        /// <summary>
        /// TimeLineStart and TimeLineEnd are independent, and nothing keeps the start at or below
        /// the end.
        /// </summary>
        public int TimeLineStart { get; set; }
        public int TimeLineEnd { get; set; }
        /// <summary>
        /// Position and size start at 0 and are held as ints, so fractional window coordinates lose
        /// their fraction when converted to be stored here.
        /// </summary>
        private int _Top;
        public int Top {
            get { return _Top; }
            set { _Top = value; }
        }
        private int _Left;
        public int Left {
            get { return _Left; }
            set { _Left = value; }
        }
        private int _Width;
        public int Width {
            get { return _Width; }
            set { _Width = value; }
        }
        private int _Height;
        public int Height {
            get { return _Height; }
            set { _Height = value; }
        }
        private bool _Pin;
        public bool Pin {
            get { return _Pin; }
            set { _Pin = value; }
        }
        private bool _Lock;
        public bool Lock {
            get { return _Lock; }
            set { _Lock = value; }
        }
        private bool _IsMemo;
        public bool IsMemo {
            get { return _IsMemo; }
            set { _IsMemo = value; }
        }
    }
}
