/*
 * Renders one to-do entry and exposes its look through dependency properties, most of them plain
 * storage for bindings. Only IsStick and mFontSize have callbacks, which push values into the
 * ellipse and the text block. Hovering shows the delete and detail buttons unless PageLock is
 * true, and leaving hides them again. Pressing either button raises a bubbling routed event
 * (BtnDeleteEx or BtnDetaiEx) with this control as source, so the owner decides what happens.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace LorroRix.ViewCtrl
{
    public partial class uCalendarTodoItem : UserControl
    {
        /// <summary>
        /// Button icons come from the shared brush cache, while tooltips are attached by resource
        /// key rather than as fixed text.
        /// </summary>
        public uCalendarTodoItem()
        {
            InitializeComponent();
            this.btnDel.Background = Module.GlobalGdiResources.GetBrush("Ndel2");
            this.btnDetail.Background = Module.GlobalGdiResources.GetBrush("NTag");
            Utils.ResourceUtils.SetDynamicResourceKey(this.btnDel, ToolTipProperty, "DeleteTodoTip");
            Utils.ResourceUtils.SetDynamicResourceKey(this.btnDetail, ToolTipProperty, "TodoDetailTip");
        }
        private void uCalendarTodoItem_MouseEnter(object sender, MouseEventArgs e)
        {
            // PageLock is read at each enter, so a change takes effect on the next hover. While it
            // is true the buttons stay collapsed.
            if (!this.PageLock)
            {
                this.btnDel.Visibility = Visibility.Visible;
                this.btnDetail.Visibility = Visibility.Visible;
            }
        }

        private void uCalendarTodoItem_MouseLeave(object sender, MouseEventArgs e)
        {
            // Leaving collapses both buttons no matter what PageLock is.
            this.btnDel.Visibility = Visibility.Collapsed;
            this.btnDetail.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Senders are matched by element reference, and any other sender is ignored. The event is
        /// not marked handled, so the press continues to route after the routed event is raised.
        /// </summary>
        private void btnOperateHandle_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (sender == this.btnDetail)
            {
                var ev = new RoutedEventArgs(BtnDetailEvent, this);
                RaiseEvent(ev);
            }
            else if (sender == this.btnDel)
            {
                var ev = new RoutedEventArgs(BtnDeleteEvent, this);
                RaiseEvent(ev);
            }
        }

        #region Custom Properties
        /// <summary>
        /// 是否处于只浏览模式下
        /// </summary>
        public bool PageLock
        {
            // It defaults to false, which means hovering shows the buttons until something sets
            // it.
            get { return (bool)GetValue(PageLockProperty); }
            set { SetValue(PageLockProperty, value); }
        }

        /// <summary>
        /// 简答内容
        /// </summary>
        public string TodoContent
        {
            // It defaults to null and has no callback, so it is pure storage for whatever binds to
            // it.
            get { return (string)GetValue(TodoContentProperty); }
            set { SetValue(TodoContentProperty, value); }
        }
        /// <summary>
        /// 是否优先显示，是否为置顶显示
        /// </summary>
        public bool IsStick
        {
            get { return (bool)GetValue(IsStickProperty); }
            set { SetValue(IsStickProperty, value); }
        }
        /// <summary>
        /// The callback runs only when the value changes. An item left at the default of false
        /// never reaches the false branch, so the ellipse keeps whatever fill it already had.
        /// </summary>
        private static void IsStickPropertyChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var myUserControl = sender as uCalendarTodoItem;
            if (myUserControl != null)
            {
                if ((bool)e.NewValue)
                {
                    // A stuck item gets a fixed brush built from RGB 255, 204, 0, and a new brush
                    // is created on each switch to true.
                    myUserControl.ellipseTag.Fill = new SolidColorBrush(Color.FromRgb(255, 204, 0));
                }
                else
                {
                    // The un-stuck fill copies mFontColor as it is at this moment, which is null
                    // if it was never set. A later change to mFontColor does not repaint the
                    // ellipse.
                    myUserControl.ellipseTag.Fill = myUserControl.mFontColor;
                }
            }
        }
        /// <summary>
        /// 设置字体颜色
        /// </summary>
        public Brush mFontColor
        {
            set { SetValue(mFontColorProperty, value); }
            get { return (Brush)GetValue(mFontColorProperty); }
        }
        /// <summary>
        /// 字体大小
        /// </summary>
        public int mFontSize
        {
            get { return (int)GetValue(mFontSizeProperty); }
            set { SetValue(mFontSizeProperty, value); }
        }
        /// <summary>
        /// Values of zero or less are ignored. For example, 14 sets the text size to 14, while 0,
        /// which is also the default, leaves the size as it was.
        /// </summary>
        private static void mFontSizePropertyChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var myUserControl = sender as uCalendarTodoItem;
            if (myUserControl != null)
            {
                var size = (int)e.NewValue;
                if (size > 0)
                {
                    myUserControl.TbContent.FontSize = size;
                }
            }
        }
        /// <summary>
        /// 显示容器边距
        /// </summary>
        public Thickness mBoardMarginMain
        {
            get { return (Thickness)GetValue(mBoardMarginMainProperty); }
            set { SetValue(mBoardMarginMainProperty, value); }
        }
        /// <summary>
        /// 设置显示标记的边距
        /// </summary>
        public Thickness mEllipseMargin
        {
            get { return (Thickness)GetValue(mEllipseMarginProperty); }
            set { SetValue(mEllipseMarginProperty, value); }
        }
        /// <summary>
        /// Each PropertyMetadata() below registers without a default, so the value is the type's
        /// default: false, null, 0 or a zero Thickness.
        /// </summary>
        public static readonly DependencyProperty PageLockProperty = DependencyProperty.Register(
            nameof(PageLock),
            typeof(bool),
            typeof(uCalendarTodoItem),
            new PropertyMetadata()
        );
        public static readonly DependencyProperty TodoContentProperty = DependencyProperty.Register(
            nameof(TodoContent),
            typeof(string),
            typeof(uCalendarTodoItem),
            new PropertyMetadata()
        );
        public static readonly DependencyProperty IsStickProperty = DependencyProperty.Register(
            nameof(IsStick),
            typeof(bool),
            typeof(uCalendarTodoItem),
            new PropertyMetadata(IsStickPropertyChangedCallback)
        );
        public static readonly DependencyProperty mFontColorProperty = DependencyProperty.Register(
            nameof(mFontColor),
            typeof(Brush),
            typeof(uCalendarTodoItem),
            new PropertyMetadata()
        );
        public static readonly DependencyProperty mFontSizeProperty = DependencyProperty.Register(
            nameof(mFontSize),
            typeof(int),
            typeof(uCalendarTodoItem),
            new PropertyMetadata(mFontSizePropertyChangedCallback)
        );
        public static readonly DependencyProperty mBoardMarginMainProperty = DependencyProperty.Register(
            nameof(mBoardMarginMain),
            typeof(Thickness),
            typeof(uCalendarTodoItem),
            new PropertyMetadata()
        );
        public static readonly DependencyProperty mEllipseMarginProperty = DependencyProperty.Register(
            nameof(mEllipseMargin),
            typeof(Thickness),
            typeof(uCalendarTodoItem),
            new PropertyMetadata()
        );
        /// <summary>
        /// The registered name "BtnDelete" differs from the CLR event name BtnDeleteEx. Handlers
        /// added through the CLR event go to BtnDeleteEvent.
        /// </summary>
        public static readonly RoutedEvent BtnDeleteEvent = EventManager.RegisterRoutedEvent(
           "BtnDelete", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventArgs<object>), typeof(uCalendarTodoItem));
        public event RoutedEventHandler BtnDeleteEx
        {
            add { AddHandler(BtnDeleteEvent, value); }
            remove { RemoveHandler(BtnDeleteEvent, value); }
        }
        /// <summary>
        /// It is registered under the name "BtnDetai" and exposed as BtnDetaiEx; both names are
        /// used exactly as they stand.
        /// </summary>
        public static readonly RoutedEvent BtnDetailEvent = EventManager.RegisterRoutedEvent(
           "BtnDetai", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventArgs<object>), typeof(uCalendarTodoItem));
        public event RoutedEventHandler BtnDetaiEx
        {
            add { AddHandler(BtnDetailEvent, value); }
            remove { RemoveHandler(BtnDetailEvent, value); }
        }
        #endregion
    }
}
