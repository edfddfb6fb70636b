/*
 * Code-behind for one archived list item. Hovering shows restore and delete buttons only when the
 * item is unlocked and controls are enabled; moving away always hides them. Double-clicks and
 * button presses are re-raised as bubbling routed events with the item as source, so one handler
 * on a container can serve every item. ContentWidth follows the control's width through
 * INotifyPropertyChanged. The DoneContent and mFontSize callbacks refresh the text block's tooltip
 * and font size.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Shapes;
using System.Windows.Controls;
using System.ComponentModel;
using LorroRix.Utils;
using System.Windows.Media.Animation;

using LorroRix.Module;

using LorroRix.Model;

namespace LorroRix.ViewCtrl
{
    /// <summary>
    /// UListArchiveItem.xaml 的交互逻辑
    /// </summary>
    public partial class uListArchiveItem : System.Windows.Controls.UserControl,INotifyPropertyChanged
    {

        /// <summary>
        /// Defaults to false. When true, hovering shows no buttons and a double-click raises
        /// nothing.
        /// </summary>
        public static readonly DependencyProperty PageLockProperty = DependencyProperty.Register("PageLock", typeof(bool), typeof(uListArchiveItem), new PropertyMetadata(false));
        /// <summary>
        /// Defaults to false, so the buttons stay hidden on hover until this is set to true.
        /// </summary>
        public static readonly DependencyProperty IsShowControlProperty = DependencyProperty.Register("IsShowControl", typeof(bool), typeof(uListArchiveItem), new PropertyMetadata(false));
        /// <summary>
        /// The metadata gives only a callback, so the default value is null.
        /// </summary>
        public static readonly DependencyProperty DoneContentProperty = DependencyProperty.Register(
           "DoneContent", typeof(string), typeof(uListArchiveItem), new PropertyMetadata(DoneContentPropertyChangedCallback));
        /// <summary>
        /// The int default is 0, which the callback treats as no size to apply.
        /// </summary>
        public static readonly DependencyProperty mFontSizeProperty = DependencyProperty.Register(
            "mFontSize", typeof(int), typeof(uListArchiveItem), new PropertyMetadata(mFontSizePropertyChangedCallback));
        public static readonly DependencyProperty mBoardMarginMainProperty = DependencyProperty.Register("mBoardMarginMain", typeof(Thickness), typeof(uListArchiveItem), new PropertyMetadata(new Thickness()));
        public static readonly DependencyProperty mEllipseMarginProperty = DependencyProperty.Register("mEllipseMargin", typeof(Thickness), typeof(uListArchiveItem), new PropertyMetadata(new Thickness()));

        /// <summary>
        /// All three events bubble, so ancestors of the item receive them.
        /// </summary>
        public static readonly RoutedEvent DoubleClickEvent = EventManager.RegisterRoutedEvent(
            "DoubleClick", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventArgs<object>), typeof(uListArchiveItem));

        public static readonly RoutedEvent BtnChangeEvent = EventManager.RegisterRoutedEvent(
           "BtnChange", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventArgs<object>), typeof(uListArchiveItem));

        public static readonly RoutedEvent BtnDeleteEvent = EventManager.RegisterRoutedEvent(
          "BtnDelete", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventArgs<object>), typeof(uListArchiveItem));

        /// <summary>
        /// Backing field for ContentWidth, set from SizeChanged.
        /// </summary>
        private double _ContentWidth;

        /// <summary>
        /// The CLR wrapper lets callers subscribe with += while the handler is stored by the routed
        /// event system.
        /// </summary>
        public event RoutedEventHandler DoubleClickEx
        {
            add { AddHandler(DoubleClickEvent, value); }
            remove { RemoveHandler(DoubleClickEvent, value); }
        }

        public event RoutedEventHandler BtnChangeEx
        {
            add { AddHandler(BtnChangeEvent, value); }
            remove { RemoveHandler(BtnChangeEvent, value); }
        }

        public event RoutedEventHandler BtnDeleteEx
        {
            add { AddHandler(BtnDeleteEvent, value); }
            remove { RemoveHandler(BtnDeleteEvent, value); }
        }

        public uListArchiveItem()
        {
            InitializeComponent();
            btnDel.Background = GlobalGdiResources.GetBrush("Ndel2");
            btnChange.Background = GlobalGdiResources.GetBrush("tipBack");
            ResourceUtils.SetDynamicResourceKey(btnChange, ToolTipProperty, "RestoreTodoTip");
            ResourceUtils.SetDynamicResourceKey(btnDel, ToolTipProperty, "DeleteTodoTip");
        }
        private void uListArchiveItem_MouseEnter(object sender, MouseEventArgs e)
        {
            if (!PageLock && IsShowControl)
            {
                btnDel.Visibility = Visibility.Visible;
                btnChange.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Hides both buttons whatever PageLock and IsShowControl hold.
        /// </summary>
        private void uListArchiveItem_MouseLeave(object sender, MouseEventArgs e)
        {
            btnDel.Visibility = Visibility.Collapsed;
            btnChange.Visibility = Visibility.Collapsed;
        }

        private void uListArchiveItem_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // A width of 0 is skipped, so ContentWidth keeps its last value.
            if (e.NewSize.Width > 0)
            {
                // Reserves 18 units: a width of 200 gives 182, while a width of 10 gives -8, which
                // is clamped to 0.
                double value = e.NewSize.Width-18;
                ContentWidth = value<0? 0: value;
            }
        }

        public double ContentWidth
        {
            get => _ContentWidth;
            set
            {
                // Notifies on every set, even when the value has not changed.
                _ContentWidth = value;
                RaisePropertyChanged("ContentWidth");
            }
        }

        public bool PageLock
        {
            get { return (bool)GetValue(PageLockProperty); }
            set
            {
                SetValue(PageLockProperty, value);
            }
        }

        public bool IsShowControl
        {
            get { return (bool)GetValue(IsShowControlProperty); }
            set
            {
                SetValue(IsShowControlProperty, value);
            }
        }

        public string DoneContent
        {
            get => (string)GetValue(DoneContentProperty);
            set => SetValue(DoneContentProperty, value);
        }
        private static void DoneContentPropertyChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // The new text value itself is not read. The tooltip is rebuilt from the item's
            // DataContext. If that is not a ModelList, the tooltip stays as it was.
            if (sender is uListArchiveItem itemControl)
            {
                if (itemControl.DataContext is ModelList model)
                {
                    itemControl.TbContentDone.ToolTip = Common.CMethod.GetTipByList(model, "");
                }
            }
        }

        public int mFontSize
        {
            get => (int)GetValue(mFontSizeProperty);
            set => SetValue(mFontSizeProperty, value);
        }
        private static void mFontSizePropertyChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (sender is uListArchiveItem itemControl)
            {
                // A zero or negative value is ignored and leaves the current font size in place.
                if ((int)e.NewValue > 0)
                {
                    itemControl.TbContentDone.FontSize = (int)e.NewValue;
                }
            }
        }

        public Thickness mBoardMarginMain
        {
            get { return (Thickness)GetValue(mBoardMarginMainProperty); }
            set { SetValue(mBoardMarginMainProperty, value); }
        }

        public Thickness mEllipseMargin
        {
            get { return (Thickness)GetValue(mEllipseMarginProperty); }
            set { SetValue(mEllipseMarginProperty, value); }
        }

        private void uListArchiveItem_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // A locked page swallows the double-click, so no DoubleClick event is raised.
            if (PageLock)
            {
                return;
            }
            RoutedEventArgs newEventArgs = new RoutedEventArgs(uListArchiveItem.DoubleClickEvent, this);
            RaiseEvent(newEventArgs);
        }
        /// <summary>
        /// Both buttons share this handler, and the sender decides which event is raised.
        /// PreviewMouseDown runs for any mouse button, on press and not on release.
        /// </summary>
        private void btnOperateHandle_PreviewMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (sender == btnChange)
            {
                RoutedEventArgs newEventArgs = new RoutedEventArgs(uListArchiveItem.BtnChangeEvent, this);
                RaiseEvent(newEventArgs);
            }
            else if (sender == btnDel)
            {
                RoutedEventArgs newEventArgs = new RoutedEventArgs(uListArchiveItem.BtnDeleteEvent, this);
                RaiseEvent(newEventArgs);
            }
        }
        private void EllipsePoint_MouseEnter(object sender, MouseEventArgs e)
        {
            // The tooltip resource key is set on every hover of the drag-sort dot.
            ResourceUtils.SetDynamicResourceKey(sender as Ellipse, ToolTipProperty, "CompleteDragSortTip");
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged for bindings; ContentWidth is the property here that calls it.
        /// </summary>
        public void RaisePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
