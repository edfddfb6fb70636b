/*
 * Grid that holds layout and font settings as plain CLR properties and reports each change through
 * INotifyPropertyChanged, so XAML inside it can bind to them. Every setter stores the value and
 * then raises PropertyChanged with its own name, even when the value did not change. These are not
 * dependency properties, so they can act as binding sources but not as binding targets or style
 * setters.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;

namespace LorroRix.ViewCtrl
{
    class uGrid : System.Windows.Controls.Grid, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Virtual and protected internal, so subclasses and code in the same assembly can raise or
        /// intercept change notifications.
        /// </summary>
        protected internal virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #region 属性
        //主键
        private string _boardId;
        /// <summary>
        /// The name string passed to OnPropertyChanged must match the property name exactly, or
        /// bindings on this property will not refresh.
        /// </summary>
        public string boardId { get { return _boardId; } set { _boardId = value; OnPropertyChanged("boardId"); } }

        #region 面板属性
        //字体
        private FontFamily _mFont = new FontFamily("Microsoft YaHei UI");
        /// <summary>
        /// Defaults to the Microsoft YaHei UI family, with a new FontFamily instance for each
        /// uGrid.
        /// </summary>
        public FontFamily mFont { get { return _mFont; } set { _mFont = value; OnPropertyChanged("mFont"); } }

        //字体颜色
        private System.Windows.Media.Brush _mFontColor = new SolidColorBrush(Colors.White);
        /// <summary>
        /// Both font brushes start as separate white SolidColorBrush instances, so mutating one
        /// brush leaves the other unchanged.
        /// </summary>
        public System.Windows.Media.Brush mFontColor { get { return _mFontColor; } set { _mFontColor = value; OnPropertyChanged("mFontColor"); } }
        //副字体颜色
        private System.Windows.Media.Brush _mFontColorSub = new SolidColorBrush(Colors.White);
        public System.Windows.Media.Brush mFontColorSub { get { return _mFontColorSub; } set { _mFontColorSub = value; OnPropertyChanged("mFontColorSub"); } }

        //主标题大小
        private int _mTitleSize = 30;
        /// <summary>
        /// Title, subtitle and body font sizes default to 30, 20 and 16.
        /// </summary>
        public int mTitleSize { get { return _mTitleSize; } set { _mTitleSize = value; OnPropertyChanged("mTitleSize"); } }

        //副标题大小
        private int _mTitleSizeSub = 20;
        public int mTitleSizeSub { get { return _mTitleSizeSub; } set { _mTitleSizeSub = value; OnPropertyChanged("mTitleSizeSub"); } }

        //字体大小
        private int _mFontSize = 16;
        public int mFontSize { get { return _mFontSize; } set { _mFontSize = value; OnPropertyChanged("mFontSize"); } }

        //字体间间距
        private Thickness _mFontInterval = new Thickness(0, 7, 0, 7);
        /// <summary>
        /// Defaults to 7 above and below and 0 on the sides.
        /// </summary>
        public Thickness mFontInterval { get { return _mFontInterval; } set { _mFontInterval = value; OnPropertyChanged("mFontInterval"); } }

        //整体间距
        private Thickness _mCirclePadding;
        /// <summary>
        /// Thickness and double fields without an initializer start at zero.
        /// </summary>
        public Thickness mCirclePadding { get { return _mCirclePadding; } set { _mCirclePadding = value; OnPropertyChanged("mCirclePadding"); } }

        //大板块外轮廓边距
        private Thickness _mBoardMarginMain;
        public Thickness mBoardMarginMain { get { return _mBoardMarginMain; } set { _mBoardMarginMain = value; OnPropertyChanged("mBoardMarginMain"); } }

        //副板块外轮廓边距
        private Thickness _mBoardMarginSub;
        public Thickness mBoardMarginSub { get { return _mBoardMarginSub; } set { _mBoardMarginSub = value; OnPropertyChanged("mBoardMarginSub"); } }

        //椭圆板块边距
        private Thickness _mEllipseMargin;
        public Thickness mEllipseMargin { get { return _mEllipseMargin; } set { _mEllipseMargin = value; OnPropertyChanged("mEllipseMargin"); } }

        //副板块高度
        private double _mBoardHeight;
        public double mBoardHeight { get { return _mBoardHeight; } set { _mBoardHeight = value; OnPropertyChanged("mBoardHeight"); } }

        //副板块外轮廓边距2
        private Thickness _mBoardMarginSubTwo;
        public Thickness mBoardMarginSubTwo { get { return _mBoardMarginSubTwo; } set { _mBoardMarginSubTwo = value; OnPropertyChanged("mBoardMarginSubTwo"); } }

        //主板块宽度
        private double _mBoardMainWidth;
        public double mBoardMainWidth { get { return _mBoardMainWidth; } set { _mBoardMainWidth = value; OnPropertyChanged("mBoardMainWidth"); } }
        //隐藏Y面板
        private int _mHiddenTime = 1;
        /// <summary>
        /// Both hidden settings are ints, not bools, and start at 1.
        /// </summary>
        public int mHiddenTime { get { return _mHiddenTime; } set { _mHiddenTime = value; OnPropertyChanged("mHiddenTime"); } }

        //隐藏X面板
        private int _mHiddenTag = 1;
        public int mHiddenTag { get { return _mHiddenTag; } set { _mHiddenTag = value; OnPropertyChanged("mHiddenTag"); } }

        //页面是否锁定
        private bool _pageLock;
        /// <summary>
        /// Starts false, as does IsShowControl.
        /// </summary>
        public bool pageLock { get { return _pageLock; } set { _pageLock = value; OnPropertyChanged("pageLock"); } }

        //控件是否显示
        private bool _IsShowControl;
        public bool IsShowControl { get { return _IsShowControl; } set { _IsShowControl = value; OnPropertyChanged("IsShowControl"); } }

        #endregion

        #endregion

    }
}
