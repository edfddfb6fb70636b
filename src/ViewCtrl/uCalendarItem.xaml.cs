/*
 * Shows one calendar row from a ModelCalendar: a new value arriving through ItemDataProperty is
 * copied into the CLR ItemData property, which raises PropertyChanged, and InitData then paints
 * the name, the border and the sync badge. Rows whose calendar_id is null or empty never show the
 * edit or delete buttons: InitData collapses them and the mouse-enter handler reveals them only
 * when an id is present. Clicking the name or either button raises the bubbling Edit or Delete
 * routed event with this control as source, so a parent can read ItemData from the sender.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using LorroRix.Common;
using LorroRix.Model;

namespace LorroRix.ViewCtrl
{
    public partial class uCalendarItem : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Icons come from the shared brush cache and tooltips from the resource lookup, each
        /// fetched once per instance.
        /// </summary>
        public uCalendarItem()
        {
            InitializeComponent();
            GridCalendar.Background = Module.GlobalGdiResources.GetBrush("calendar");
            GridDelete .Background = Module.GlobalGdiResources.GetBrush("Ndel2");
            GridEdit.Background = Module.GlobalGdiResources.GetBrush("NEdit");
            GridDelete.ToolTip = Utils.ResourceUtils.GetResource("ButtonDeleteCaldendarTip");
            GridEdit.ToolTip = Utils.ResourceUtils.GetResource("ButtonEditCaldendarTip");
        }
        /// <summary>
        /// Backing field for ItemData; it stays null until a value is assigned.
        /// </summary>
        private ModelCalendar _ItemData;
        /// <summary>
        /// The CLR property does not go through GetValue/SetValue, so assigning it in code only
        /// stores the value and raises PropertyChanged. InitData runs only when the value comes
        /// through ItemDataProperty, such as a binding or SetValue.
        /// </summary>
        public ModelCalendar ItemData
        {
            get { return _ItemData; }
            set
            {
                _ItemData = value;
                RaisePropertyChanged("ItemData");
            }
        }
        /// <summary>
        /// No default value is given, so it starts as null. The callback runs only when the value
        /// changes, so setting the same ModelCalendar again does not repaint the row.
        /// </summary>
        public static readonly DependencyProperty ItemDataProperty = DependencyProperty.Register(
           "ItemData",
           typeof(ModelCalendar),
           typeof(uCalendarItem),
           new PropertyMetadata(ItemDataPropertyChangedCallback)
       );
        private static void ItemDataPropertyChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var myUserControl = sender as uCalendarItem;
            if (myUserControl != null)
            {
                // The value is mirrored into the CLR property first because InitData reads
                // ItemData rather than the event argument.
                myUserControl.ItemData = (ModelCalendar)e.NewValue;
                myUserControl.InitData();
            }
        }
        /// <summary>
        /// A null ItemData returns at once and leaves the previous visuals in place. This method
        /// only ever collapses the buttons and never shows them; showing them is left to the hover
        /// handler.
        /// </summary>
        public void InitData()
        {
            if (ItemData == null)
            {
                return;
            }
            if (string.IsNullOrEmpty(ItemData.calendar_id))
            {
                GridEdit.Visibility = Visibility.Collapsed;
                GridDelete.Visibility = Visibility.Collapsed;
            }
            // A list_index of 1 gets a one-unit top edge as well as the bottom edge. Every other
            // value, including 0, gets only the bottom edge.
            if (ItemData.list_index == 1)
            {
                BdBoardItem.BorderThickness = new Thickness(0, 1, 0, 1);
            }
            else
            {
                BdBoardItem.BorderThickness = new Thickness(0, 0, 0, 1);
            }
            TbCalendarName.Text = ItemData.calendar_name;
            // The badge has three outcomes: state 1 shows the success text plus a time tooltip,
            // state 3 shows the syncing text with the same brush as state 1, and every other
            // value, including 0, falls through to the unsuccessful text and brush.
            if (ItemData.sync_state == 1)//已连接
            {
                BdSyncStatus.Background = ColorHelper.GetBrush("#47EF51");
                TbSyncStatus.Text = Utils.ResourceUtils.GetResource("SyncSuccessText");

                // The tooltip is set only when a modification time exists. It uses a 24-hour clock
                // with minute precision, and seconds are dropped.
                if (ItemData.modify_timeEx.HasValue)
                {
                    if (ItemData.modify_timeEx.HasValue)
                    {
                        BdSyncStatus.ToolTip = Utils.ResourceUtils.GetResource("SyncTimeText") + ItemData.modify_timeEx.Value.ToString("yyyy-MM-dd HH:mm");
                        TbSyncStatus.ToolTip = Utils.ResourceUtils.GetResource("SyncTimeText") + ItemData.modify_timeEx.Value.ToString("yyyy-MM-dd HH:mm");
                    }
                }
            }
            else if (ItemData.sync_state == 3)//连接中
            {
                BdSyncStatus.Background = ColorHelper.GetBrush("#47EF51");
                TbSyncStatus.Text = Utils.ResourceUtils.GetResource("SyncingText");
            }
            else
            {
                BdSyncStatus.Background = ColorHelper.GetBrush("#FF5050");
                TbSyncStatus.Text = Utils.ResourceUtils.GetResource("SyncUnSuccessText");
            }
        }

        private void Grid_MouseEnter(object sender, MouseEventArgs e)
        {
            // The null check here covers a hover before any data arrives; rows without an id keep
            // their buttons hidden.
            if (ItemData != null && !string.IsNullOrEmpty(ItemData.calendar_id))
            {
                GridEdit.Visibility = Visibility.Visible;
                GridDelete.Visibility = Visibility.Visible;
            }
        }

        private void Grid_MouseLeave(object sender, MouseEventArgs e)
        {
            // Leaving always collapses both buttons, so they are visible only while the pointer is
            // over the row.
            GridEdit.Visibility = Visibility.Collapsed;
            GridDelete.Visibility = Visibility.Collapsed;
        }

        private void NameHandle_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Rows without a calendar_id ignore the click; otherwise the same Edit event fires as
            // from the edit button.
            if (string.IsNullOrEmpty(ItemData.calendar_id))
            {
                return;
            }
            var ev = new RoutedEventArgs(EditEvent, this);
            RaiseEvent(ev);
        }

        private void BtnOperateHandle_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // The action is chosen by the sender Grid's Name: "GridDelete" raises Delete, and any
            // other grid wired to this handler raises Edit.
            if ((sender as Grid).Name == "GridDelete")
            {
                var ev = new RoutedEventArgs(DeleteEvent, this);
                RaiseEvent(ev);
            }
            else
            {
                var ev = new RoutedEventArgs(EditEvent, this);
                RaiseEvent(ev);
            }
        }

        /// <summary>
        /// Because the event bubbles, any ancestor can handle it, and the event's source is this
        /// control.
        /// </summary>
        public static readonly RoutedEvent DeleteEvent = EventManager.RegisterRoutedEvent(
           "DeleteEvent", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventArgs<object>), typeof(uCalendarItem));
        public event RoutedEventHandler Delete
        {
            add { AddHandler(DeleteEvent, value); }
            remove { RemoveHandler(DeleteEvent, value); }
        }

        public static readonly RoutedEvent EditEvent = EventManager.RegisterRoutedEvent(
           "EditEvent", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventArgs<object>), typeof(uCalendarItem));
        public event RoutedEventHandler Edit
        {
            add { AddHandler(EditEvent, value); }
            remove { RemoveHandler(EditEvent, value); }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Only the ItemData setter calls this, and nothing is raised when there are no
        /// subscribers.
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
