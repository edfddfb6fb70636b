/*
 * A WPF list item for a completed memo: it shows a title and a content block, plus restore and
 * delete buttons that appear while the mouse is over it unless PageLock is set. Values arrive
 * through dependency properties, normally from bindings. The MemoName and DoneContent callbacks
 * take tooltip text from the memo in the DataContext, and mFontSize pushes its size into both text
 * blocks. Pressing a button raises a bubbling routed event that parents subscribe to through
 * BtnChangeEx or BtnDeleteEx. ContentWidth is a plain property that notifies through
 * PropertyChanged and follows the control's width.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace LorroRix.ViewCtrl
{
    /// <summary>
    /// uMemoDoneItem.xaml 的交互逻辑
    /// </summary>
    public partial class uMemoDoneItem : UserControl, INotifyPropertyChanged
    {
        public uMemoDoneItem()
        {
            // InitializeComponent must run first, because the named elements btnDel and btnChange
            // are null until the XAML has been loaded.
            InitializeComponent();

            // The button backgrounds come from the shared brush lookup by key, not from XAML.
            btnDel.Background = Module.GlobalGdiResources.GetBrush("Ndel2");

            btnChange.Background = Module.GlobalGdiResources.GetBrush("tipBack");

            // The tooltips are bound by resource key rather than given fixed text, so the text
            // follows any later replacement of that resource.
            Utils.ResourceUtils.SetDynamicResourceKey(btnChange, ToolTipProperty, "RestoreNoteTip");
            Utils.ResourceUtils.SetDynamicResourceKey(btnDel, ToolTipProperty, "ButtonDeleteEaasyTip");
        }

        public static readonly DependencyProperty PageLockProperty = DependencyProperty.Register("PageLock", typeof(bool), typeof(uMemoDoneItem), new PropertyMetadata(false));

        public static readonly DependencyProperty ClientUpdateTimeStrProperty = DependencyProperty.Register("ClientUpdateTimeStr", typeof(string), typeof(uMemoDoneItem), new PropertyMetadata(null));

        public static readonly DependencyProperty IsTimeVisibleProperty = DependencyProperty.Register("IsTimeVisible", typeof(bool), typeof(uMemoDoneItem), new PropertyMetadata(false));

        /// <summary>
        /// No default value is given here, so MemoName starts as null, and the callback runs only
        /// when a value is actually set.
        /// </summary>
        public static readonly DependencyProperty MemoNameProperty = DependencyProperty.Register("MemoName", typeof(string), typeof(uMemoDoneItem), new PropertyMetadata(MemoNamePropertyChangedCallback));

        public static readonly DependencyProperty DoneContentProperty = DependencyProperty.Register("DoneContent", typeof(string), typeof(uMemoDoneItem), new PropertyMetadata(DoneContentPropertyChangedCallback));

        public static readonly DependencyProperty mFontColorProperty = DependencyProperty.Register("mFontColor", typeof(Brush), typeof(uMemoDoneItem), new PropertyMetadata(null));

        /// <summary>
        /// The int default is 0, which the callback ignores, so the text blocks keep their XAML
        /// font size until a positive value is assigned.
        /// </summary>
        public static readonly DependencyProperty mFontSizeProperty = DependencyProperty.Register("mFontSize", typeof(int), typeof(uMemoDoneItem), new PropertyMetadata(mFontSizePropertyChangedCallback));

        public static readonly DependencyProperty mBoardMarginMainProperty = DependencyProperty.Register("mBoardMarginMain", typeof(Thickness), typeof(uMemoDoneItem), new PropertyMetadata(new Thickness()));

        public static readonly DependencyProperty mEllipseMarginProperty = DependencyProperty.Register("mEllipseMargin", typeof(Thickness), typeof(uMemoDoneItem), new PropertyMetadata(new Thickness()));


        /// <summary>
        /// Title and content visibility are decided only when the control loads; an empty or null
        /// string collapses its block so it takes no space. Later changes to MemoName or
        /// DoneContent do not run this check again.
        /// </summary>
        private void uListMemoItem_Loaded(object sender, RoutedEventArgs e)
        {

            if (MemoName == null || MemoName.Length == 0)
            {
                GdTitle.Visibility = Visibility.Collapsed;
            }
            else
            {
                GdTitle.Visibility = Visibility.Visible;
            }
            if (DoneContent == null || DoneContent.Length == 0)
            {
                GdContent.Visibility = Visibility.Collapsed;
            }
            else
            {
                GdContent.Visibility = Visibility.Visible;
            }
        }

        private void uListMemoItem_MouseEnter(object sender, MouseEventArgs e)
        {
            // While PageLock is true the buttons stay hidden, so a locked page offers no restore
            // or delete action.
            if (PageLock) return;

            btnDel.Visibility = Visibility.Visible;
            btnChange.Visibility = Visibility.Visible;
        }

        private void uListMemoItem_MouseLeave(object sender, MouseEventArgs e)
        {
            // Hidden, unlike Collapsed, keeps the buttons' layout space, so the row does not
            // reflow each time the mouse enters or leaves.
            btnDel.Visibility = Visibility.Hidden;
            btnChange.Visibility = Visibility.Hidden;
        }

        private void uListMemoItem_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // A zero width, such as before the first layout pass, is skipped so ContentWidth keeps
            // its last value.
            if (e.NewSize.Width > 0)
            {
                // The width is reduced by 18 and clamped at zero. For example, a width of 100
                // gives 82 and a width of 10 gives 0.
                double num = e.NewSize.Width - 18.0;
                ContentWidth = ((num < 0.0) ? 0.0 : num);
            }
        }

        /// <summary>
        /// A backing field is used instead of a dependency property, so bindings learn about
        /// changes only through RaisePropertyChanged.
        /// </summary>
        private double _ContentWidth;

        public double ContentWidth
        {
            get
            {
                return _ContentWidth;
            }
            set
            {
                _ContentWidth = value;
                this.RaisePropertyChanged("ContentWidth");
            }
        }

        public bool PageLock
        {
            get
            {
                return (bool)GetValue(PageLockProperty);
            }
            set
            {
                SetValue(PageLockProperty, value);
            }
        }

        public string ClientUpdateTimeStr
        {
            get
            {
                return (string)GetValue(ClientUpdateTimeStrProperty);
            }
            set
            {
                SetValue(ClientUpdateTimeStrProperty, value);
            }
        }

        public bool IsTimeVisible
        {
            get
            {
                return (bool)GetValue(IsTimeVisibleProperty);
            }
            set
            {
                SetValue(IsTimeVisibleProperty, value);
            }
        }

        public string MemoName
        {
            get
            {
                return (string)GetValue(MemoNameProperty);
            }
            set
            {
                SetValue(MemoNameProperty, value);
            }
        }
        /// <summary>
        /// The tooltip is built from the ModelArchive's memo in the DataContext, not from the new
        /// MemoName value. If the DataContext is not yet a ModelArchive, or it has no memo, the
        /// tooltip is left unchanged.
        /// </summary>
        private static void MemoNamePropertyChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var model = sender as uMemoDoneItem;
            if (model != null)
            {
                var tt = model.DataContext as Model.ModelArchive;
                if (tt != null && tt.modelMemo != null)
                {
                    model.TbTitleDone.ToolTip = Common.CMethod.GetTipsByMemo(tt.modelMemo);
                }
            }
        }

        public string DoneContent
        {
            get
            {
                return (string)GetValue(DoneContentProperty);
            }
            set
            {
                SetValue(DoneContentProperty, value);
            }
        }
        /// <summary>
        /// This mirrors the MemoName callback but sets the tooltip on the content block, from the
        /// same memo.
        /// </summary>
        private static void DoneContentPropertyChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var model = sender as uMemoDoneItem;
            if (model != null)
            {
                var tt = model.DataContext as Model.ModelArchive;
                if (tt != null && tt.modelMemo != null)
                {
                    model.TbContentDone.ToolTip = Common.CMethod.GetTipsByMemo(tt.modelMemo);
                }
            }
        }

        public Brush mFontColor
        {
            get
            {
                return (Brush)GetValue(mFontColorProperty);
            }
            set
            {
                SetValue(mFontColorProperty, value);
            }
        }

        public int mFontSize
        {
            get
            {
                return (int)GetValue(mFontSizeProperty);
            }

            set
            {
                SetValue(mFontSizeProperty, value);
            }
        }
        private static void mFontSizePropertyChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var model = sender as uMemoDoneItem;
            if (model != null)
            {
                // The unboxing cast is sound because the property is registered as int; zero or
                // negative sizes are ignored. For example, 14 sets both blocks to 14.
                var n = (int)e.NewValue;
                if (n > 0)
                {
                    model.TbTitleDone.FontSize = n;
                    model.TbContentDone.FontSize = n;
                }
            }
        }

        public Thickness mBoardMarginMain
        {
            get
            {
                return (Thickness)GetValue(mBoardMarginMainProperty);
            }
            set
            {
                SetValue(mBoardMarginMainProperty, value);
            }
        }

        public Thickness mEllipseMargin
        {
            get
            {
                return (Thickness)GetValue(mEllipseMarginProperty);
            }
            set
            {
                SetValue(mEllipseMarginProperty, value);
            }
        }

        /// <summary>
        /// This runs on PreviewMouseDown, the tunnelling phase of a press, so the event fires as
        /// soon as the button is pressed rather than on release. The sender is compared with each
        /// named button to choose which routed event to raise, with this control as the source.
        /// </summary>
        private void btnOperateHandle_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (sender == btnChange)
            {
                var arg = new RoutedEventArgs(BtnChangeEvent, this);
                this.RaiseEvent(arg);
            }
            else if (sender == btnDel)
            {
                var arg = new RoutedEventArgs(BtnDeleteEvent, this);
                this.RaiseEvent(arg);
            }
        }

        #region 自定义路由事件

        /// <summary>
        /// 注册路由事件
        /// </summary>
        public static readonly RoutedEvent BtnChangeEvent = EventManager.RegisterRoutedEvent("BtnChange", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventArgs<object>), typeof(uMemoDoneItem));

        /// <summary>
        /// Both events bubble, so any ancestor, such as the containing list, can handle them for
        /// every item without wiring each one.
        /// </summary>
        public static readonly RoutedEvent BtnDeleteEvent = EventManager.RegisterRoutedEvent("BtnDelete", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventArgs<object>), typeof(uMemoDoneItem));

        /// <summary>
        /// 添加路由事件的事件处理
        /// </summary>
        public event RoutedEventHandler BtnChangeEx
        {
            // Handlers are stored in the WPF routed-event system, not in a delegate field, so they
            // receive events that bubble from this control.
            add { this.AddHandler(BtnChangeEvent, value); }
            remove { this.RemoveHandler(BtnChangeEvent, value); }
        }

        public event RoutedEventHandler BtnDeleteEx
        {
            add { this.AddHandler(BtnDeleteEvent, value); }
            remove { this.RemoveHandler(BtnDeleteEvent, value); }
        }

        #endregion

        /// <summary>
        /// 添加一个公开的事件
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// 封装属性变化事件的方法，用来通知绑定控件属性发生了变化！
        /// </summary>
        public void RaisePropertyChanged(string propertyName)
        {
            // With no subscribers the event is null and the call does nothing.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
