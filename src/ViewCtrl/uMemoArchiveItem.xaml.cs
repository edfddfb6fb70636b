/*
 * A memo card for an archive list. On Loaded it takes the ModelMemo from DataContext and hides the
 * title, content and tag sections that have nothing to show. Tag chips are built by looking up the
 * memo's tag ids in a shared dictionary. Hovering reveals restore and delete buttons when PageLock
 * is false and IsShowControl is true. Pressing those buttons raises the bubbling BtnDone or
 * BtnDelete routed events for the parent list. ContentWidth tracks the control width minus a fixed
 * margin and reports it through INotifyPropertyChanged so the XAML can bind to it.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using LorroRix.Common;
using LorroRix.Model;
using LorroRix.Utils;
using LorroRix.Module;

namespace LorroRix.ViewCtrl
{
    public partial class uMemoArchiveItem : UserControl, INotifyPropertyChanged
    {
        #region DependencyProperty

        public static readonly DependencyProperty PageLockProperty = DependencyProperty.Register("PageLock", typeof(bool), typeof(uMemoArchiveItem));
        public static readonly DependencyProperty IsShowControlProperty = DependencyProperty.Register("IsShowControl", typeof(bool), typeof(uMemoArchiveItem));
        public static readonly DependencyProperty mFontColorProperty = DependencyProperty.Register("mFontColor", typeof(Brush), typeof(uMemoArchiveItem));
        /// <summary>
        /// Only mFontSize, MemoTitle, MemoContent and IsShowTag have change callbacks; the other
        /// properties act only through bindings or the hover and layout handlers below.
        /// </summary>
        public static readonly DependencyProperty mFontSizeProperty = DependencyProperty.Register("mFontSize", typeof(int), typeof(uMemoArchiveItem), new PropertyMetadata(mFontSizePropertyChangedCallback));
        public static readonly DependencyProperty mBoardMarginMainProperty = DependencyProperty.Register("mBoardMarginMain", typeof(Thickness), typeof(uMemoArchiveItem));
        public static readonly DependencyProperty mEllipseMarginProperty = DependencyProperty.Register("mEllipseMargin", typeof(Thickness), typeof(uMemoArchiveItem));
        public static readonly DependencyProperty MemoTitleProperty = DependencyProperty.Register("MemoTitle", typeof(string), typeof(uMemoArchiveItem), new PropertyMetadata(MemoTitlePropertyChangedCallback));
        public static readonly DependencyProperty MemoContentProperty = DependencyProperty.Register("MemoContent", typeof(string), typeof(uMemoArchiveItem), new PropertyMetadata(MemoContentPropertyChangedCallback));
        public static readonly DependencyProperty IsShowTagProperty = DependencyProperty.Register("IsShowTag", typeof(bool), typeof(uMemoArchiveItem), new PropertyMetadata(IsShowTagPropertyChangedCallback));

        public static readonly RoutedEvent BtnDeleteEvent = EventManager.RegisterRoutedEvent("BtnDelete", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventArgs<object>), typeof(uMemoArchiveItem));
        public static readonly RoutedEvent BtnDoneEvent = EventManager.RegisterRoutedEvent("BtnDone", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventArgs<object>), typeof(uMemoArchiveItem));

        public bool PageLock
        {
            set { this.SetValue(PageLockProperty, value); }
            get { return (bool)this.GetValue(PageLockProperty); }
        }
        public bool IsShowControl
        {
            set { this.SetValue(IsShowControlProperty, value); }
            get { return (bool)this.GetValue(IsShowControlProperty); }
        }
        public Brush mFontColor
        {
            set { this.SetValue(mFontColorProperty, value); }
            get { return (Brush)this.GetValue(mFontColorProperty); }
        }
        public int mFontSize
        {
            set { this.SetValue(mFontSizeProperty, value); }
            get { return (int)this.GetValue(mFontSizeProperty); }
        }
        private static void mFontSizePropertyChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var sourceControl = sender as uMemoArchiveItem;
            if (sourceControl != null)
            {
                var val = (int)e.NewValue;
                // The int property defaults to 0, and zero or negative values are ignored, so the
                // XAML font sizes stay until a positive size is set; 14 sets both title and
                // content to 14.
                if (val > 0)
                {
                    sourceControl.TxtMemoTitle.FontSize = val;
                    sourceControl.TxtMemoContent.FontSize = val;
                }
            }
        }

        public Thickness mBoardMarginMain
        {
            set { this.SetValue(mBoardMarginMainProperty, value); }
            get { return (Thickness)this.GetValue(mBoardMarginMainProperty); }
        }
        public Thickness mEllipseMargin
        {
            set { this.SetValue(mEllipseMarginProperty, value); }
            get { return (Thickness)this.GetValue(mEllipseMarginProperty); }
        }
        public string MemoTitle
        {
            set { this.SetValue(MemoTitleProperty, value); }
            get { return (string)this.GetValue(MemoTitleProperty); }
        }
        private static void MemoTitlePropertyChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var sourceControl = sender as uMemoArchiveItem;
            if (sourceControl != null)
            {
                // The tooltip is set only if DataContext is already a ModelMemo with a non-empty
                // memo_id when the title changes; a title set before the data context arrives gets
                // no tooltip.
                var val = sourceControl.DataContext as ModelMemo;

                if (val != null && !string.IsNullOrEmpty(val.memo_id))
                {
                    sourceControl.TxtMemoTitle.ToolTip = CMethod.GetTipsByMemo(val);
                }
            }
        }
        public string MemoContent
        {
            set { this.SetValue(MemoContentProperty, value); }
            get { return (string)this.GetValue(MemoContentProperty); }
        }
        private static void MemoContentPropertyChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var sourceControl = sender as uMemoArchiveItem;
            if (sourceControl != null)
            {
                var val = sourceControl.DataContext as ModelMemo;

                if (val != null && !string.IsNullOrEmpty(val.memo_id))
                {
                    // Same rule as the title tooltip: no ModelMemo or an empty memo_id leaves the
                    // content tooltip unchanged.
                    sourceControl.TxtMemoContent.ToolTip = CMethod.GetTipsByMemo(val);
                }
            }
        }
        public bool IsShowTag
        {
            set { this.SetValue(IsShowTagProperty, value); }
            get { return (bool)this.GetValue(IsShowTagProperty); }
        }
        private static void IsShowTagPropertyChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var sourceControl = sender as uMemoArchiveItem;
            if (sourceControl != null)
            {
                // After load, this is what flips tag visibility; it acts on the new flag value
                // alone.
                if ((bool)e.NewValue)
                {
                    sourceControl.GdTags.Visibility = Visibility.Visible;
                }
                else
                {
                    sourceControl.GdTags.Visibility = Visibility.Collapsed;
                }
            }
        }
        #endregion
        #region EventMethod
        /// <summary>
        /// Captured once in the Loaded handler; later DataContext changes do not update it until
        /// the control loads again.
        /// </summary>
        private ModelMemo memoData;
        /// <summary>
        /// Backing value for ContentWidth, written only through its setter so PropertyChanged
        /// fires.
        /// </summary>
        private double _ContentWidth;

        public uMemoArchiveItem()
        {
            InitializeComponent();
            // The tooltips are assigned by resource key rather than as fixed text.
            this.BtnChange.Background = GlobalGdiResources.GetBrush("tipBack");
            this.BtnDel.Background = GlobalGdiResources.GetBrush("Ndel2");
            ResourceUtils.SetDynamicResourceKey(BtnChange, Control.ToolTipProperty, "RestoreNoteTip");
            ResourceUtils.SetDynamicResourceKey(BtnDel, Control.ToolTipProperty, "ButtonDeleteEaasyTip");
        }
        private void uMemoArchiveItem_Loaded(object sender, RoutedEventArgs e)
        {
            memoData = this.DataContext as ModelMemo;
            InitData();
        }
        /// <summary>
        /// Does nothing before a ModelMemo is available, leaving the XAML defaults in place.
        /// </summary>
        private void InitData()
        {
            if (memoData == null)
                return;

            this.BdMemo.Background = Brushes.Transparent;
            // Visibility follows the bound MemoTitle and MemoContent, not the fields of memoData,
            // so those properties must be bound before Loaded.
            if (string.IsNullOrEmpty(MemoTitle))
            {
                GdTitle.Visibility = Visibility.Collapsed;
            }
            else
            {
                GdTitle.Visibility = Visibility.Visible;
            }
            if (string.IsNullOrEmpty(MemoContent))
            {
                GdContent.Visibility = Visibility.Collapsed;
            }
            else
            {
                GdContent.Visibility = Visibility.Visible;
            }
            // Tags show only if the list is non-empty, at least one id resolves to a known tag,
            // and IsShowTag is true; otherwise the whole tag grid collapses.
            if (memoData.tag_list == null || memoData.tag_list.Count == 0)
            {
                GdTags.Visibility = Visibility.Collapsed;
            }
            else
            {
                DisplayViewTags();
                if (WpTags.Children.Count > 0)
                {
                    if (!IsShowTag)
                    {
                        GdTags.Visibility = Visibility.Collapsed;
                    }
                    else GdTags.Visibility = Visibility.Visible;
                }
                else GdTags.Visibility = Visibility.Collapsed;
            }
        }
        private void DisplayViewTags()
        {
            // Clearing first keeps chips from doubling when Loaded fires again for the same
            // control.
            WpTags.Children.Clear();
            var lstUid = 0;
            foreach (var tagDT in memoData.tag_list)
            {
                // Ids missing from CState.appData.listBingObsTag are skipped. Uid counts only
                // added chips, so tag ids [a, b, c] with b unknown give a with Uid "0" and c with
                // Uid "1".
                if (CState.appData.listBingObsTag.ContainsKey(tagDT))
                {
                    var tagModel = CState.appData.listBingObsTag[tagDT];
                    Button btn01 = new Button
                    {
                        Uid = lstUid.ToString(),
                        Height = 24,
                        Padding = new Thickness(9, 3, 9, 3),
                        FontSize = 12,
                        Content = tagModel.tag_name,
                        Tag = tagModel.tag_id,
                        Margin = new Thickness(0, 0, 12, 5),
                        HorizontalContentAlignment = HorizontalAlignment.Center,
                        VerticalContentAlignment = VerticalAlignment.Center,
                        Background = Brushes.Transparent,
                        BorderBrush = Brushes.Gray,
                        BorderThickness = new Thickness(1),
                        Foreground = Brushes.Gray
                    };
                    // A corner radius of 12 is half the 24 height, which gives each chip rounded
                    // ends; the chip's Tag keeps tag_id for handlers.
                    Panuon.WPF.UI.ButtonHelper.SetCornerRadius(btn01, new CornerRadius(12));
                    btn01.IsHitTestVisible = true;
                    WpTags.Children.Add(btn01);
                    lstUid++;
                }
            }
        }
        private void uMemoArchiveItem_MouseEnter(object sender, MouseEventArgs e)
        {
            // Either PageLock or a false IsShowControl keeps the buttons hidden on hover.
            if (!PageLock && IsShowControl)
            {
                BtnChange.Visibility = Visibility.Visible;
                BtnDel.Visibility = Visibility.Visible;
            }
        }
        private void uMemoArchiveItem_MouseLeave(object sender, MouseEventArgs e)
        {
            // Hidden rather than Collapsed keeps the buttons' layout space, so the card does not
            // reflow on hover.
            BtnChange.Visibility = Visibility.Hidden;
            BtnDel.Visibility = Visibility.Hidden;
        }
        private void uMemoArchiveItem_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The width minus 18, floored at 0: 300 gives 282 and 10 gives 0. A zero width is
            // ignored, so the last value stays.
            if (e.NewSize.Width > 0)
            {
                double width = e.NewSize.Width - 18;
                ContentWidth = width < 0 ? 0 : width;
            }
        }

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
        #endregion
        #region 调整事件
        private void btnOperateHandle_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Both events carry this control as source, so a parent handling the bubbled event can
            // read the memo from its DataContext; the restore button raises BtnDone.
            if (sender == this.BtnDel)
            {
                RoutedEventArgs events = new RoutedEventArgs(uMemoArchiveItem.BtnDeleteEvent, this);
                this.RaiseEvent(events);
            }
            else if (sender == this.BtnChange)
            {
                RoutedEventArgs events = new RoutedEventArgs(uMemoArchiveItem.BtnDoneEvent, this);
                this.RaiseEvent(events);
            }
        }
        #endregion

        private void EllipsePoint_MouseEnter(object sender, MouseEventArgs e)
        {
            // The tooltip key is set again on each entry of the drag handle.
            ResourceUtils.SetDynamicResourceKey(sender as Ellipse, Control.ToolTipProperty, "CompleteDragSortTip");
        }
        /// <summary>
        /// The Ex events wrap the routed events for code subscribers; handlers added here also see
        /// bubbled events from child elements.
        /// </summary>
        public event RoutedEventHandler BtnDeleteEx
        {
            add
            {
                this.AddHandler(uMemoArchiveItem.BtnDeleteEvent, value);
            }
            remove
            {
                this.RemoveHandler(uMemoArchiveItem.BtnDeleteEvent, value);
            }
        }
        public event RoutedEventHandler BtnDoneEx
        {
            add
            {
                this.AddHandler(uMemoArchiveItem.BtnDoneEvent, value);
            }
            remove
            {
                this.RemoveHandler(uMemoArchiveItem.BtnDoneEvent, value);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public void RaisePropertyChanged(string propertyName)
        {
            // With no subscribers the notification is skipped.
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
