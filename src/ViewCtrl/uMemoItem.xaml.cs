/*
 * Shows one memo as a card that switches between a read-only view and an in-place editor with
 * selectable tag chips. On Loaded the control takes a ModelMemo from DataContext into memoData.
 * InitData then opens the editor at once for a memo with no memo_id, or lays out the view
 * otherwise; a later click on a saved memo enters editing through UpdateEditStatus. Dependency
 * property callbacks keep colors, font size, tooltips and tag visibility in step with bound
 * values, and tag panels are rebuilt from the shared CState.appData tag dictionary. The control
 * saves nothing itself: deletion, completion, sticking, Escape and Enter go to parents as bubbling
 * routed events, and chooseTags holds the tag ids picked in the editor.
 */
using Panuon.WPF.UI;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using LorroRix.Common;
using LorroRix.EventArg;
using LorroRix.Model;
using LorroRix.Module;
using LorroRix.Utils;

namespace LorroRix.ViewCtrl
{
    /// <summary>
    /// uMemoItem.xaml 的交互逻辑
    /// </summary>
    public partial class uMemoItem : UserControl, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Tag ids currently highlighted in the editor. It is cleared before each editor tag list
        /// is built, filled by preselection, and kept in step by Tag_Click. It is public so a
        /// parent can read the selection.
        /// </summary>
        public List<string> chooseTags = new List<string>();//本Memo使用的标签
        //是否是编辑状态;新建时不允许改变编辑状态
        private bool IsAddOrEdit = false;
        /// <summary>
        /// Memo captured from DataContext on Loaded and null until then. InitData and
        /// DisplayViewTags return early while it is null. The mouse handlers and
        /// EllipsePoint_MouseEnter read it directly, so they rely on Loaded having run first.
        /// </summary>
        private ModelMemo memoData;
        /// <summary>
        /// Starts true. MouseEnter sets it false and MouseLeave sets it back. An Enter key in
        /// either text box also sets it true just before ContentKeyDown is raised. It is public so
        /// a parent can tell whether the pointer is still over this memo.
        /// </summary>
        public bool IsLeaveMemo = true;

        #region 属性
        /// <summary>
        /// Board this memo belongs to. DisplayAddTags looks it up in listBingObsNote to preselect
        /// the board's filter tags for a new memo; null or empty means no preselection.
        /// </summary>
        public static readonly DependencyProperty BoardIdProperty = DependencyProperty.Register("BoardId", typeof(string), typeof(uMemoItem), new PropertyMetadata(null));
        public string BoardId
        {
            get { return (string)GetValue(BoardIdProperty); }
            set { SetValue(BoardIdProperty, value); }
        }
        /// <summary>
        /// When true, MouseEnter keeps the delete, done and stick buttons hidden.
        /// </summary>
        public static readonly DependencyProperty PageLockProperty = DependencyProperty.Register("PageLock", typeof(bool), typeof(uMemoItem), new PropertyMetadata(false));
        public bool PageLock
        {
            get { return (bool)GetValue(PageLockProperty); }
            set { SetValue(PageLockProperty, value); }
        }
        /// <summary>
        /// Must be true, together with PageLock off and the card not being edited, for MouseEnter
        /// to reveal the action buttons.
        /// </summary>
        public static readonly DependencyProperty IsShowControlProperty = DependencyProperty.Register("IsShowControl", typeof(bool), typeof(uMemoItem), new PropertyMetadata(false));
        public bool IsShowControl
        {
            get { return (bool)GetValue(IsShowControlProperty); }
            set { SetValue(IsShowControlProperty, value); }
        }

        /// <summary>
        /// 字体颜色
        /// </summary>
        public static readonly DependencyProperty mFontColorProperty = DependencyProperty.Register("mFontColor", typeof(Brush), typeof(uMemoItem), new PropertyMetadata(new PropertyChangedCallback(mFontColorPropertyChangedCallback)));//注册依赖属性与依赖属性变化事件
        public Brush mFontColor
        {
            get { return (Brush)GetValue(mFontColorProperty); }
            set { SetValue(mFontColorProperty, value); }
        }
        #region mFontColor 依赖属性值发生改变时调用的方法，回调方法
        /// <summary>
        /// 函数必须定义为静态函数，因为依赖属性是静态的，它可能被多个实例所共享
        /// </summary>
        /// <param name="sender">发生改变的对象</param>
        /// <param name="e">有关事件的信息。 此信息包括更改的属性值的标识符、更改的属性的旧值以及新值</param>
        private static void mFontColorPropertyChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            uMemoItem memo = sender as uMemoItem;
            if (memo != null)
            {
                // The new color feeds the marker ellipse and, through DisplayViewTags, the border
                // and text of every view tag, so the view chips are rebuilt rather than recolored.
                // Before Loaded, memoData is null and DisplayViewTags returns without touching
                // WpTags. GdTags visibility is still settled here from whatever children and
                // IsShowTag currently hold.
                memo.EllipsePoint.Fill = (Brush)e.NewValue;
                memo.DisplayViewTags();
                // The tag row appears only when at least one chip exists and IsShowTag is on. For
                // example, a memo whose two tag ids are both missing from listBingObsTag yields
                // zero chips, so the row collapses.
                if (memo.WpTags.Children.Count > 0 && memo.IsShowTag)
                {
                    memo.GdTags.Visibility = Visibility.Visible;
                }
                else
                {
                    memo.GdTags.Visibility = Visibility.Collapsed;
                }
            }
        }
        #endregion

        /// <summary>
        /// 字体大小
        /// </summary>
        public static readonly DependencyProperty mFontSizeProperty = DependencyProperty.Register("mFontSize", typeof(int), typeof(uMemoItem), new PropertyMetadata(new PropertyChangedCallback(mFontSizePropertyChangedCallback)));//注册依赖属性与依赖属性变化事件
        public int mFontSize
        {
            get { return (int)GetValue(mFontSizeProperty); }
            set { SetValue(mFontSizeProperty, value); }
        }
        #region mFontSize 依赖属性值发生改变时调用的方法，回调方法
        /// <summary>
        /// 函数必须定义为静态函数，因为依赖属性是静态的，它可能被多个实例所共享
        /// </summary>
        /// <param name="sender">发生改变的对象</param>
        /// <param name="e">有关事件的信息。 此信息包括更改的属性值的标识符、更改的属性的旧值以及新值</param>
        private static void mFontSizePropertyChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            uMemoItem memo = sender as uMemoItem;
            if (memo != null)
            {
                int fontSize = (int)e.NewValue;
                // Only positive sizes reach the text boxes. A value of 0, which the int property
                // holds before anything sets it, and negative values leave the XAML font size
                // untouched. For example, 14 sets both boxes to 14, while 0 does nothing.
                if (fontSize > 0)
                {
                    memo.TxtMemoTitle.FontSize = fontSize;
                    memo.TxtMemoContent.FontSize = fontSize;
                }
            }
        }
        #endregion

        public static readonly DependencyProperty mBoardMarginMainProperty = DependencyProperty.Register("mBoardMarginMain", typeof(Thickness), typeof(uMemoItem), new PropertyMetadata(new Thickness()));//注册依赖属性与依赖属性变化事件
        public Thickness mBoardMarginMain
        {
            get { return (Thickness)GetValue(mBoardMarginMainProperty); }
            set { SetValue(mBoardMarginMainProperty, value); }
        }

        public static readonly DependencyProperty mEllipseMarginProperty = DependencyProperty.Register("mEllipseMargin", typeof(Thickness), typeof(uMemoItem), new PropertyMetadata(new Thickness()));//注册依赖属性与依赖属性变化事件
        public Thickness mEllipseMargin
        {
            get { return (Thickness)GetValue(mEllipseMarginProperty); }
            set { SetValue(mEllipseMarginProperty, value); }
        }

        public static readonly DependencyProperty MemoTitleProperty = DependencyProperty.Register("MemoTitle", typeof(string), typeof(uMemoItem), new PropertyMetadata(new PropertyChangedCallback(MemoTitlePropertyChangedCallback)));
        public string MemoTitle
        {
            get { return (string)GetValue(MemoTitleProperty); }
            set { SetValue(MemoTitleProperty, value); }
        }

        private static void MemoTitlePropertyChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            uMemoItem item = sender as uMemoItem;
            if (item != null)
            {
                ModelMemo memo = item.DataContext as ModelMemo;
                // Title and content share one tooltip built from the whole memo by
                // CMethod.GetTipsByMemo, so a change to either rebuilds the same text. A memo
                // without memo_id, one still being created, gets no tooltip.
                if (memo != null && !string.IsNullOrEmpty(memo.memo_id))
                {
                    item.TxtMemoTitle.ToolTip = CMethod.GetTipsByMemo(memo);
                }
            }
        }

        public static readonly DependencyProperty MemoContentProperty = DependencyProperty.Register("MemoContent", typeof(string), typeof(uMemoItem), new PropertyMetadata(new PropertyChangedCallback(MemoContentPropertyChangedCallback)));
        public string MemoContent
        {
            get { return (string)GetValue(MemoContentProperty); }
            set { SetValue(MemoContentProperty, value); }
        }

        private static void MemoContentPropertyChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            uMemoItem item = sender as uMemoItem;
            if (item != null)
            {
                ModelMemo memo = item.DataContext as ModelMemo;
                // Same rule as the title: the content tooltip is rebuilt from the whole memo, and
                // only once the memo has a memo_id.
                if (memo != null && !string.IsNullOrEmpty(memo.memo_id))
                {
                    item.TxtMemoContent.ToolTip = CMethod.GetTipsByMemo(memo);
                }
            }
        }

        public static readonly DependencyProperty IsShowTagProperty = DependencyProperty.Register("IsShowTag", typeof(bool), typeof(uMemoItem), new PropertyMetadata(new PropertyChangedCallback(IsShowTagPropertyChangedCallback)));
        public bool IsShowTag
        {
            get { return (bool)GetValue(IsShowTagProperty); }
            set { SetValue(IsShowTagProperty, value); }
        }

        private static void IsShowTagPropertyChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            uMemoItem item = sender as uMemoItem;
            if (item != null)
            {
                // Visibility follows the flag alone here. The WpTags child count is checked in the
                // mFontColor callback and in InitData instead.
                if ((bool)e.NewValue)
                {
                    item.GdTags.Visibility = Visibility.Visible;
                }
                else
                {
                    item.GdTags.Visibility = Visibility.Collapsed;
                }
            }
        }

        public static readonly DependencyProperty IsStickProperty = DependencyProperty.Register("IsStick", typeof(bool), typeof(uMemoItem), new PropertyMetadata(new PropertyChangedCallback(IsStickPropertyChangedCallback)));//注册依赖属性与依赖属性变化事件
        public bool IsStick
        {
            get { return (bool)GetValue(IsStickProperty); }
            set { SetValue(IsStickProperty, value); }
        }

        private static void IsStickPropertyChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            uMemoItem memo = sender as uMemoItem;
            if (memo != null)
            {
                // A stuck memo gets a fixed marker color, the rotated stick icon and the cancel
                // tooltip key. Unsticking restores mFontColor, the normal icon and the stick
                // tooltip key. This mirrors the view branch of InitData, except that the ellipse
                // cursor is not changed here.
                if ((bool)e.NewValue)
                {
                    memo.EllipsePoint.Fill = new SolidColorBrush(Color.FromRgb(255, 204, 0));
                    memo.BtnStick.Background = GlobalGdiResources.GetRotateBrush("Nstick");
                    ResourceUtils.SetDynamicResourceKey(memo.BtnStick, FrameworkElement.ToolTipProperty, "CancelTopTodoTip");
                }
                else
                {
                    memo.EllipsePoint.Fill = memo.mFontColor;
                    memo.BtnStick.Background = GlobalGdiResources.GetBrush("Nstick");
                    ResourceUtils.SetDynamicResourceKey(memo.BtnStick, FrameworkElement.ToolTipProperty, "TopMemoTip");
                }
            }
        }
        #endregion

        #region 事件
        /// <summary>
        /// 按键操作
        /// </summary>
        public static readonly RoutedEvent MemoKeyDownEvent = EventManager.RegisterRoutedEvent("MemoKeyDown", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventArgs<object>), typeof(uMemoItem));//注册routed事件
        /// <summary>
        /// Raised by uMemoItem_KeyDown on Escape after keyboard focus is cleared. It bubbles to
        /// ancestors, which can handle it without holding a reference to this item.
        /// </summary>
        public event RoutedEventHandler MemoKeyDownEx
        {
            add { this.AddHandler(MemoKeyDownEvent, value); }
            remove { this.RemoveHandler(MemoKeyDownEvent, value); }
        }
        /// <summary>
        /// 编辑状态改变
        /// </summary>
        public static readonly RoutedEvent MemoEditStatusEvent = EventManager.RegisterRoutedEvent("MemoEditStatus", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventArgs<object>), typeof(uMemoItem));//注册routed事件
        /// <summary>
        /// Raised once each time a saved memo switches from view to edit, whether the press landed
        /// on the card or on a read-only text box.
        /// </summary>
        public event RoutedEventHandler MemoEditStatusEx
        {
            add { this.AddHandler(MemoEditStatusEvent, value); }
            remove { this.RemoveHandler(MemoEditStatusEvent, value); }
        }
        /// <summary>
        /// 笔记删除事件
        /// </summary>
        public static readonly RoutedEvent BtnDeleteEvent = EventManager.RegisterRoutedEvent("BtnDelete", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventArgs<object>), typeof(uMemoItem));//注册routed事件
        /// <summary>
        /// Raised from a preview mouse-down on BtnDel, with this control as the event source.
        /// </summary>
        public event RoutedEventHandler BtnDeleteEx
        {
            add { this.AddHandler(BtnDeleteEvent, value); }
            remove { this.RemoveHandler(BtnDeleteEvent, value); }
        }
        /// <summary>
        /// 笔记完成事件
        /// </summary>
        public static readonly RoutedEvent BtnDoneEvent = EventManager.RegisterRoutedEvent("BtnDone", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventArgs<object>), typeof(uMemoItem));//注册routed事件
        public event RoutedEventHandler BtnDoneEx
        {
            add { this.AddHandler(BtnDoneEvent, value); }
            remove { this.RemoveHandler(BtnDoneEvent, value); }
        }
        /// <summary>
        /// 置顶
        /// </summary>
        public static readonly RoutedEvent BtnStickEvent = EventManager.RegisterRoutedEvent("BtnStick", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventArgs<ListOperationEventArgs>), typeof(uMemoItem));//注册routed事件
        /// <summary>
        /// Carries ListOperationEventArgs whose IsStick holds the state before the click. A handler
        /// therefore sees false when the user asks to stick and true when the user asks to unstick.
        /// </summary>
        public event RoutedEventHandler BtnStickEx
        {
            add { this.AddHandler(BtnStickEvent, value); }
            remove { this.RemoveHandler(BtnStickEvent, value); }
        }
        /// <summary>
        /// 回车按键
        /// </summary>
        public static readonly RoutedEvent ContentKeyDownEvent = EventManager.RegisterRoutedEvent("ContentKeyDown", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventArgs<ListOperationEventArgs>), typeof(uMemoItem));//注册routed事件
        /// <summary>
        /// Raised by plain Enter in the title or content box, with KeyDownType 1. Ctrl+Enter
        /// inserts a line break instead and raises nothing.
        /// </summary>
        public event RoutedEventHandler ContentKeyDownEx
        {
            add { this.AddHandler(ContentKeyDownEvent, value); }
            remove { this.RemoveHandler(ContentKeyDownEvent, value); }
        }

        #endregion

        #region 字段/属性
        private double _ContentWidth;
        /// <summary>
        /// Usable width for the tag panel. uMemoItem_SizeChanged keeps it 18 units below the
        /// control width, and it is applied as WpTags.MaxWidth whenever an editor tag list is
        /// built. Setting it raises PropertyChanged so bindings refresh.
        /// </summary>
        public double ContentWidth
        {
            get
            {
                return _ContentWidth;
            }
            set
            {
                _ContentWidth = value;
                RaisePropertyChanged("ContentWidth");
            }
        }
        #endregion

        #region 1.控件初始化


        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged with the given name when at least one handler is attached; with
        /// none attached the call does nothing.
        /// </summary>
        public void RaisePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
        public uMemoItem()
        {
            InitializeComponent();

            //操作按键
            BtnChange.Background = GlobalGdiResources.GetBrush("Ndone");
            BtnStick.Background = GlobalGdiResources.GetBrush("Nstick");
            BtnDel.Background = GlobalGdiResources.GetBrush("Ndel2");
            // Tooltips are set by resource key through ResourceUtils rather than as fixed text.
            ResourceUtils.SetDynamicResourceKey(BtnChange, ToolTipProperty, "CompleteNoteTip");
            ResourceUtils.SetDynamicResourceKey(BtnStick, ToolTipProperty, "TopMemoTip");
            ResourceUtils.SetDynamicResourceKey(BtnDel, ToolTipProperty, "ButtonDeleteEaasyTip");
            // At this point mFontColor holds only its default, because no binding has supplied a
            // value yet. InitData and UpdateEditStatus apply the watermark color again once the
            // color is known.
            TextBoxHelper.SetWatermarkForeground(TxtMemoTitle, mFontColor);
            TextBoxHelper.SetWatermarkForeground(TxtMemoContent, mFontColor);

            TextBoxHelper.SetWatermark(TxtMemoTitle, ResourceUtils.GetResource("EaasyTitleWatermark"));
            TextBoxHelper.SetWatermark(TxtMemoContent, ResourceUtils.GetResource("EaasyContentWatermark"));
        }

        private void uMemoItem_Loaded(object sender, RoutedEventArgs e)
        {
            // DataContext is read once per Loaded, so a later DataContext change is not picked up
            // until the control loads again. Loaded can fire more than once when the control is
            // re-added to the visual tree, and each time InitData rebuilds the layout.
            memoData = this.DataContext as ModelMemo;
            InitData();
        }

        private void InitData()
        {
            // Without a ModelMemo there is nothing to lay out, and the control keeps its XAML
            // defaults.
            if (memoData == null)
            {
                return;
            }
            //新增状态
            if (string.IsNullOrEmpty(memoData.memo_id))
            {
                // An empty memo_id means the memo is new, so the card opens directly in edit mode.
                // IsAddOrEdit stays true because only the view branch below resets it, and the
                // click handlers return early for such a memo.
                IsAddOrEdit = true;
                // Same edit layout as UpdateEditStatus: a translucent dark card, wider padding, a
                // hidden marker ellipse and writable text boxes.
                BdMemo.Background = new SolidColorBrush()
                {
                    Color = Colors.Black,
                    Opacity = 0.4
                };
                BdMemo.Margin = new Thickness(0, 0, 0, 10);
                SpMemoEdit.Margin = new Thickness(10, 10, 20, 10);
                GdTitle.Margin = new Thickness(0, 0, 0, 10);
                GdContent.Margin = new Thickness(0, 0, 0, 10);
                GdTags.Margin = new Thickness(0, 0, 0, 5);
                EllipsePoint.Visibility = Visibility.Hidden;
                TxtMemoTitle.IsReadOnly = false;
                TxtMemoContent.IsReadOnly = false;
                TextBoxHelper.SetWatermarkForeground(TxtMemoTitle, mFontColor);
                TextBoxHelper.SetWatermarkForeground(TxtMemoContent, mFontColor);
                // chooseTags is cleared before DisplayAddTags adds the board's preselected tags.
                // Without the clear, a repeated Loaded would add the same ids again.
                chooseTags.Clear();
                DisplayAddTags(memoData.tag_list);
                // Here the tag row shows whenever any tag exists in the app, independent of
                // IsShowTag, because every known tag is offered for selection.
                if (WpTags.Children.Count > 0)
                {
                    WpTags.MaxWidth = ContentWidth;
                    GdTags.Visibility = Visibility.Visible;
                }
                else
                {
                    GdTags.Visibility = Visibility.Collapsed;
                }
                // Focus is requested now and again at Background priority after pending layout
                // work, so the title holds keyboard focus once the control has been arranged.
                TxtMemoTitle.Focus();
                this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Action(() =>
                {
                    System.Windows.Input.Keyboard.Focus(TxtMemoTitle);
                }));
            }
            else//该页面展示模式
            {
                IsAddOrEdit = false;
                BdMemo.Background = Brushes.Transparent;
                // A stuck memo's marker uses a fixed color and an arrow cursor. An unstuck memo's
                // marker uses mFontColor and a SizeAll cursor, matching the drag-sort tooltips set
                // in EllipsePoint_MouseEnter.
                if (memoData.IsStick)
                {
                    EllipsePoint.Fill = new SolidColorBrush(Color.FromRgb(255, 204, 0));
                    EllipsePoint.Cursor = System.Windows.Input.Cursors.Arrow;
                    BtnStick.Background = GlobalGdiResources.GetRotateBrush("Nstick");
                    ResourceUtils.SetDynamicResourceKey(BtnStick, ToolTipProperty, "CancelTopTodoTip");
                }
                else
                {
                    EllipsePoint.Fill = mFontColor;
                    EllipsePoint.Cursor = System.Windows.Input.Cursors.SizeAll;
                    BtnStick.Background = GlobalGdiResources.GetBrush("Nstick");
                    ResourceUtils.SetDynamicResourceKey(BtnStick, ToolTipProperty, "TopMemoTip");
                }
                // Empty title or content rows are collapsed in view mode. UpdateEditStatus makes
                // both visible again so they can be filled in.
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
                // Tags show only if the memo has ids, at least one of them still resolves to a
                // known tag, and IsShowTag is on.
                if (memoData.tag_list == null || memoData.tag_list.Count == 0)
                {
                    GdTags.Visibility = Visibility.Collapsed;
                }
                else
                {
                    DisplayViewTags();
                    if (WpTags.Children.Count > 0 && IsShowTag)
                    {
                        GdTags.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        GdTags.Visibility = Visibility.Collapsed;
                    }
                }
            }
        }

        private void DisplayViewTags()
        {
            // Builds read-only chips for the memo's own tags, colored with mFontColor. Ids missing
            // from listBingObsTag are skipped and do not advance i, so each Uid still equals the
            // chip's index. For example, ids [a, x, b] with x unknown give Uids 0 and 1.
            if (memoData == null)
            {
                return;
            }
            if (memoData.tag_list == null)
            {
                return;
            }
            WpTags.Children.Clear();
            int i = 0;
            foreach (string tagid in memoData.tag_list)
            {
                if (CState.appData.listBingObsTag.ContainsKey(tagid))
                {
                    ModelTag tag = CState.appData.listBingObsTag[tagid];
                    // View chips get no Click handler and no hand cursor, so clicking them changes
                    // no selection.
                    Button btnCnt = new Button();
                    btnCnt.Uid = i.ToString();//列表中第几个
                    btnCnt.Height = 24;
                    btnCnt.Padding = new Thickness(9, 3, 9, 3);
                    btnCnt.FontSize = 12;
                    btnCnt.Content = tag.tag_name;
                    btnCnt.Tag = tag.tag_id;
                    btnCnt.Margin = new Thickness(0, 0, 12, 5);
                    btnCnt.HorizontalContentAlignment = HorizontalAlignment.Center;
                    btnCnt.VerticalContentAlignment = VerticalAlignment.Center;
                    btnCnt.Background = Brushes.Transparent;
                    btnCnt.BorderBrush = mFontColor;
                    btnCnt.BorderThickness = new Thickness(1);
                    btnCnt.Foreground = mFontColor;
                    Panuon.WPF.UI.ButtonHelper.SetCornerRadius(btnCnt, new CornerRadius(12));
                    btnCnt.IsHitTestVisible = true;
                    WpTags.Children.Add(btnCnt);
                    i++;
                }
            }
        }

        private void DisplayAddTags(List<string> tagList)
        {
            // Offers every tag in listBingObsTag, in the dictionary's enumeration order, as a
            // white clickable chip. Uid counts every entry, so it equals the child index that
            // Tag_Click relies on when it replaces a chip.
            WpTags.Children.Clear();
            int i = 0;
            foreach (var item in CState.appData.listBingObsTag)
            {
                Button btnCnt = new Button();
                btnCnt.Uid = i.ToString();//列表中第几个
                btnCnt.Height = 24;
                btnCnt.Padding = new Thickness(9, 3, 9, 3);
                btnCnt.FontSize = 12;
                btnCnt.Content = item.Value.tag_name;
                btnCnt.Tag = item.Key;
                btnCnt.Margin = new Thickness(0, 0, 12, 5);
                btnCnt.HorizontalContentAlignment = HorizontalAlignment.Center;
                btnCnt.VerticalContentAlignment = VerticalAlignment.Center;
                btnCnt.Background = Brushes.Transparent;
                btnCnt.BorderBrush = Brushes.White;
                btnCnt.BorderThickness = new Thickness(1);
                btnCnt.Cursor = Cursors.Hand;
                btnCnt.Foreground = Brushes.White;
                Panuon.WPF.UI.ButtonHelper.SetCornerRadius(btnCnt, new CornerRadius(12));
                btnCnt.IsHitTestVisible = true;
                btnCnt.Click += Tag_Click;
                // A new memo's preselection comes from the board's filter rule: tags listed in
                // contain_tag start highlighted and are added to chooseTags. With no BoardId, or
                // with a board absent from listBingObsNote, every chip starts unselected.
                if (!string.IsNullOrEmpty(BoardId))
                {
                    if (CState.appData.listBingObsNote.ContainsKey(BoardId))
                    {
                        List<string> tagIdList = CState.appData.listBingObsNote[BoardId].board_filter_rule_TagList.contain_tag;
                        if (tagIdList != null && tagIdList.Contains(item.Key))
                        {
                            btnCnt.BorderBrush = new SolidColorBrush(Color.FromArgb(255, 255, 136, 8));
                            btnCnt.Background = new SolidColorBrush(Color.FromArgb(255, 255, 136, 8));
                            chooseTags.Add(item.Key);
                        }
                    }
                }
                WpTags.Children.Add(btnCnt);
                i++;
            }
        }

        private void Tag_Click(object sender, RoutedEventArgs e)
        {
            // Toggles a chip. Selection is detected by reference: unselected chips carry the
            // shared Brushes.Transparent instance, while a selected chip gets its own highlight
            // brush, so any other background counts as selected.
            Button btnTag = sender as Button;
            if (btnTag.Background == Brushes.Transparent)
            {
                btnTag.BorderBrush = new SolidColorBrush(Color.FromArgb(255, 255, 136, 8));
                btnTag.Background = new SolidColorBrush(Color.FromArgb(255, 255, 136, 8));
                // Selecting only recolors the existing chip and records its tag id.
                chooseTags.Add(btnTag.Tag.ToString());
            }
            else
            {
                // Deselecting removes one occurrence of the id and swaps in a freshly built
                // unselected chip at the same index, rather than resetting brushes on the old one.
                // The index comes from Uid: the third chip has Uid "2", so child 2 is removed and
                // the new chip is inserted at 2. This keeps the order and wires Tag_Click to the
                // new chip.
                chooseTags.Remove(btnTag.Tag.ToString());
                //编辑状态下的按钮
                int i = Convert.ToInt32(btnTag.Uid);
                Button btnCnt = new Button();
                btnCnt.Uid = btnTag.Uid;
                btnCnt.Height = 24;
                btnCnt.Padding = new Thickness(9, 3, 9, 3);
                btnCnt.FontSize = 12;
                btnCnt.Content = btnTag.Content;
                btnCnt.Tag = btnTag.Tag;
                btnCnt.Margin = new Thickness(0, 0, 12, 5);
                btnCnt.HorizontalContentAlignment = HorizontalAlignment.Center;
                btnCnt.VerticalContentAlignment = VerticalAlignment.Center;
                btnCnt.Background = Brushes.Transparent;
                btnCnt.BorderBrush = Brushes.White;
                btnCnt.BorderThickness = new Thickness(1);
                btnCnt.Cursor = Cursors.Hand;
                btnCnt.Foreground = Brushes.White;
                Panuon.WPF.UI.ButtonHelper.SetCornerRadius(btnCnt, new CornerRadius(12));
                btnCnt.Click += Tag_Click;
                WpTags.Children.RemoveAt(i);
                WpTags.Children.Insert(i, btnCnt);
                // Focus moves to the replacement chip, since the clicked chip is no longer in the
                // panel.
                WpTags.Children[i].Focus();
            }
        }

        private void uMemoItem_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A new memo is already in edit mode from InitData, so clicks on it are ignored here.
            if (string.IsNullOrEmpty(memoData.memo_id))
            {
                return;
            }
            // IsAddOrEdit makes the switch happen only once; later clicks just mark the event
            // handled. The order is: clear focus, enable both boxes, rebuild the editor, set the
            // flag, then notify parents through MemoEditStatus.
            if (!IsAddOrEdit)
            {
                System.Windows.Input.Keyboard.ClearFocus();
                TxtMemoTitle.IsEnabled = true;
                TxtMemoContent.IsEnabled = true;
                UpdateEditStatus();
                IsAddOrEdit = true;
                RoutedEventArgs eargs = new RoutedEventArgs(MemoEditStatusEvent, this);
                RaiseEvent(eargs);
            }
            // Marking the press handled keeps it from reaching ancestors further up the bubbling
            // route.
            e.Handled = true;
        }

        private void TxtMemoTitle_KeyDown(object sender, KeyEventArgs e)
        {
            TextBox txtMemo = sender as TextBox;
            // A read-only or disabled box, as in view mode, passes the key on untouched.
            if (txtMemo.IsReadOnly || !txtMemo.IsEnabled)
            {
                e.Handled = false;
                return;
            }
            // Ctrl+Enter inserts a CR LF pair at the caret and moves the caret past both
            // characters. For example, caret 5 in "Hello world" gives "Hello\r\n world" with the
            // caret at 7. The method returns so the Enter does not also raise ContentKeyDown.
            if (e.KeyStates == Keyboard.GetKeyStates(Key.Return)//Ctrl+Enter换行
           && Keyboard.Modifiers == ModifierKeys.Control)
            {
                int startIndex = TxtMemoTitle.CaretIndex;
                TxtMemoTitle.Text = TxtMemoTitle.Text.Insert(startIndex, "\r\n");
                TxtMemoTitle.CaretIndex = startIndex + 2;
                e.Handled = false;
                return;
            }
            // Plain Enter sets IsLeaveMemo and reports the key to parents through ContentKeyDown
            // with KeyDownType 1, leaving the key itself unhandled.
            if (e.Key == Key.Return || e.Key == Key.Return)
            {
                IsLeaveMemo = true;
                ListOperationEventArgs eargs = new ListOperationEventArgs(ContentKeyDownEvent, this);
                eargs.KeyDownType = 1;
                RaiseEvent(eargs);//触发事件
                e.Handled = false;
            }
        }

        private void TxtMemoContent_KeyDown(object sender, KeyEventArgs e)
        {
            TextBox txtMemo = sender as TextBox;
            if (txtMemo.IsReadOnly || !txtMemo.IsEnabled)
            {
                e.Handled = false;
                return;
            }
            // Same Ctrl+Enter and Enter handling as in the title box, applied to the content text.
            if (e.KeyStates == Keyboard.GetKeyStates(Key.Return)//Ctrl+Enter换行
           && Keyboard.Modifiers == ModifierKeys.Control)
            {
                int startIndex = TxtMemoContent.CaretIndex;
                TxtMemoContent.Text = TxtMemoContent.Text.Insert(startIndex, "\r\n");
                TxtMemoContent.CaretIndex = startIndex + 2;
                e.Handled = false;
                return;
            }
            if (e.Key == Key.Return || e.Key == Key.Return)
            {
                IsLeaveMemo = true;
                ListOperationEventArgs eargs = new ListOperationEventArgs(ContentKeyDownEvent, this);
                eargs.KeyDownType = 1;
                RaiseEvent(eargs);//触发事件
                e.Handled = false;
            }
        }

        private void TextBox_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            TextBox txtMemo = sender as TextBox;
            // An editable box lets the press through, so normal caret placement and selection
            // work.
            if (!txtMemo.IsReadOnly)
            {
                e.Handled = false;
                return;
            }
            // In view mode, a left press on either read-only box does what a press on the card
            // does: a saved memo switches to edit mode once and raises MemoEditStatus. Other mouse
            // buttons fall through, and a press on a new memo returns without marking the event
            // handled.
            switch (e.ChangedButton)
            {
                case MouseButton.Left:
                    if (string.IsNullOrEmpty(memoData.memo_id))
                    {
                        return;
                    }
                    if (!IsAddOrEdit)
                    {
                        System.Windows.Input.Keyboard.ClearFocus();
                        TxtMemoTitle.IsEnabled = true;
                        TxtMemoContent.IsEnabled = true;
                        UpdateEditStatus();
                        IsAddOrEdit = true;
                        RoutedEventArgs eargs = new RoutedEventArgs(MemoEditStatusEvent, this);
                        RaiseEvent(eargs);
                    }
                    e.Handled = true;
                    break;
            }
        }

        private void UpdateEditStatus()
        {
            // Switches a saved memo's card into the editor. The action buttons are hidden here,
            // and MouseEnter will not show them again while IsAddOrEdit is true.
            BtnDel.Visibility = Visibility.Hidden;
            BtnChange.Visibility = Visibility.Hidden;
            BtnStick.Visibility = Visibility.Hidden;
            BdMemo.Background = new SolidColorBrush()
            {
                Color = Colors.Black,
                Opacity = 0.4
            };
            BdMemo.Margin = new Thickness(0, 0, 0, 10);
            SpMemoEdit.Margin = new Thickness(10, 10, 20, 10);
            GdTitle.Margin = new Thickness(0, 0, 0, 10);
            GdContent.Margin = new Thickness(0, 0, 0, 10);
            GdTags.Margin = new Thickness(0, 0, 0, 5);
            EllipsePoint.Visibility = Visibility.Hidden;
            TextBoxHelper.SetWatermarkForeground(TxtMemoTitle, mFontColor);
            TextBoxHelper.SetWatermarkForeground(TxtMemoContent, mFontColor);
            TxtMemoTitle.IsReadOnly = false;
            TxtMemoContent.IsReadOnly = false;
            // Title and content rows are forced visible even when empty, since view mode may have
            // collapsed them.
            GdTitle.Visibility = Visibility.Visible;
            GdContent.Visibility = Visibility.Visible;
            // The memo's own tags are preselected here, whereas a new memo's preselection comes
            // from the board.
            chooseTags.Clear();
            DisplayEditTag(memoData.tag_list);
            if (WpTags.Children.Count > 0)
            {
                WpTags.MaxWidth = ContentWidth;
                GdTags.Visibility = Visibility.Visible;
            }
            else
            {
                GdTags.Visibility = Visibility.Collapsed;
            }
            // The title is focused now and again after pending layout work. Select, with its start
            // at the text length and a length of 0, places the caret after the last character; for
            // example, "Plan" puts it at index 4.
            TxtMemoTitle.Focus();
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Action(() =>
                {
                    System.Windows.Input.Keyboard.Focus(TxtMemoTitle);
                }));
            TxtMemoTitle.Select(TxtMemoTitle.Text.Length, 0);
        }

        private void DisplayEditTag(List<string> tagList)
        {
            // Uses the same chip set and Uid numbering as DisplayAddTags. Tags whose id is in
            // tagList start highlighted and are added to chooseTags; a null tagList leaves all
            // chips unselected.
            WpTags.Children.Clear();
            int i = 0;
            foreach (var item in CState.appData.listBingObsTag)
            {
                Button btnCnt = new Button();
                btnCnt.Uid = i.ToString();//列表中第几个
                btnCnt.Height = 24;
                btnCnt.Padding = new Thickness(9, 3, 9, 3);
                btnCnt.FontSize = 12;
                btnCnt.Content = item.Value.tag_name;
                btnCnt.Tag = item.Key;
                btnCnt.Margin = new Thickness(0, 0, 12, 5);
                btnCnt.HorizontalContentAlignment = HorizontalAlignment.Center;
                btnCnt.VerticalContentAlignment = VerticalAlignment.Center;
                btnCnt.Background = Brushes.Transparent;
                btnCnt.BorderBrush = Brushes.White;
                btnCnt.BorderThickness = new Thickness(1);
                btnCnt.Cursor = Cursors.Hand;
                btnCnt.Foreground = Brushes.White;
                Panuon.WPF.UI.ButtonHelper.SetCornerRadius(btnCnt, new CornerRadius(12));
                btnCnt.IsHitTestVisible = true;
                btnCnt.Click += Tag_Click;
                if (tagList != null && tagList.Contains(item.Key))
                {
                    btnCnt.BorderBrush = new SolidColorBrush(Color.FromArgb(255, 255, 136, 8));
                    btnCnt.Background = new SolidColorBrush(Color.FromArgb(255, 255, 136, 8));
                    chooseTags.Add(item.Key);
                }
                WpTags.Children.Add(btnCnt);
                i++;
            }
        }

        private void uMemoItem_MouseEnter(object sender, MouseEventArgs e)
        {
            // The three action buttons appear only when the page is unlocked, the card is not
            // being edited and IsShowControl is set. IsLeaveMemo is cleared in every case.
            if (!PageLock && !IsAddOrEdit && IsShowControl)//编辑时不可操作按钮
            {
                BtnDel.Visibility = Visibility.Visible;
                BtnChange.Visibility = Visibility.Visible;
                BtnStick.Visibility = Visibility.Visible;
            }
            IsLeaveMemo = false;
            e.Handled = true;
        }

        private void uMemoItem_MouseLeave(object sender, MouseEventArgs e)
        {
            // Leaving always hides the action buttons, whatever state showed them.
            BtnDel.Visibility = Visibility.Hidden;
            BtnChange.Visibility = Visibility.Hidden;
            BtnStick.Visibility = Visibility.Hidden;
            IsLeaveMemo = true;
            e.Handled = true;
        }

        private void uMemoItem_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Keeps ContentWidth 18 below the new width and never negative: 300 gives 282, and 10
            // gives 0. A zero width leaves the previous value in place.
            if (e.NewSize.Width > 0)
            {
                double width = e.NewSize.Width - 18;
                ContentWidth = width < 0 ? 0 : width;
            }
        }

        private void uMemoItem_KeyDown(object sender, KeyEventArgs e)
        {
            // Escape clears keyboard focus before raising MemoKeyDown, so the text boxes have
            // already lost focus when handlers run. The key stays unhandled in every case, so
            // ancestors still receive it.
            if (e.Key == Key.Escape)//Esc关闭编辑
            {
                System.Windows.Input.Keyboard.ClearFocus();
                RoutedEventArgs eargs = new RoutedEventArgs(MemoKeyDownEvent, this);
                RaiseEvent(eargs);
                e.Handled = false;
            }
            e.Handled = false;
        }

        private void btnOperateHandle_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // The action buttons respond in the preview phase, before the card's bubbling mouse
            // handlers. Marking the event handled also marks the matching bubbling mouse-down, so
            // handlers along the route that skip handled events do not run for a button press.
            if (sender == BtnDel)
            {
                RoutedEventArgs eargs = new RoutedEventArgs(BtnDeleteEvent, this);
                RaiseEvent(eargs);
            }
            else if (sender == BtnChange)
            {
                RoutedEventArgs eargs = new RoutedEventArgs(BtnDoneEvent, this);
                RaiseEvent(eargs);
            }
            else if (sender == BtnStick)
            {
                // IsStick is sent as it was before the click. This control does not flip it, so
                // the new state arrives only when something sets IsStick.
                ListOperationEventArgs eargs = new ListOperationEventArgs(BtnStickEvent, this);
                eargs.IsStick = IsStick;
                RaiseEvent(eargs);
            }
            e.Handled = true;
        }

        private void EllipsePoint_MouseEnter(object sender, MouseEventArgs e)
        {
            Ellipse elli = sender as Ellipse;
            //鼠标停靠的时候提示
            ResourceUtils.SetDynamicResourceKey(elli, ToolTipProperty, "DragSortTip");
            // The final tooltip key depends on state: a completed memo takes precedence over a
            // stuck one, and the plain drag-sort key is used otherwise.
            if (memoData.state == 3)//3 已完成
            {
                ResourceUtils.SetDynamicResourceKey(elli, ToolTipProperty, "CompleteDragSortTip");
            }
            else
            {
                if (IsStick)
                {
                    ResourceUtils.SetDynamicResourceKey(elli, ToolTipProperty, "TopDragSortTip");
                }
                else
                {
                    ResourceUtils.SetDynamicResourceKey(elli, ToolTipProperty, "DragSortTip");
                }
            }
        }
    }
}
