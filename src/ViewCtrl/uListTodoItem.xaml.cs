/*
 * Displays one to-do entry in a list as a WPF user control, with a text box for the content, a
 * round marker (ListEllipse) and four hover buttons: done, stick, detail and delete. Parent views
 * configure it through dependency properties such as PageLock, IsVirtual, IsStick and the font,
 * colour and margin values. The change callbacks of those properties adjust the inner text box,
 * the marker and the buttons. The control changes no data itself: clicks, keys and focus changes
 * become bubbling routed events for an ancestor to handle. Two private flags, IsNewItem and
 * IsEditStatus, are set by Loaded and GotFocus and cleared by LostFocus, and MouseEnter reads them
 * to decide whether to show the buttons. ContentWidth follows the control's width through
 * INotifyPropertyChanged.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

using Swf = System.Windows.Forms;
using WF = System.Windows.Forms;
using System.Windows.Media.Converters;

using LorroRix.Common;
using LorroRix.EventArg;
using LorroRix.Model;
using LorroRix.Module;

namespace LorroRix.ViewCtrl
{
public partial class uListTodoItem : UserControl, INotifyPropertyChanged
{
    #region 属性和字段

    /// <summary>
    /// Becomes true in Loaded when the DataContext is a ModelList whose list_id is empty, and false
    /// again in TbContent_LostFocus. While it is true the hover buttons stay hidden.
    /// </summary>
    private bool IsNewItem = false;
    /// <summary>
    /// Becomes true whenever the text box gets focus and false when it loses focus. Together with
    /// IsNewItem it blocks repeated LostFocus processing. Escape raises its restore request only
    /// while this is true.
    /// </summary>
    private bool IsEditStatus = false;

        

		

    #region DependencyProperty 依赖属性

    /// <summary>
    /// While true, the text box is disabled, the hover buttons and double-click events are
    /// suppressed, and focus that reaches the text box is moved to TbForSize.
    /// </summary>
    public bool PageLock
    {
        get { return (bool)GetValue(PageLockProperty); }
        set { SetValue(PageLockProperty, value); }
    }
    // 依赖属性的注册应该使用静态只读字段
    public static readonly DependencyProperty PageLockProperty =
        DependencyProperty.Register("PageLock", typeof(bool), typeof(uListTodoItem),
            new PropertyMetadata(PageLockPropertyChangedCallback));
    /// <summary>
    /// No default is given in the metadata, so the value starts as false and this callback does not
    /// run for it. TbContent keeps its XAML enabled state until PageLock first changes.
    /// </summary>
    private static void PageLockPropertyChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
    {
        uListTodoItem VarControl = sender as uListTodoItem;
        if (VarControl != null)
        {
            //========================================================
            //      功能:
            //      1.锁定时文本框不可编辑
            //
            //========================================================
            if ((bool)e.NewValue)
            {
                VarControl.TbContent.IsEnabled = false;
            }
            else
            {
                VarControl.TbContent.IsEnabled = true;
            }
        }
    }


    /// <summary>
    /// When true, nearly every handler below returns at once, and the item only shows its content
    /// without reacting to the user.
    /// </summary>
    public bool IsVirtual
    {
        get { return (bool)GetValue(IsVirtualProperty); }
        set { SetValue(IsVirtualProperty, value); }
    }
    // 依赖属性的注册应该使用静态只读字段
    public static readonly DependencyProperty IsVirtualProperty =
        DependencyProperty.Register("IsVirtual", typeof(bool), typeof(uListTodoItem), 
            new PropertyMetadata(IsVirtualPropertyChangedCallback));
    /// <summary>
    /// Only the change to true is handled: the text box becomes read-only and loses its tooltip.
    /// Setting the property back to false leaves both as they are.
    /// </summary>
    private static void IsVirtualPropertyChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
    {
        uListTodoItem VarControl = sender as uListTodoItem;
        if (VarControl != null)
        {
            //========================================================
            //      功能:
            //          作用于移动端清单列表绑定的每一项，
            //          清空datacontext，备移动端清单复用
            // 
            //      针对文本框bind会报错采取的作法
            //========================================================
            if ((bool)e.NewValue)
            {
                VarControl.TbContent.IsReadOnly = true;
                VarControl.TbContent.ToolTip = null;
            }


        }
    }

    /// <summary>
    /// Defaults to false, so the hover buttons appear only after a parent sets this to true.
    /// </summary>
    public bool IsShowControl
    {
        get { return (bool)GetValue(IsShowControlProperty); }
        set { SetValue(IsShowControlProperty, value); }
    }
    // 依赖属性的注册应该使用静态只读字段
    public static readonly DependencyProperty IsShowControlProperty =
        DependencyProperty.Register("IsShowControl", typeof(bool), typeof(uListTodoItem), new PropertyMetadata(false));



    /// <summary>
    /// The callback below does not write this value into the text box. It only uses the change as a
    /// signal to refresh the tooltip.
    /// </summary>
    public string TodoContent
    {
        get { return (string)GetValue(TodoContentProperty); }
        set { SetValue(TodoContentProperty, value); }
    }
    public static readonly DependencyProperty TodoContentProperty =
        DependencyProperty.Register("TodoContent", typeof(string), typeof(uListTodoItem)
            ,new PropertyMetadata(TodoContentPropertyChangedCallback));
    /// <summary>
    /// The tooltip is rebuilt by CMethod.GetTipByList only for a saved item: the DataContext must
    /// be a ModelList with a non-empty list_id, and the item must not be virtual. New unsaved items
    /// therefore get no tooltip here.
    /// </summary>
    private static void TodoContentPropertyChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
    {
        uListTodoItem VarControl = sender as uListTodoItem;

        if (VarControl != null)
        {
            //可能是条语句更改了内容，备忘录特供，不是真实datacontext往往是真实的，这里会有可能存在空转的情况
            ModelList VarModelList = VarControl.DataContext as ModelList;
            if (VarModelList != null && !string.IsNullOrEmpty(VarModelList.list_id) && !VarControl.IsVirtual)
            {
                VarControl.TbContent.ToolTip = CMethod.GetTipByList(VarModelList);
            }

        }

    }


    /// <summary>
    /// Defaults to Visible, unlike the bool properties, which default to false.
    /// </summary>
    public Visibility IsShowRemind
    {
        get { return (Visibility)GetValue(IsShowRemindProperty); }
        set { SetValue(IsShowRemindProperty, value); }
    }
    public static readonly DependencyProperty IsShowRemindProperty =
        DependencyProperty.Register("IsShowRemind", typeof(Visibility), typeof(uListTodoItem), new PropertyMetadata(Visibility.Visible));



    /// <summary>
    /// This is a plain CLR property, so changing it raises no change notification and no binding
    /// update.
    /// </summary>
    public string ListTip { get; set; }


    // 依赖属性的注册应该使用静态只读字段
    public static readonly DependencyProperty RemindContentProperty =
        DependencyProperty.Register("RemindContent", typeof(string), typeof(uListTodoItem), new PropertyMetadata(null));
    public string RemindContent
    {
        get { return (string)GetValue(RemindContentProperty); }
        set { SetValue(RemindContentProperty, value); }
    }

    public bool IsStick
    {
        get { return (bool)GetValue(IsStickProperty); }
        set { SetValue(IsStickProperty, value); }
    }
    public static readonly DependencyProperty IsStickProperty =
        DependencyProperty.Register("IsStick", typeof(bool), typeof(uListTodoItem), new PropertyMetadata(IsStickPropertyChangedCallback));

    /// <summary>
    /// When true, the marker gets a fixed RGB 255,204,0 fill, the stick button gets the rotated
    /// "Nstick" brush, and the tooltip key becomes "CancelTopTodoTip". When false, all three go
    /// back to the normal look. The marker's fill is copied from mFontColor at that moment, so a
    /// later colour change does not reach it through this callback.
    /// </summary>
    private static void IsStickPropertyChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
    {
        uListTodoItem VarControl = sender as uListTodoItem;
        if (VarControl != null)
        {
            if ((bool)e.NewValue)
            {
                VarControl.ListEllipse.Fill = new SolidColorBrush(Color.FromRgb(255, 204, 0));
                VarControl.btnStick.Background = GlobalGdiResources.GetRotateBrush("Nstick");
                Utils.ResourceUtils.SetDynamicResourceKey(VarControl.btnStick, ToolTipProperty, "CancelTopTodoTip");
            }
            else
            {
                VarControl.ListEllipse.Fill = VarControl.mFontColor;
                VarControl.btnStick.Background = GlobalGdiResources.GetBrush("Nstick");
                Utils.ResourceUtils.SetDynamicResourceKey(VarControl.btnStick, ToolTipProperty, "TopTodoTip");
            }
        }
    }







    // 依赖属性的注册应该使用静态只读字段
    public static readonly DependencyProperty mFontColorProperty =
        DependencyProperty.Register("mFontColor", typeof(Brush), typeof(uListTodoItem), new PropertyMetadata(null));
    /// <summary>
    /// This is the normal text colour. TbContent_MouseLeave also uses it to undo the orange hover
    /// colour, and the IsStick callback uses it for the marker when unsticking.
    /// </summary>
    public Brush mFontColor
    {
        get { return (Brush)GetValue(mFontColorProperty); }
        set { SetValue(mFontColorProperty, value); }
    }


    public int mFontSize
    {
        get { return (int)GetValue(mFontSizeProperty); }
        set { SetValue(mFontSizeProperty, value); }
    }

    /// <summary>
    /// Only positive sizes are applied. For example, setting 14 makes TbContent.FontSize 14, while
    /// 0 or a negative value leaves the previous font size in place.
    /// </summary>
    private static void mFontSizePropertyChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
    {
        uListTodoItem VarControl = sender as uListTodoItem;
        if (VarControl != null)
        {
            int VarValue = (int)e.NewValue;
            if (VarValue > 0)
            {
                VarControl.TbContent.FontSize = VarValue;
            }
        }
    }

    // 依赖属性的注册应该使用静态只读字段
    public static readonly DependencyProperty mFontSizeProperty =
        DependencyProperty.Register("mFontSize", typeof(int), typeof(uListTodoItem), new PropertyMetadata(mFontSizePropertyChangedCallback));





    public Thickness mBoardMarginMain
    {
        get { return (Thickness)GetValue(mBoardMarginMainProperty); }
        set { SetValue(mBoardMarginMainProperty, value); }
    }
    public static readonly DependencyProperty mBoardMarginMainProperty =
        DependencyProperty.Register("mBoardMarginMain", typeof(Thickness), typeof(uListTodoItem), new PropertyMetadata(new Thickness()));


    public Thickness mEllipseMargin
    {
        get { return (Thickness)GetValue(mEllipseMarginProperty); }
        set { SetValue(mEllipseMarginProperty, value); }
    }
    public static readonly DependencyProperty mEllipseMarginProperty =
        DependencyProperty.Register("mEllipseMargin", typeof(Thickness), typeof(uListTodoItem), new PropertyMetadata(new Thickness()));

    /// <summary>
    /// Defaults to false. Loaded reads it to choose the marker cursor, and ListEllipse_MouseEnter
    /// reads it to choose the drag tooltip.
    /// </summary>
    public bool IsCanSort
    {
        get { return (bool)GetValue(IsCanSortProperty); }
        set { SetValue(IsCanSortProperty, value); }
    }
    public static readonly DependencyProperty IsCanSortProperty =
        DependencyProperty.Register("IsCanSort", typeof(bool), typeof(uListTodoItem), new PropertyMetadata(false));


    #endregion

    #region RoutedEvent 路由事件


    /// <summary>
    /// Raised from both the control's double-click handler and the text box's double-click handler,
    /// unless the item is locked or virtual.
    /// </summary>
    public event RoutedEventHandler DoubleClickEx
    {
        add { this.AddHandler(DoubleClickEvent, value); }
        remove { this.RemoveHandler(DoubleClickEvent, value); }
    }
    //双击：完全路由属性观察器
    public static readonly RoutedEvent DoubleClickEvent =
                    EventManager.RegisterRoutedEvent("DoubleClick",
                    RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventArgs<object>),
                    typeof(uListTodoItem));

    /// <summary>
    /// Raised when the done button is pressed. It carries only this control as the source.
    /// </summary>
    public event RoutedEventHandler BtnDoneEx
    {
        add { this.AddHandler(BtnDoneEvent, value); }
        remove { this.RemoveHandler(BtnDoneEvent, value); }
    }
    //btnDone 完全路由属性观察器
    public static readonly RoutedEvent BtnDoneEvent =
                    EventManager.RegisterRoutedEvent("BtnDone",
                    RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventArgs<object>),
                    typeof(uListTodoItem));

    public event RoutedEventHandler BtnDeleteEx
    {
        add { this.AddHandler(BtnDeleteEvent, value); }
        remove { this.RemoveHandler(BtnDeleteEvent, value); }
    }
    //btnDelete 完全路由属性观察器
    public static readonly RoutedEvent BtnDeleteEvent =
                    EventManager.RegisterRoutedEvent("BtnDelete",
                    RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventArgs<object>),
                    typeof(uListTodoItem));
    /// <summary>
    /// Handlers receive a ListOperationEventArgs whose IsStick holds the state before the press.
    /// The handler must flip IsStick for the look to change.
    /// </summary>
    public event RoutedEventHandler BtnStickEx
    {
        add { this.AddHandler(BtnStickEvent, value); }
        remove { this.RemoveHandler(BtnStickEvent, value); }
    }
    //btnStick 完全路由属性观察器
    public static readonly RoutedEvent BtnStickEvent =
                    EventManager.RegisterRoutedEvent("BtnStick",
                    RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventArgs<ListOperationEventArgs>),
                    typeof(uListTodoItem));

    /// <summary>
    /// Wraps BtnDetailEvent, which the detail button raises.
    /// </summary>
    public event RoutedEventHandler BtnDetaiEx
    {
        add { this.AddHandler(BtnDetailEvent, value); }
        remove { this.RemoveHandler(BtnDetailEvent, value); }
    }
    //btnDetail 完全路由属性观察器
    public static readonly RoutedEvent BtnDetailEvent =
                    EventManager.RegisterRoutedEvent("BtnDetai",
                    RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventArgs<object>),
                    typeof(uListTodoItem));

    /// <summary>
    /// Handlers receive a ListOperationEventArgs whose KeyDownType is 1 for a plain Enter and 2 for
    /// Escape pressed while editing.
    /// </summary>
    public event RoutedEventHandler ContentKeyDownEx
    {
        add { this.AddHandler(ContentKeyDownEvent, value); }
        remove { this.RemoveHandler(ContentKeyDownEvent, value); }
    }
    //ContentKeyDown 完全路由属性观察器
    public static readonly RoutedEvent ContentKeyDownEvent =
                    EventManager.RegisterRoutedEvent("ContentKeyDown",
                    RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventArgs<ListOperationEventArgs>),
                    typeof(uListTodoItem));

    public event RoutedEventHandler ContentGetFocusEx
    {
        add { this.AddHandler(ContentGetFocusEvent, value); }
        remove { this.RemoveHandler(ContentGetFocusEvent, value); }
    }
    //ContentGetFocus 完全路由属性观察器
    public static readonly RoutedEvent ContentGetFocusEvent =
                    EventManager.RegisterRoutedEvent("ContentGetFocus",
                    RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventArgs<object>),
                    typeof(uListTodoItem));

    /// <summary>
    /// Handlers receive a ListOperationEventArgs whose NewContent holds the trimmed text. It is
    /// raised once per edit or new-item session.
    /// </summary>
    public event RoutedEventHandler ContentLostFocusEx
    {
        add { this.AddHandler(ContentLostFocusEvent, value); }
        remove { this.RemoveHandler(ContentLostFocusEvent, value); }
    }
    //ContentLostFocus 完全路由属性观察器
    public static readonly RoutedEvent ContentLostFocusEvent =
                    EventManager.RegisterRoutedEvent("ContentLostFocus",
                    RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventArgs<ListOperationEventArgs>),
                    typeof(uListTodoItem));



    #endregion

    #endregion

    #region UI相关

    #region 窗画相关

    /// <summary>
    /// All four buttons get their image brushes and tooltip resource keys here. btnStick starts
    /// with the unstuck image and tooltip, and the IsStick callback replaces them when the item is
    /// stuck.
    /// </summary>
    public uListTodoItem()
    {
        InitializeComponent();


        //采用set背景色属性代替引入button样式会较好
        btnDel.Background = GlobalGdiResources.GetBrush("Ndel2");
        btnStick.Background = GlobalGdiResources.GetBrush("Nstick");
        btnDetail.Background = GlobalGdiResources.GetBrush("NTag");
        btnDone.Background = GlobalGdiResources.GetBrush("Ndone");

        Utils.ResourceUtils.SetDynamicResourceKey(btnDel, ToolTipProperty, "DeleteTodoTip");
        Utils.ResourceUtils.SetDynamicResourceKey(btnDone, ToolTipProperty, "CompleteTodoTip");
        Utils.ResourceUtils.SetDynamicResourceKey(btnDetail, ToolTipProperty, "TodoDetailTip");
        Utils.ResourceUtils.SetDynamicResourceKey(btnStick, ToolTipProperty, "TopTodoTip");

    }






    #endregion




    #region 系统自带事件Handle

    /// <summary>
    /// An item counts as new only if its DataContext is a ModelList with an empty list_id. Any
    /// other DataContext, including null, takes the existing-item branch.
    /// </summary>
    private void uListTodoItem_Loaded(object sender, RoutedEventArgs e)
    {
        ModelList VarModelList = (this.DataContext as ModelList);
        if (VarModelList != null && string.IsNullOrEmpty(VarModelList.list_id))
        {
            IsNewItem = true;
            // Focus is set now and again from the dispatcher at Background priority. The later
            // call runs after pending work, so the caret returns even if other focus changes
            // happen first.
            TbContent.Focus();
            //新增一条清单的情况下 然后处于Enter新增另外一条情况下，容易丢失光标，所以采用这种做法
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background,
                new Action(() => { Keyboard.Focus(TbContent); }));
        }
        else
        {
            IsNewItem = false;
            // For sortable items the marker cursor shows whether dragging is offered: Arrow for
            // stuck items and SizeAll for the rest. Items that cannot be sorted keep the marker's
            // cursor as it is.
            if (IsCanSort)
            {
                if (IsStick)
                {
                    ListEllipse.Cursor = Cursors.Arrow;
                }
                else
                {
                    ListEllipse.Cursor = Cursors.SizeAll;
                }
            }
        }

    }

    private void uListTodoItem_MouseEnter(object sender, MouseEventArgs e)
    {
        // The buttons are shown only when the item is unlocked, saved, not being edited, allowed
        // to show controls and not virtual. If any one condition fails, nothing changes.
        if (PageLock || IsNewItem || IsEditStatus || !IsShowControl || IsVirtual)
            return;

        btnDone.Visibility = Visibility.Visible;
        btnStick.Visibility = Visibility.Visible;
        btnDel.Visibility = Visibility.Visible;
        btnDetail.Visibility = Visibility.Visible;
    }

    private void uListTodoItem_MouseLeave(object sender, MouseEventArgs e)
    {
        // Hiding is unconditional, so the buttons disappear whatever state made them visible.
        btnDone.Visibility = Visibility.Collapsed;
        btnStick.Visibility = Visibility.Collapsed;
        btnDel.Visibility = Visibility.Collapsed;
        btnDetail.Visibility = Visibility.Collapsed;
    }

    private void uListTodoItem_MouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
        if (PageLock || IsVirtual)
            return;

        // The event is raised with this control as the source. The handler decides what a
        // double-click does.
        RoutedEventArgs newEventArgs = new System.Windows.RoutedEventArgs(uListTodoItem.DoubleClickEvent, this);
        this.RaiseEvent(newEventArgs);
    }



    private void uListTodoItem_SizeChanged(object sender, SizeChangedEventArgs e)
    {
        // A zero width is ignored, so ContentWidth keeps its last value. For example, a new width
        // of 320 sets ContentWidth to 320 and notifies bindings.
        if (e.NewSize.Width > 0)
        {
            var VarResult = e.NewSize.Width;
            ContentWidth = VarResult < 0 ? 0 : VarResult;
        }

    }

    public double ContentWidth
    {
        get { return _ContentWidth; }
        set { _ContentWidth = value; RaisePropertyChanged("ContentWidth"); }
    }
    private double _ContentWidth;

    public event PropertyChangedEventHandler PropertyChanged;
    /// <summary>
    /// Notifies listeners only when at least one handler is attached. ContentWidth is the only
    /// property here that calls it.
    /// </summary>
    public void RaisePropertyChanged(string propertyName)
    {
        if (PropertyChanged != null)
        {
            PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    #endregion






    private void TbContent_KeyDown(object sender, KeyEventArgs e)
    {
        if (IsVirtual)
            return;

        //Ctrl+Enter 是换行
        if (e.KeyStates == Keyboard.GetKeyStates(Key.Return) && Keyboard.Modifiers == ModifierKeys.Control)
        {
            int VarPosition = TbContent.CaretIndex;
            TbContent.Text = TbContent.Text.Insert(VarPosition, "\r\n");
            TbContent.CaretIndex = VarPosition + 2;
            e.Handled = false;
        }
        else if (e.Key == Key.Return || e.Key == Key.Return)
        {
            //待事件里统一控制
            ListOperationEventArgs VarKeyDownEventArgs = new ListOperationEventArgs(uListTodoItem.ContentKeyDownEvent, this);
            // A plain Enter is not handled here; it is reported as KeyDownType 1 so that the
            // parent can decide what to do.
            VarKeyDownEventArgs.KeyDownType = 1;
            this.RaiseEvent(VarKeyDownEventArgs);
            e.Handled = false;
        }
        else if (e.Key == Key.Escape)
        {
            // Escape reports KeyDownType 2 only during editing. Outside editing it does nothing.
            if (IsEditStatus)
            {
                //还原之前的文本;
                ListOperationEventArgs VarKeyDownEventArgs = new ListOperationEventArgs(uListTodoItem.ContentKeyDownEvent, this);
                VarKeyDownEventArgs.KeyDownType = 2;
                this.RaiseEvent(VarKeyDownEventArgs);
            }

            e.Handled = false;
        }
        // The key event is never marked handled, so it keeps routing after this method.
        e.Handled = false;
    }


    /// <summary>
    /// While hovered, the text turns orange (#FF8808). MouseLeave restores mFontColor, whatever
    /// that holds at the time.
    /// </summary>
    private void TbContent_MouseEnter(object sender, MouseEventArgs e)
    {
        if (IsVirtual)
            return;

        ((TextBox)sender).Foreground = ColorHelper.GetBrush("#FF8808");
    }

    private void TbContent_MouseLeave(object sender, MouseEventArgs e)
    {
        if (IsVirtual)
            return;

        ((TextBox)sender).Foreground = mFontColor;
    }

    private void TbContent_GotFocus(object sender, RoutedEventArgs e)
    {
        if (IsVirtual)
            return;

        // When locked, focus is pushed to TbForSize right away and again at Background priority,
        // so the text box does not keep the caret.
        if (PageLock)
        {
            TbForSize.Focus();

            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background,
                new Action(() => { Keyboard.Focus(TbForSize); }));

            e.Handled = false;
        }
        else
        {
            // When unlocked, the hover buttons are hidden while the user types in the text box.
            btnDone.Visibility = Visibility.Collapsed;
            btnStick.Visibility = Visibility.Collapsed;
            btnDel.Visibility = Visibility.Collapsed;
            btnDetail.Visibility = Visibility.Collapsed;
        }

        // This runs in both branches, so a locked item is also marked as editing, and
        // ContentGetFocus is raised in both cases.
        IsEditStatus = true;



        //触发获取焦点事件
        RoutedEventArgs newEventArgs = new System.Windows.RoutedEventArgs(uListTodoItem.ContentGetFocusEvent, this);
        this.RaiseEvent(newEventArgs);
    }





    /// <summary>
    /// This follows the same rules as the control-level double-click: it is ignored when locked or
    /// virtual.
    /// </summary>
    private void TbContent_MouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
        if (PageLock || IsVirtual)
            return;

        RoutedEventArgs newEventArgs = new System.Windows.RoutedEventArgs(uListTodoItem.DoubleClickEvent, this);
        this.RaiseEvent(newEventArgs);
    }



    //注会被业务多次调用
    private void TbContent_LostFocus(object sender, KeyboardFocusChangedEventArgs e)
    {
        // Virtual items never report a lost focus, so their content is never submitted.
        if (IsVirtual)
            return;

        //针对多种方式导致lostfocus重复调用的
        if (!IsEditStatus && !IsNewItem)
        {
            return;
        }

        // Both flags are cleared before the event is raised. If a handler causes another
        // LostFocus, that call fails the guard above and does not raise a second event.
        IsEditStatus = false;
        IsNewItem = false;

        ListOperationEventArgs VarLostEventArgs = new ListOperationEventArgs(uListTodoItem.ContentLostFocusEvent, this);
        // The submitted text is trimmed. For example, "  buy milk \r\n" is sent as "buy milk", and
        // text made only of spaces is sent as an empty string.
        VarLostEventArgs.NewContent = TbContent.Text.Trim();
        this.RaiseEvent(VarLostEventArgs);
    }



    /// <summary>
    /// All four buttons share this handler, and the pressed button is found by comparing sender. It
    /// reacts on PreviewMouseDown, so the event is raised on press rather than on release.
    /// </summary>
    private void btnOperateHandle_PreviewMouseDown(object sender, MouseButtonEventArgs e)
    {
        if (sender == btnDone)
        {
            //触发操作事件
            RoutedEventArgs newEventArgs = new System.Windows.RoutedEventArgs(uListTodoItem.BtnDoneEvent, this);
            this.RaiseEvent(newEventArgs);
        }
        else if (sender == btnStick)
        {
            ListOperationEventArgs VarOperateEventArgs = new ListOperationEventArgs(uListTodoItem.BtnStickEvent, this);
            // The current IsStick is passed along because this control does not flip it. The
            // handler uses it to decide between sticking and unsticking.
            VarOperateEventArgs.IsStick = IsStick;
            //触发操作事件
            this.RaiseEvent(VarOperateEventArgs);
        }
        else if (sender == btnDetail)
        {
            //触发操作事件
            RoutedEventArgs newEventArgs = new System.Windows.RoutedEventArgs(uListTodoItem.BtnDetailEvent, this);
            this.RaiseEvent(newEventArgs);
        }
        else if (sender == btnDel)
        {
            //触发操作事件
            RoutedEventArgs newEventArgs = new System.Windows.RoutedEventArgs(uListTodoItem.BtnDeleteEvent, this);
            this.RaiseEvent(newEventArgs);
        }
    }



    private void ListEllipse_MouseEnter(object sender, MouseEventArgs e)
    {
        if (IsVirtual)
            return;

        // Only sortable items get a drag tooltip, chosen by IsStick: "TopDragSortTip" for stuck
        // items and "DragSortTip" otherwise. Items that cannot be sorted keep their marker tooltip
        // unchanged.
        if (IsCanSort)
        {
            var VarEllipse = sender as System.Windows.Shapes.Ellipse;
            Utils.ResourceUtils.SetDynamicResourceKey(VarEllipse, ToolTipProperty, "DragSortTip");
            if (IsStick)
            {
                Utils.ResourceUtils.SetDynamicResourceKey(VarEllipse, ToolTipProperty, "TopDragSortTip");
            }
            else
            {
                Utils.ResourceUtils.SetDynamicResourceKey(VarEllipse, ToolTipProperty, "DragSortTip");
            }
        }

    }
    #endregion
}
}
