/*
 * A window-header strip with a title and three clickable grids (close, add, confirm), each of
 * which raises its own bubbling routed event so a containing view can react without holding a
 * reference to the header. The integer IsValidConfirm property chooses which of the grids are
 * visible, and Title is mirrored into the tbTitle text block. Both are dependency properties whose
 * change callbacks push the value into the named XAML elements, so they work from bindings and
 * styles as well as from code.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using LorroRix.Module;

namespace LorroRix.ViewCtrl
{
    /// <summary>
    /// uHeader.xaml 的交互逻辑
    /// </summary>
    public partial class uHeader : UserControl
    {
        public uHeader()
        {
            // The grids are the named elements from the XAML, so the brushes can only be assigned
            // after InitializeComponent has created them.
            InitializeComponent();

            gridClose.Background = GlobalGdiResources.GetBrush("NClose");
            gridAdd.Background = GlobalGdiResources.GetBrush("NAdd");
            gridConfirm.Background = GlobalGdiResources.GetBrush("NConfirm");
        }
        /// <summary>
        /// The preview (tunnelling) variant fires on press, before child elements can handle the
        /// mouse, so the close event is raised on button-down rather than on release.
        /// </summary>
        private void gridClose_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            RoutedEventArgs routedEventArgs = new RoutedEventArgs(CloseExEvent, this);
            RaiseEvent(routedEventArgs);
        }
        public event RoutedEventHandler CloseEx
        {
            add
            {
                AddHandler(CloseExEvent, value);
            }
            remove
            {
                RemoveHandler(CloseExEvent, value);
            }
        }
        /// <summary>
        /// Bubble routing lets any ancestor, such as the hosting window, attach a handler for this
        /// event.
        /// </summary>
        public static readonly RoutedEvent CloseExEvent = EventManager.RegisterRoutedEvent("CloseExEvent", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventArgs<object>), typeof(uHeader));
        private void gridConfirm_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            RoutedEventArgs routedEventArgs = new RoutedEventArgs(ConfirmEvent, this);
            RaiseEvent(routedEventArgs);
        }
        public event RoutedEventHandler Confirm
        {
            add
            {
                AddHandler(ConfirmEvent, value);
            }
            remove
            {
                RemoveHandler(ConfirmEvent, value);
            }
        }
        public int IsValidConfirm
        {
            get
            {
                return (int)GetValue(IsValidConfirmProperty);
            }
            set
            {
                SetValue(IsValidConfirmProperty, value);
            }
        }
        public static readonly RoutedEvent ConfirmEvent = EventManager.RegisterRoutedEvent("ConfirmEvent", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventArgs<object>), typeof(int));
        public static readonly DependencyProperty IsValidConfirmProperty = DependencyProperty.Register("IsValidConfirm", typeof(int), typeof(uHeader), new PropertyMetadata(new PropertyChangedCallback(IsValidConfirmPropertyChangedCallback)));

        /// <summary>
        /// Runs only when the value actually changes, so the default of 0 does not trigger it and
        /// the initial visibility comes from the XAML.
        /// </summary>
        private static void IsValidConfirmPropertyChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            uHeader buttonUc = sender as uHeader;
            if (null == buttonUc)
            {
                return;
            }
            // Convert.ToInt32 turns the boxed int from e.NewValue back into a number for the
            // switch.
            switch (Convert.ToInt32(e.NewValue))
            {
                // Modes 1 and 2 do not touch gridClose, so it keeps its previous state; for
                // example, going from 3 to 1 leaves the close grid collapsed.
                case 1:
                    buttonUc.gridConfirm.Visibility = Visibility.Visible;
                    buttonUc.gridAdd.Visibility = Visibility.Collapsed;
                    break;
                case 2:
                    buttonUc.gridConfirm.Visibility = Visibility.Collapsed;
                    buttonUc.gridAdd.Visibility = Visibility.Visible;
                    break;
                // Mode 3 hides all three grids, leaving only the title.
                case 3:
                    buttonUc.gridClose.Visibility = Visibility.Collapsed;
                    buttonUc.gridConfirm.Visibility = Visibility.Collapsed;
                    buttonUc.gridAdd.Visibility = Visibility.Collapsed;
                    break;
                // Any unrecognised value is handled like 0: only the close grid is shown.
                case 0:
                default:
                    buttonUc.gridClose.Visibility = Visibility.Visible;
                    buttonUc.gridConfirm.Visibility = Visibility.Collapsed;
                    buttonUc.gridAdd.Visibility = Visibility.Collapsed;
                    break;
            }
        }

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        // Using a DependencyProperty as the backing store for Title.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register("Title", typeof(string), typeof(uHeader),new PropertyMetadata(new PropertyChangedCallback(TitlePropertyChangedCallback)));

        private static void TitlePropertyChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            uHeader tx = sender as uHeader;
            if (null != tx)
            {
                // Formatting with "{0}" turns a null title into an empty string instead of passing
                // null to Text.
                tx.tbTitle.Text = string.Format("{0}", e.NewValue);
            }
        }

        /// <summary>
        /// Raised on press, like the close and confirm grids; the header itself does nothing else
        /// when add is clicked.
        /// </summary>
        private void gridAdd_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            RoutedEventArgs routedEventArgs = new RoutedEventArgs(AddEventEvent, this);
            RaiseEvent(routedEventArgs);
        }
        public event RoutedEventHandler AddEvent
        {
            add
            {
                AddHandler(AddEventEvent, value);
            }
            remove
            {
                RemoveHandler(AddEventEvent, value);
            }
        }
        public static readonly RoutedEvent AddEventEvent = EventManager.RegisterRoutedEvent("AddEventEvent", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventArgs<object>), typeof(int));
    }
}
