/*
 * A WPF control for one tag row that shows an icon, the tag name in an editable TextBox, a button
 * panel with a delete button, and two statistics text blocks. The two dependency property
 * callbacks and the TagName callback push their new values straight into the named child elements.
 * The TextBox's key, focus and text events, and presses on the delete button, are raised again as
 * bubbling routed events whose source is this control, so an ancestor list can react without
 * reaching into the row. The private IsInputText flag is set while the TextBox holds keyboard
 * focus and stops mouse hovering from showing or hiding the button panel during editing.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using LorroRix.Module;
using LorroRix.Utils;

namespace LorroRix.ViewCtrl
{
    /// <summary>
    /// 列表子项目控件
    /// </summary>
    public partial class uTagListItem : UserControl
    {
        #region 路由事件

        /// <summary>
        /// 标签下拉输入框按下键
        /// </summary>
        public event RoutedEventHandler TxtKeyDown
        {
            add { AddHandler(TxtKeyDownEvent, value); }
            remove { RemoveHandler(TxtKeyDownEvent, value); }
        }
        /// <summary>
        /// Bubbling means the event travels from this control up through its ancestors, so a parent
        /// list can handle every row's Enter with one handler.
        /// </summary>
        public static readonly RoutedEvent TxtKeyDownEvent = EventManager.RegisterRoutedEvent("TxtKeyDownEvent", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventArgs<object>), typeof(uTagListItem));

        /// <summary>
        /// 标签下拉输入框聚焦
        /// </summary>
        public event RoutedEventHandler TxtGotFocus
        {
            add { AddHandler(TxtGotFocusEvent, value); }
            remove { RemoveHandler(TxtGotFocusEvent, value); }
        }
        public static readonly RoutedEvent TxtGotFocusEvent = EventManager.RegisterRoutedEvent("TxtGotFocusEvent", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventArgs<object>), typeof(uTagListItem));

        /// <summary>
        /// 标签下拉输入框失去焦点
        /// </summary>
        public event RoutedEventHandler TxtLostFocus
        {
            add { AddHandler(TxtLostFocusEvent, value); }
            remove { RemoveHandler(TxtLostFocusEvent, value); }
        }
        public static readonly RoutedEvent TxtLostFocusEvent = EventManager.RegisterRoutedEvent("TxtLostFocusEvent", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventArgs<object>), typeof(uTagListItem));

        /// <summary>
        /// 标签下拉输入框文本变化
        /// </summary>
        public event RoutedEventHandler TxtTextChanged
        {
            add { AddHandler(TxtTextChangedEvent, value); }
            remove { RemoveHandler(TxtTextChangedEvent, value); }
        }
        public static readonly RoutedEvent TxtTextChangedEvent = EventManager.RegisterRoutedEvent("TxtTextChangedEvent", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventArgs<object>), typeof(uTagListItem));

        /// <summary>
        /// 按下删除按钮
        /// </summary>
        public event RoutedEventHandler BtnDeleteEx
        {
            add { AddHandler(BtnDeleteEvent, value); }
            remove { RemoveHandler(BtnDeleteEvent, value); }
        }
        /// <summary>
        /// Parents subscribe to this event through the BtnDeleteEx accessor above; the registered
        /// name differs from that accessor's name.
        /// </summary>
        public static readonly RoutedEvent BtnDeleteEvent = EventManager.RegisterRoutedEvent("BtnDelete", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventArgs<object>), typeof(uTagListItem));

        #endregion

        #region 依赖属性

        /// <summary>
        /// 是否隐藏显示图标
        /// </summary>
        public bool HiddeShowIcon
        {
            get { return (bool)GetValue(HiddeShowIconProperty); }
            set { SetValue(HiddeShowIconProperty, value); }
        }
        public static readonly DependencyProperty HiddeShowIconProperty = DependencyProperty.Register("HiddeShowIcon", typeof(bool), typeof(uTagListItem), new PropertyMetadata(new PropertyChangedCallback(HiddeShowIconPropertyChangedCallback)));
        private static void HiddeShowIconPropertyChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            uTagListItem ctrl = sender as uTagListItem;
            if (ctrl == null) return;
            // Only a true value acts here; Hidden rather than Collapsed keeps the icon's space in
            // the layout, so rows with and without icons stay aligned.
            if ((Boolean)e.NewValue)
            {
                //隐藏图标
                ctrl.GdIcon.Visibility = Visibility.Hidden;
            }

        }

        /// <summary>
        /// 隐藏按钮隐藏
        /// </summary>
        public bool HiddenBtn
        {
            get { return (bool)GetValue(HiddenBtnProperty); }
            set { SetValue(HiddenBtnProperty, value); }
        }
        public static readonly DependencyProperty HiddenBtnProperty = DependencyProperty.Register("HiddenBtn", typeof(bool), typeof(uTagListItem), new PropertyMetadata(new PropertyChangedCallback(HiddenBtnPropertyPropertyChangedCallback)));
        private static void HiddenBtnPropertyPropertyChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            uTagListItem ctrl = sender as uTagListItem;
            if (ctrl == null) return;
            // Besides hiding the panel, the name becomes read-only; both mouse hover handlers
            // return early while HiddenBtn is true, so the panel does not come back on hover.
            if ((Boolean)e.NewValue)
            {
                //隐藏按钮
                ctrl.SpBtn.Visibility = Visibility.Hidden;
                // With the panel gone there is no delete button, and this also stops the tag name
                // from being edited in place.
                ctrl.TbTagMgr.IsReadOnly = true;
            }
        }

        /// <summary>
        /// 标签名称
        /// </summary>
        public string TagName
        {
            get { return (string)GetValue(TagNameProperty); }
            set { SetValue(TagNameProperty, value); }
        }
        public static readonly DependencyProperty TagNameProperty = DependencyProperty.Register("TagName", typeof(string), typeof(uTagListItem), new PropertyMetadata(new PropertyChangedCallback(TagNamePropertyChangedCallback)));
        private static void TagNamePropertyChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            uTagListItem ctrl = sender as uTagListItem;
            if (ctrl == null) return;
            
            // Writing Text here also fires TbTagMgr_TextChanged, so assigning TagName raises
            // TxtTextChanged just as typing does.
            ctrl.TbTagMgr.Text = (String)e.NewValue;
            
        }
        
        /// <summary>
        /// 待办统计
        /// </summary>
        public string TodoStatistics
        {
            get { return (string)GetValue(TodoStatisticsProperty); }
            set { SetValue(TodoStatisticsProperty, value); }
        }
        public static readonly DependencyProperty TodoStatisticsProperty = DependencyProperty.Register("TodoStatistics", typeof(string), typeof(uTagListItem), new PropertyMetadata(null));

        /// <summary>
        /// 记事统计
        /// </summary>
        public string NoteStatistics
        {
            get { return (string)GetValue(NoteStatisticsProperty); }
            set { SetValue(NoteStatisticsProperty, value); }
        }
        public static readonly DependencyProperty NoteStatisticsProperty = DependencyProperty.Register("NoteStatistics", typeof(string), typeof(uTagListItem), new PropertyMetadata(null));

        #endregion

        /// <summary>
        /// 输入文本
        /// </summary>
        bool IsInputText = false;

        #region 构造
        public uTagListItem()
        {
            // Must run first, because the steps below use named elements such as GdIcon and
            // GdDeleteBtn that exist only after the XAML is loaded.
            InitializeComponent();

            //显示图标
            GdIcon.Background = GlobalGdiResources.GetBrush("icon_tag");
            
            //按钮
            GdDeleteBtn.Background = GlobalGdiResources.GetBrush("Ndel2");
            
            //提示信息
            GdDeleteBtn.ToolTip = ResourceUtils.GetResource("ButtonDeleteTagTip");
            // Tooltip texts come from ResourceUtils by key, and the brushes above come from
            // GlobalGdiResources, both looked up once when the row is built.
            TbTodoStatistics.ToolTip = ResourceUtils.GetResource("TagTodoStatisticsTip");
            TbMemoStatistics.ToolTip = ResourceUtils.GetResource("TagMemoStatisticsTip");
            
        }

        #endregion

        #region 鼠标活动事件

        /// <summary>
        /// Shows the button panel on hover unless the row is locked by HiddenBtn or its name is
        /// being edited; marking the event handled stops it from reaching ancestors.
        /// </summary>
        private void uTagListItem_MouseEnter(object sender, MouseEventArgs e)
        {
            if (HiddenBtn)
            {
                return;
            }
            if (IsInputText)
            {
                return;
            }

            SpBtn.Visibility = Visibility.Visible;
            e.Handled = true;
        }

        /// <summary>
        /// Mirror of the enter handler: hides the panel again when the pointer leaves, under the
        /// same two guards.
        /// </summary>
        private void uTagListItem_MouseLeave(object sender, MouseEventArgs e)
        {
            if (HiddenBtn)
            {
                return;
            }
            if (IsInputText)
            {
                return;
            }

            SpBtn.Visibility = Visibility.Hidden;
            e.Handled = true;
        }

        #endregion

        #region TextBox事件

        /// <summary>
        /// Ctrl+Enter inserts a line break into the name, while a plain Enter is reported to the
        /// parent as TxtKeyDown.
        /// </summary>
        private void TbTagMgr_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyStates == Keyboard.GetKeyStates(Key.Return)
            && Keyboard.Modifiers == ModifierKeys.Control)
            {
                TextBox t = sender as TextBox;
                //TextBox换行
                int caretIndex = t.CaretIndex;
                // Worked example: with Text "abcdef" and the caret at 3, Text becomes
                // "abc\r\ndef"; assigning Text moves the caret, so the next step puts it back at
                // 5, right after the inserted break.
                t.Text = t.Text.Insert(caretIndex, "\r\n");

                //保证光标停在原来的地方
                t.CaretIndex = caretIndex + 2;

            }
            else if (e.Key == Key.Return)
            {
                // The event carries this control as its source rather than the TextBox, so
                // handlers can find the row that was edited.
                RoutedEventArgs routedEventArgs = new RoutedEventArgs(TxtKeyDownEvent, this);
                this.RaiseEvent(routedEventArgs);

            }
        }

        /// <summary>
        /// 控件获得焦点时触发
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TbTagMgr_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Set before anything else, so hover events that arrive while editing leave the panel
            // alone.
            IsInputText = true;

            // The panel is hidden on entering edit mode even if the mouse is still over the row.
            SpBtn.Visibility = Visibility.Hidden;
            //触发事件
            RoutedEventArgs routedEventArgs = new RoutedEventArgs(TxtGotFocusEvent, this);
            this.RaiseEvent(routedEventArgs);
        }

        /// <summary>
        /// 控件失去焦点时触发
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TbTagMgr_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Clearing the flag does not show the panel again; it reappears only on the next
            // MouseEnter.
            IsInputText = false;
            //触发事件
            RoutedEventArgs routedEventArgs = new RoutedEventArgs(TxtLostFocusEvent, this);
            this.RaiseEvent(routedEventArgs);
        }


        /// <summary>
        /// 文本变化
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TbTagMgr_TextChanged(object sender, TextChangedEventArgs e)
        {
            //触发事件
            RoutedEventArgs routedEventArgs = new RoutedEventArgs(TxtTextChangedEvent, this);
            // Raised for every change, including text set through TagName and the line break added
            // on Ctrl+Enter, not only typed characters.
            this.RaiseEvent(routedEventArgs);
        }

        #endregion


        #region 按钮点击事件

        /// <summary>
        /// Preview handler shared by the row's buttons; it runs in the tunneling phase, before the
        /// button's own mouse handling, and reacts to a press of any mouse button.
        /// </summary>
        private void btnOperateHandle_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Only the delete button raises BtnDeleteEvent; a press on any other element wired to
            // this handler is ignored.
            if (sender == GdDeleteBtn)
            {
                RoutedEventArgs routedEventArgs = new RoutedEventArgs(BtnDeleteEvent, this);
                this.RaiseEvent(routedEventArgs);
            }
        }

        #endregion

    }
}
