/*
 * Shows the user's calendars that are not marked deleted as a list, and lets each one be edited or
 * deleted, or a new one added. On load, the list is built from the shared calendar collection in
 * application state, and then a background calendar sync is started. If a sync is already running,
 * a background task instead waits for it to finish, for at most about 60 seconds, and then
 * rebuilds the list on the UI thread. Deleting marks the calendar as deleted, hands it to the
 * calendar data module, refreshes the calendar filter and plugin schedule, and rebuilds the list.
 * Unloading drops bindings, brushes, the item source and both lifetime handlers.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using Panuon.WPF.UI;
using LorroRix.Base;
using LorroRix.Common;
using LorroRix.Model;
using LorroRix.Module;
using LorroRix.Utils;
using LorroRix.ViewCtrl;
using ButtonShape = Panuon.WPF.UI.ButtonShape;

namespace LorroRix.View.Controls
{
    /// <summary>
    /// CalendarManagementListView.xaml 的交互逻辑
    /// </summary>
    public partial class CalendarManagementListView : BaseControl
    {
        /// <summary>
        /// Rows bound to listViewToDo. InitData clears and refills this same instance rather than
        /// replacing it, so every refresh rebuilds it from the shared calendar data.
        /// </summary>
        private SortableObservableCollection<ModelCalendarList> listBingLocalCalendar = new SortableObservableCollection<ModelCalendarList>();
        
        public CalendarManagementListView()
        {
            InitializeComponent();
            TbCalendarSetting.Text = ResourceUtils.GetResource("CalendarManagement");

            AddGrid.Background = GlobalGdiResources.GetBrush("NAddWhite");
            TbAddBtn.Text = ResourceUtils.GetResource("ButtonAddThirdCalendarText");

            TbComment.Text = ResourceUtils.GetResource("CalendarSyncComment1");
            TbComment1.Text = ResourceUtils.GetResource("CalendarSyncComment2");
            TbComment2.Text = ResourceUtils.GetResource("CalendarSyncComment3");
            TbComment3.Text = ResourceUtils.GetResource("CalendarSyncComment4");

            // CState.sysArea decides whether the help area is shown. Only the visible case gets a
            // brush.
            if (CState.sysArea)
            {
                GridHelp.Visibility = Visibility.Visible;
                GridHelp.Background = GlobalGdiResources.GetBrush("help");
            }
            else
            {
                GridHelp.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// 窗口载入时调用.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void CalendarSetting_Loaded(object sender, RoutedEventArgs e)
        {
            // 载入本地及远程数据
            InitData();
            
            // Any exception from checking the busy flag or starting the sync is swallowed, so the
            // list InitData has already filled stays on screen.
            try
            {
                // 异步同步日历数据
                if (!CState.syncServerData.backWork.IsBusy)
                {
                    // This path only starts the sync. The list is not rebuilt here when the sync
                    // completes.
                    Task.Run((() => { CState.asyncApp.asyncCalendar.SyncCalendarData(); }));
                }
                else
                {
                    Task.Run(async () =>
                    {
                        // The loop gives up after 120 × 500 ms = 60 s. InitData then runs even if
                        // the sync is still busy.
                        int retry = 0;
                        // 最长等待 120 次，每次 500ms，防止无限循环
                        while (CState.syncServerData.backWork.IsBusy && retry < 120)
                        {
                            await Task.Delay(500);
                            retry++;
                        }

                        // 在 UI 线程刷新数据
                        Dispatcher.Invoke(InitData);
                    });
                }
            }catch(Exception){}
        }

        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            BindingOperations.ClearAllBindings(this);
            ReleaseResources();
            
            // With both handlers removed, loading this same instance again will neither rebuild
            // the list nor start a sync.
            Loaded -= CalendarSetting_Loaded;
            Unloaded -= Window_Unloaded;
            
            GC.SuppressFinalize(this);
        }

        private void ReleaseResources()
        {
            // 释放笔刷资源
            AddGrid.Background = null;
            GridHelp.Background = null;

            // 清空列表数据
            listViewToDo.ItemsSource = null;
        }

        /// <summary>
        /// 初始加载数据
        /// </summary>
        public void InitData()
        {
            // Clearing first stops repeated calls (on load, after a delete, after waiting for a
            // sync) from duplicating rows.
            listBingLocalCalendar.Clear();

            // Calendars whose state is Delete are dropped. The rest are ordered oldest first by
            // create_timeEx.
            SortableObservableCollection<ModelCalendar> list1 = new SortableObservableCollection<ModelCalendar>(CState.appData.listBingObsCalendar
                .Where(item => item.state != (int)ECalendarState.Delete)
                .OrderBy(item => item.create_timeEx)
                .ToList());
            // 添加第三方日历数据
            if (list1.Count > 0)
            {
                foreach (var calendarItem in list1)
                {
                    ModelCalendarList modelCalendarlist = new ModelCalendarList();
                    // Every row gets list_index 2, and the first is then set to 1, so three
                    // calendars come out as 1, 2, 2. The objects changed are the same ones held in
                    // CState.appData.listBingObsCalendar.
                    calendarItem.list_index = 2;
                    modelCalendarlist.calendarItem = calendarItem;
                    listBingLocalCalendar.Add(modelCalendarlist);
                }
                // Index 0 is only read inside the Count > 0 check, so an empty list leaves no rows
                // and touches nothing.
                listBingLocalCalendar[0].calendarItem.list_index = 1;
            }
            // Setting ItemsSource to null before reassigning the same collection makes the
            // ListView read it again. Off the UI thread, the same two steps are run through the
            // Dispatcher.
            if (this.Dispatcher.CheckAccess())
            {
                listViewToDo.ItemsSource = null;
                listViewToDo.ItemsSource = listBingLocalCalendar;
            }
            else
            {
                this.Dispatcher.Invoke(() =>
                {
                    listViewToDo.ItemsSource = null;
                    listViewToDo.ItemsSource = listBingLocalCalendar;
                });
            }
        }

        private void Help_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var url = "https://help.example/calendar-sync-guide/";
            // UseShellExecute lets the shell open the address with its default handler instead of
            // treating it as an executable.
            ProcessStartInfo psi = new ProcessStartInfo
            {
                FileName = url,
                UseShellExecute = true
            };
            Process.Start(psi);
        }

        /// <summary>
        /// Adds the BD_ preview mouse left button down.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="MouseButtonEventArgs"/> instance containing the event data.</param>
        private void AddBd_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Opens the platform picker, from which a new third-party calendar is added.
            CState.windowControl.ShowCalendarManagementView();
        }

        #region CalendarItem操作事件（删除）

        /// <summary>
        /// Deletes the click event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void DeleteClickEvent(object sender, RoutedEventArgs e)
        {
            // 当前是否开启删除二次确认框
            if(CState.appData.appSystemData.IsDeleteConfirm())
            {
                // The delete only goes ahead when the dialog returns true. Cancelling or closing
                // it (false or null) leaves the calendar untouched.
                WinMessage msgWin = new WinMessage();
                msgWin.ShowMessage(ResourceUtils.GetResource("DeleteCalendarTip"), ResourceUtils.GetResource("CalendarDeleteMsg"), ResourceUtils.GetResource("ButtonCancelText"), ResourceUtils.GetResource("ButtonConfirmText"));
                var result = msgWin.ShowDialog();
                if (result ?? false)
                {
                    // Only a uCalendarItem sender with non-null ItemData is acted on. Any other
                    // sender is ignored.
                    if(sender is uCalendarItem uCalendarItem)
                    {
                        var calendarItem = uCalendarItem.ItemData;
                        if (calendarItem is not null)
                        {
                            // The state is set to Delete before the call to DeleteCalendar.
                            // InitData then filters the calendar out, so its row disappears.
                            calendarItem.state = (int)ECalendarState.Delete;
                            CState.appData.appCalendarData.DeleteCalendar(calendarItem);
                            CState.windowControl.UpdateWinCalenderFilter(false);
                            CState.windowControl.RefreshPluginScheduleData();
                            InitData();
                        }
                    }
                }
            }
            else
            {
                // Same steps as the confirmed branch, without the dialog.
                if (sender is uCalendarItem uCalendarItem)
                {
                    var calendarItem = uCalendarItem.ItemData;
                    if (calendarItem is not null)
                    {
                        calendarItem.state = (int)ECalendarState.Delete;
                        CState.appData.appCalendarData.DeleteCalendar(calendarItem);
                        CState.windowControl.UpdateWinCalenderFilter(false);
                        CState.windowControl.RefreshPluginScheduleData();
                        InitData();
                    }
                }
            }
        }
        #endregion

        #region CalendarItem事件
        /// <summary>
        /// Edits the click event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void EditClickEvent(object sender, RoutedEventArgs e)
        {
            if (sender is uCalendarItem uCalendarItem)
            {
                var calendarItem = uCalendarItem.ItemData;
                if (calendarItem is not null)
                {
                    // The calendar's type is passed with the item so the form view receives both.
                    CState.windowControl.ShowCalendarFormView(calendarItem.type, calendarItem);
                }
            }
        }
        #endregion
    }
}
