/*
 * A WPF row control for one finished to-do in an archive list. It shows restore and delete buttons
 * while the mouse is over it, and fills its tooltip from the ModelArchive in its DataContext.
 * Double-click, restore and delete are raised as bubbling routed events, so an ancestor such as
 * the hosting list can handle every row in one place. PageLock suppresses the hover buttons and
 * the double-click event.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using LorroRix.Common;
using LorroRix.Model;
using LorroRix.Module;
using LorroRix.Utils;

namespace LorroRix.ViewCtrl
{
    /// <summary>
    /// A finished to-do in the archive widget, the list counterpart of uMemoDoneItem: double-click
    /// or the restore button raises a recover, the delete button a delete.
    /// </summary>
    public partial class uListDoneItem : UserControl
    {
        /// <summary>
        /// Bubble routing lets an ancestor handle the event for all rows. Each raise passes this
        /// row as the source, so the handler can read the row's DataContext to find the item.
        /// </summary>
        public static readonly RoutedEvent DoubleClickEvent = EventManager.RegisterRoutedEvent(
            "DoubleClick", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(uListDoneItem));

        public static readonly RoutedEvent BtnChangeEvent = EventManager.RegisterRoutedEvent(
            "BtnChange", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(uListDoneItem));

        public static readonly RoutedEvent BtnDeleteEvent = EventManager.RegisterRoutedEvent(
            "BtnDelete", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(uListDoneItem));

        /// <summary>
        /// The CLR wrappers let XAML attach handlers by attribute. Add and remove go through the
        /// routed-event system rather than a delegate field.
        /// </summary>
        public event RoutedEventHandler DoubleClick
        {
            add { AddHandler(DoubleClickEvent, value); }
            remove { RemoveHandler(DoubleClickEvent, value); }
        }

        public event RoutedEventHandler BtnChange
        {
            add { AddHandler(BtnChangeEvent, value); }
            remove { RemoveHandler(BtnChangeEvent, value); }
        }

        public event RoutedEventHandler BtnDelete
        {
            add { AddHandler(BtnDeleteEvent, value); }
            remove { RemoveHandler(BtnDeleteEvent, value); }
        }

        /// <summary>
        /// Defaults to false. While it is true, hovering shows no buttons and a double-click raises
        /// nothing.
        /// </summary>
        public static readonly DependencyProperty PageLockProperty = DependencyProperty.Register("PageLock", typeof(bool), typeof(uListDoneItem), new PropertyMetadata(false));

        public bool PageLock
        {
            get { return (bool)GetValue(PageLockProperty); }
            set { SetValue(PageLockProperty, value); }
        }

        public uListDoneItem()
        {
            InitializeComponent();
            btnDel.Background = GlobalGdiResources.GetBrush("Ndel2");
            btnChange.Background = GlobalGdiResources.GetBrush("tipBack");
            // Tooltip text is looked up by resource key through ResourceUtils rather than set as a
            // literal string.
            ResourceUtils.SetDynamicResourceKey(btnChange, ToolTipProperty, "RestoreTodoTip");
            ResourceUtils.SetDynamicResourceKey(btnDel, ToolTipProperty, "DeleteTodoTip");
        }

        private void uListDoneItem_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The tooltip describes the archived to-do; memo archives are shown by uMemoDoneItem.
            if (DataContext is ModelArchive archive && archive.modelList != null)
            {
                // The tip is rebuilt on every DataContext change, so a reused row never keeps the
                // previous item's tip. A context that is not an archive, or has no to-do model,
                // clears it.
                TbContentDone.ToolTip = CMethod.GetTipByList(archive.modelList, "");
            }
            else
            {
                TbContentDone.ToolTip = null;
            }
        }

        private void uListDoneItem_MouseEnter(object sender, MouseEventArgs e)
        {
            // A locked widget shows no restore or delete.
            if (PageLock) return;
            btnDel.Visibility = Visibility.Visible;
            btnChange.Visibility = Visibility.Visible;
        }

        private void uListDoneItem_MouseLeave(object sender, MouseEventArgs e)
        {
            // Hidden rather than Collapsed keeps the buttons' layout space, so the row does not
            // reflow as the mouse enters and leaves.
            btnDel.Visibility = Visibility.Hidden;
            btnChange.Visibility = Visibility.Hidden;
        }

        private void uListDoneItem_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (PageLock) return;
            RaiseEvent(new RoutedEventArgs(DoubleClickEvent, this));
        }

        /// <summary>
        /// One handler serves both buttons, told apart by sender. The tunnelling PreviewMouseDown
        /// reacts on press, for any mouse button, before the button's own click handling.
        /// </summary>
        private void btnOperateHandle_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (sender == btnChange)
            {
                RaiseEvent(new RoutedEventArgs(BtnChangeEvent, this));
            }
            else if (sender == btnDel)
            {
                RaiseEvent(new RoutedEventArgs(BtnDeleteEvent, this));
            }
        }
    }
}
