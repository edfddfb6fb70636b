/*
 * A WPF user control that shows the countdown list: active items that have a target date, with
 * pinned ones first, followed by the other items and, when the board setting asks for it, up to
 * three coming holidays, all sorted by date. InitOrRefreshData rebuilds the one bound collection
 * from CState.appData on the UI thread. Nearly every handler falls back to that rebuild when a row
 * no longer matches the shared store or an operation throws. Row events for done, edit, pin,
 * detail and delete write through CState.appData.appListData and then ask CState.windowControl to
 * refresh other views, without editing the bound collection directly. ModelPlugin settings drive
 * MainGrid's fonts and margins.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using LorroRix.Base;
using LorroRix.Common;
using LorroRix.EventArg;
using LorroRix.Helper;
using LorroRix.Model;
using LorroRix.Module;
using LorroRix.Utils;
using LorroRix.ViewCtrl;

namespace LorroRix.View.Plugin
{
    public partial class CountdownWidget : UserControl
    {
        /// <summary>
        /// Holds the plugin's display settings (font size, font colour, layout) and its pluginId,
        /// which ShowWinMainItem uses to find the host window. It is replaced whenever
        /// InitOrRefreshPageSetting gets a non-null argument.
        /// </summary>
        ModelPlugin modelPlugin;
        /// <summary>
        /// The one collection bound to listViewToDo. InitOrRefreshData clears and refills this same
        /// instance instead of creating a new one, and RefreshLanguage reads it back through
        /// ItemsSource.
        /// </summary>
        SortableObservableCollection<ModelList> listBingObs = new SortableObservableCollection<ModelList>();
        /// <summary>
        /// When true, double-click completion and click-to-add on empty space are ignored.
        /// UpdatePageLock also copies the value to MainGrid.
        /// </summary>
        bool pageLock = false;

        /// <summary>
        /// Allows at most one detail window at a time: ShowWinMainItem closes any previous one, and
        /// the window's Closed handler sets this back to null.
        /// </summary>
        public WinMainItem winMainItem = null;
        /// <summary>
        /// Countdown board settings, fetched again on every data refresh. Only DisplayHoliday is
        /// read here.
        /// </summary>
        ModelBoardSetting boardSetting;

        #region 页面构造和刷新

        /// <summary>
        /// InitializeComponent must run first because both init calls write to MainGrid and
        /// listViewToDo. Page settings are applied before the data is loaded, and the control area
        /// is shown last.
        /// </summary>
        public CountdownWidget(ModelPlugin param)
        {
            InitializeComponent();

            this.modelPlugin = param;
            InitOrRefreshPageSetting(null);
            InitOrRefreshData();

            MainGrid.IsShowControl = true;
        }

        /// <summary>
        /// Stores the lock for this control's own handlers and passes the same value to MainGrid.
        /// </summary>
        public void UpdatePageLock(bool pageLock)
        {
            this.pageLock = pageLock;
            MainGrid.pageLock = pageLock;
        }

        /// <summary>
        /// The constructor calls this with null to reuse the stored settings; callers can pass new
        /// settings to replace them first. Layout 0 gets the wider margins (top 16, bottoms 18 and
        /// 24), and any other layout value gets the tighter set.
        /// </summary>
        public void InitOrRefreshPageSetting(ModelPlugin param = null)
        {
            if (param != null)
            {
                modelPlugin = param;
            }

            MainGrid.mFontSize = modelPlugin.FontSize;
            SettingEllipseMargin();
            MainGrid.mFontColor = new SolidColorBrush(modelPlugin.FontColor);
            if (modelPlugin.Layout == 0)
            {
                MainGrid.mBoardMarginMain = new Thickness(24, 16, 24, 0);
                MainGrid.mBoardMarginSub = new Thickness(0, 0, 0, 18);
                MainGrid.mBoardMarginSubTwo = new Thickness(0, 0, 0, 24);
            }
            else
            {
                MainGrid.mBoardMarginMain = new Thickness(20, 4, 20, 0);
                MainGrid.mBoardMarginSub = new Thickness(0, 0, 0, 8);
                MainGrid.mBoardMarginSubTwo = new Thickness(0, 0, 0, 20);
            }
        }

        /// <summary>
        /// Maps font size to the ellipse's top margin: 14 gives 5, 15 and 16 give 6, 17 and 18 give
        /// 8, 19 and 20 give 9. Any other size matches no case, so the margin already on MainGrid
        /// stays as it was.
        /// </summary>
        private void SettingEllipseMargin()
        {
            switch(modelPlugin.FontSize)
            {
                case 14:
                    MainGrid.mEllipseMargin = new Thickness(0, 5, 0, 0); break;
                case 15:
                case 16:
                    MainGrid.mEllipseMargin = new Thickness(0, 6, 0, 0); break;
                case 17:
                case 18:
                    MainGrid.mEllipseMargin = new Thickness(0, 8, 0, 0); break;
                case 19:
                case 20:
                    MainGrid.mEllipseMargin = new Thickness(0, 9, 0, 0); break;
            }
        }

        /// <summary>
        /// Rebuilds the displayed list from the shared store. When called off the UI thread, it
        /// re-invokes itself synchronously through the Dispatcher and returns, so the rest of the
        /// method runs on the UI thread.
        /// </summary>
        public void InitOrRefreshData()
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(new Action(() => InitOrRefreshData()));
                return;
            }
            listBingObs.Clear();

            // Takes only items with state 0 and a target date; the handlers below set state 1 for
            // done items and 2 for deleted ones. Items are ordered pinned first, then by target
            // date ascending, so each of the two groups below keeps date order.
            var list = CState.appData.dicModelListAll.Where(item => item.Value.target_dateEx != null && item.Value.target_dateEx != null && item.Value.state == 0)
                                                      .OrderByDescending(item => item.Value.IsStickList).ThenBy(item => item.Value.target_dateEx)
                                                      .Select(item => item.Value).ToList();

            SortableObservableCollection<ModelList> listAll = new SortableObservableCollection<ModelList>();

            // Pinned items go straight into the bound collection. The rest wait in listAll so
            // holidays can be merged among them before they are appended after the pinned block.
            foreach (var item in list)
            {
                if (item.IsStickList)
                {
                    listBingObs.Add(item);
                }
                else
                {
                    listAll.Add(item);
                }
            }

            boardSetting = CState.appData.appFixBoard.GetBoardSetting(CString.countdown);

            // 由于 listBingObs 只能倒置置顶，不做日历时间排序，因此假日直接添加到listAll 中
            if (boardSetting.DisplayHoliday)
            {
                var newHolidayList = GetRecentlyThreeHoliday();
                listAll.AddRange(newHolidayList);
                // Sort reads target_dateEx.Value on every entry, so each holiday entry built by
                // changeHolidayToList must yield a date from its target_date. For example, a
                // holiday that starts before an unpinned item's due date sorts ahead of that item.
                listAll.Sort(k => k.target_dateEx.Value);
            }

            // Final order: pinned items by date, then unpinned items and holidays together by
            // date.
            listBingObs.AddRange(listAll);

            if (Dispatcher.CheckAccess())
            {
                listViewToDo.ItemsSource = listBingObs;
                listViewToDo.Items.Refresh();
            }
            else
            {
                this.Dispatcher.Invoke(() =>
                {
                    listViewToDo.ItemsSource = listBingObs;
                    listViewToDo.Items.Refresh();
                });
            }
        }

        #region 假日数据处理

        /// <summary>
        /// Builds virtual list entries for at most three holiday ranges from
        /// CState.appData.holidayList that have not yet ended. A null or empty source list returns
        /// an empty result. Any exception is logged, and the method returns the list as far as it
        /// was filled.
        /// </summary>
        private List<ModelList> GetRecentlyThreeHoliday()
        {
            List<ModelList> holidayModelList = new List<ModelList>();

            try
            {
                if (CState.appData.holidayList == null || CState.appData.holidayList.Count == 0)
                {
                    return holidayModelList;
                }

                Dictionary<string, ModelHolidayRange> holidayDic = new Dictionary<string, ModelHolidayRange>();
                // now is read once, so every year and day comparison below uses the same instant.
                var now = CMethod.GetDateTimeNow();
                // Entries of this year that share a name merge into one range. A next-year entry
                // extends this year's range only when it follows on directly, replaces it once it
                // has passed, and is skipped otherwise. Start
                // stays at the first entry met and end moves to the last one met, so the range is
                // right only when entries for a name come in date order. Only entries with
                // is_holiday equal to 0 are grouped.
                foreach (var item in CState.appData.holidayList)
                {
                    if (item.dateTime != null && item.dateTime.HasValue)
                    {
                        if (item.dateTime.Value.Year == now.Year && item.is_holiday == 0)
                        {
                            if (holidayDic.ContainsKey(item.name))
                            {
                                holidayDic[item.name].end = item.dateTime.Value;
                            }
                            else
                            {
                                holidayDic.Add(item.name, new ModelHolidayRange() { start = item.dateTime.Value, end = item.dateTime.Value });
                            }
                        }
                        else if (item.dateTime.Value.Year == now.Year + 1 && item.is_holiday == 0)
                        {
                            if (holidayDic.ContainsKey(item.name))
                            {
                                var range = holidayDic[item.name];
                                // Example: this year's range for a name runs Dec 30 to Dec 31, and
                                // a next-year entry falls on Jan 1. Jan 1 is not later than Dec 31
                                // plus one day, so the range becomes Dec 30 to Jan 1. If the range
                                // was started by a next-year entry (its start year is not this
                                // year), the end is simply moved.
                                if (range.start.Year != now.Year || item.dateTime.Value.Date <= range.end.Date.AddDays(1))
                                {
                                    range.end = item.dateTime.Value;
                                }
                                else if (range.end.Date < now.Date)
                                {
                                    holidayDic[item.name] = new ModelHolidayRange() { start = item.dateTime.Value, end = item.dateTime.Value };
                                }
                            }
                            else
                            {
                                holidayDic.Add(item.name, new ModelHolidayRange() { start = item.dateTime.Value, end = item.dateTime.Value });
                            }
                        }
                    }
                }

                // Keeps the first three ranges, in the order the dictionary yields them, whose end
                // is today or later. Ranges that ended earlier are skipped and do not count toward
                // the three.
                Dictionary<string, ModelHolidayRange> sortHolidayDic = new Dictionary<string, ModelHolidayRange>();
                foreach (var item in holidayDic)
                {
                    // 今天之前的假日忽略
                    if (item.Value.end.Year == now.Year && item.Value.end.Month == now.Month && item.Value.end.Day >= now.Day)
                    {
                        // Once three ranges are kept, the loop stops, so later ranges are not
                        // looked at even if they end sooner.
                        if (sortHolidayDic.Count == 3)
                        {
                            break;
                        }
                        else
                        {
                            sortHolidayDic.Add(item.Key, item.Value);
                        }
                    }
                    else if (item.Value.end.Year == now.Year && item.Value.end.Month > now.Month)
                    {
                        if (sortHolidayDic.Count == 3)
                        {
                            break;
                        }
                        else
                        {
                            sortHolidayDic.Add(item.Key, item.Value);
                        }
                    }
                    else if (item.Value.end.Year > now.Year)
                    {
                        if (sortHolidayDic.Count == 3)
                        {
                            break;
                        }
                        else
                        {
                            sortHolidayDic.Add(item.Key, item.Value);
                        }
                    }
                }

                foreach (var item in sortHolidayDic)
                {
                    holidayModelList.Add(changeHolidayToList(item.Key, item.Value));
                }
            }
            catch(Exception ex)
            {
                WriteLog.Write("CountdownWidget.GetRecentlyThreeHoliday", ex);
            }

            return holidayModelList;
        }

        /// <summary>
        /// Turns a range into a virtual all-day entry dated at the range start. Example: name
        /// Festival, running Jan 1 to Jan 3, gives content Festival01.01-01.03 and a target_date of
        /// Jan 1 in yyyy-MM-dd form. Every entry shares list_id holiday, so the handlers'
        /// ContainsKey checks send actions on them to a rebuild unless dicModelListAll holds that
        /// key.
        /// </summary>
        private ModelList changeHolidayToList(string name, ModelHolidayRange holidayRange)
        {
            return new ModelList()
            {
                list_id = "holiday",
                isVirtual = true,
                content = name + holidayRange.start.ToString("MM.dd") + "-" + holidayRange.end.ToString("MM.dd"),
                list_all_day = "1",
                target_date = holidayRange.start.ToString("yyyy-MM-dd"),
                state = 0,
            };
        }

        #endregion

        /// <summary>
        /// Re-runs RefreshTimeStr on every bound row so its time strings are rebuilt, for example
        /// after a language change. Nothing happens if ItemsSource is not this collection type.
        /// </summary>
        public void RefreshLanguage()
        {
            var list = listViewToDo.ItemsSource as SortableObservableCollection<ModelList>;
            if (list != null)
            {
                foreach (var item in list)
                {
                    item.RefreshTimeStr();
                }
            }
        }

        #endregion

        #region ListItem 交互事件

        /// <summary>
        /// Double-click marks the row done: state 1, modify and done times set to the same now
        /// value, saved through DoneList. Then the list, archive and calendar views are told to
        /// refresh. This is blocked while pageLock is set. Any path that cannot match the row to a
        /// stored item, and any exception, just rebuilds the list.
        /// </summary>
        private void ListItem_DoubleClick(object sender, RoutedEventArgs e)
        {
            if (pageLock)
                return;

            try
            {
                uListTodoItem item = sender as uListTodoItem;
                if (item != null)
                {
                    ModelList dataItem = item.DataContext as ModelList;
                    if (dataItem != null && !string.IsNullOrEmpty(dataItem.list_id))
                    {
                        // The row's object may no longer match the store; only an id still in
                        // dicModelListAll is written back.
                        if (CState.appData.dicModelListAll.ContainsKey(dataItem.list_id))
                        {
                            dataItem.state = 1;
                            dataItem.modify_timeEx = dataItem.done_timeEx = CMethod.GetDateTimeNow();
                            CState.appData.appListData.DoneList(dataItem);
                            CState.windowControl.RefreshPluginListData();
                            CState.windowControl.RefreshPluginArchiveData();
                            CState.windowControl.UpdateWinCalendarTodoList();
                            CState.windowControl.UpdateWinCalenderFilter(false);
                        }
                        else
                        {
                            InitOrRefreshData();
                        }
                    }
                    else
                    {
                        InitOrRefreshData();
                    }
                }
                else
                {
                    InitOrRefreshData();
                }
            }
            catch
            {
                InitOrRefreshData();
            }
        }

        /// <summary>
        /// Hides MainGrid's controls while a row's text is being edited; ListItem_LostFocus shows
        /// them again.
        /// </summary>
        private void ListItem_ContentGetFocus(object sender, RoutedEventArgs e)
        {
            MainGrid.IsShowControl = false;
        }

        /// <summary>
        /// Ends an edit, with the new text in ListOperationEventArgs.NewContent. Empty text saves
        /// nothing and rebuilds the list, which puts the stored content back. A null args object
        /// throws at the NewContent read inside the try, which also ends in a rebuild.
        /// </summary>
        private void ListItem_LostFocus(object sender, RoutedEventArgs e)
        {
            MainGrid.IsShowControl = true;

            ListOperationEventArgs param = e as ListOperationEventArgs;
            uListTodoItem item = sender as uListTodoItem;
            if (item != null)
            {
                try
                {
                    ModelList dataItem = item.DataContext as ModelList;
                    if (dataItem != null && !string.IsNullOrEmpty(dataItem.list_id))
                    {
                        if (CState.appData.dicModelListAll.ContainsKey(dataItem.list_id))
                        {
                            if (string.IsNullOrEmpty(param.NewContent))
                            {
                                InitOrRefreshData();
                            }
                            else
                            {
                                dataItem.content = param.NewContent;
                                dataItem.modify_timeEx = CMethod.GetDateTimeNow();
                                CState.appData.appListData.ModifyList(dataItem);
                                CState.windowControl.RefreshPluginListData();
                                CState.windowControl.UpdateWinCalenderFilter(false);
                            }
                        }
                        else
                        {
                            InitOrRefreshData();
                        }
                    }
                    else
                    {
                        InitOrRefreshData();
                    }
                }
                catch
                {
                    InitOrRefreshData();
                }
            }
            else
            {
                InitOrRefreshData();
            }
        }

        /// <summary>
        /// Same completion steps as ListItem_DoubleClick, but without the pageLock check.
        /// </summary>
        private void ListItem_BtnDone(object sender, RoutedEventArgs e)
        {
            uListTodoItem item = sender as uListTodoItem;
            if (item != null)
            {
                try
                {
                    ModelList dataItem = item.DataContext as ModelList;
                    if (dataItem != null && !string.IsNullOrEmpty(dataItem.list_id))
                    {
                        if (CState.appData.dicModelListAll.ContainsKey(dataItem.list_id))
                        {
                            dataItem.state = 1;
                            dataItem.modify_timeEx = dataItem.done_timeEx = CMethod.GetDateTimeNow();
                            CState.appData.appListData.DoneList(dataItem);
                            CState.windowControl.RefreshPluginListData();
                            CState.windowControl.RefreshPluginArchiveData();
                            CState.windowControl.UpdateWinCalendarTodoList();
                            CState.windowControl.UpdateWinCalenderFilter(false);
                        }
                        else
                        {
                            InitOrRefreshData();
                        }
                    }
                    else
                    {
                        InitOrRefreshData();
                    }
                }
                catch
                {
                    InitOrRefreshData();
                }
            }
            else
            {
                InitOrRefreshData();
            }
        }

        /// <summary>
        /// Passes IsStick from the args to StickList, which treats it as the pin state the row
        /// showed when clicked.
        /// </summary>
        private void ListItem_BtnStick(object sender, RoutedEventArgs e)
        {
            ListOperationEventArgs param = e as ListOperationEventArgs;
            uListTodoItem item = sender as uListTodoItem;
            if (item != null)
            {
                ModelList dataItem = item.DataContext as ModelList;
                if (dataItem != null && !string.IsNullOrEmpty(dataItem.list_id))
                {
                    StickList(dataItem, param.IsStick);
                }
                else
                {
                    InitOrRefreshData();
                }
            }
            else
            {
                InitOrRefreshData();
            }
        }

        /// <summary>
        /// Opens the detail window for a row that has a list id; a row without one triggers a
        /// rebuild.
        /// </summary>
        private void ListItem_BtnDetail(object sender, RoutedEventArgs e)
        {
            uListTodoItem item = sender as uListTodoItem;
            if (item != null)
            {
                ModelList dataItem = item.DataContext as ModelList;
                if (dataItem != null && !string.IsNullOrEmpty(dataItem.list_id))
                {
                    ShowWinMainItem(dataItem, item);
                }
                else
                {
                    InitOrRefreshData();
                }
            }
            else
            {
                InitOrRefreshData();
            }
        }

        /// <summary>
        /// Deletion sets state 2, saves through DeleteList, and refreshes the list and calendar
        /// views. When delete confirmation is on, a WinMessage dialog with cancel and delete
        /// buttons is shown first, and only a true dialog result goes on; any other result changes
        /// nothing.
        /// </summary>
        private void ListItem_BtnDelete(object sender, RoutedEventArgs e)
        {
            uListTodoItem item = sender as uListTodoItem;
            if (item != null)
            {
                try
                {
                    ModelList dataItem = item.DataContext as ModelList;
                    if (dataItem != null && !string.IsNullOrEmpty(dataItem.list_id))
                    {
                        if (CState.appData.appSystemData.IsDeleteConfirm())
                        {
                            WinMessage win = new WinMessage();
                            win.ShowMessage(ResourceUtils.GetResource("DeleteTodoTitleTip"), ResourceUtils.GetResource("DeleteCommonMsg"),
                                                ResourceUtils.GetResource("ButtonCancelText"), ResourceUtils.GetResource("ButtonDeleteText"));
                            var result = win.ShowDialog();
                            if (result.HasValue && result.Value)
                            {
                                // The store is checked only after the dialog closes, so the check
                                // reflects the store at that moment.
                                if (CState.appData.dicModelListAll.ContainsKey(dataItem.list_id))
                                {
                                    dataItem.state = 2;
                                    dataItem.modify_timeEx = CMethod.GetDateTimeNow();
                                    CState.appData.appListData.DeleteList(dataItem);
                                    CState.windowControl.RefreshPluginListData();
                                    CState.windowControl.UpdateWinCalendarTodoList();
                                    CState.windowControl.UpdateWinCalenderFilter(false); 
                                }
                                else
                                {
                                    InitOrRefreshData();
                                }
                            }
                        }
                        else
                        {
                            if (CState.appData.dicModelListAll.ContainsKey(dataItem.list_id))
                            {
                                dataItem.state = 2;
                                dataItem.modify_timeEx = CMethod.GetDateTimeNow();
                                CState.appData.appListData.DeleteList(dataItem);
                                CState.windowControl.RefreshPluginListData();
                                CState.windowControl.UpdateWinCalendarTodoList();
                                CState.windowControl.UpdateWinCalenderFilter(false);
                            }
                            else
                            {
                                InitOrRefreshData();
                            }
                        }
                    }
                    else
                    {
                        InitOrRefreshData();
                    }
                }
                catch
                {
                    InitOrRefreshData();
                }
            }
            else
            {
                InitOrRefreshData();
            }
        }

        #endregion

        #region ListItem 操作

        /// <summary>
        /// Replaces any open detail window with a new topmost one placed under the clicked row. If
        /// dicPlugin has no plugin window for pluginId, the method returns before positioning or
        /// showing the new window. Errors are logged and the list is rebuilt.
        /// </summary>
        private void ShowWinMainItem(ModelList item, uListTodoItem uList)
        {
            try
            {
                if (this.winMainItem != null)
                {
                    this.winMainItem.Close();
                    this.winMainItem = null;
                }

                this.winMainItem = new WinMainItem();
                this.winMainItem.Topmost = true;
                // The handler sets the field back to null, so a later call does not try to close a
                // window that is already closed.
                winMainItem.Closed += (o1, e1) =>
                {
                    winMainItem = null;
                    Keyboard.ClearFocus();// 避免记录时返回焦点
                };

                if (!CState.windowControl.dicPlugin.ContainsKey(this.modelPlugin.pluginId))
                {
                    return;
                }

                WinPlugin pWin = CState.windowControl.dicPlugin[this.modelPlugin.pluginId];

                double pgLeft = pWin.Left;
                double pgTop = pWin.Top;

                double moveLeft = 0;
                // Centres the 375-wide window horizontally on the plugin window. For example,
                // Width 415 and Left 100 give (415 - 375) / 2 + 100 = 120. When Left is 0 or
                // negative, left stays 0.
                if (pgLeft > 0)
                {
                    moveLeft = ((pWin.Width - 375) / 2) + pgLeft;
                }

                Point mousPoint = Mouse.GetPosition(pWin);
                Point pointControl = Mouse.GetPosition(uList);

                // Mouse Y in the window minus mouse Y in the row gives the row's top within the
                // window. Adding the window's Top moves that into screen terms, and the row
                // height, capped at 24, places the popup below the row. Example: Top 200, mouse at
                // 150 in the window and 10 in the row, row height 40 gives 200 + 140 + 24 = 364,
                // truncated to int, and top becomes 365.
                double moveTop = (int)(mousPoint.Y + pgTop - pointControl.Y + Math.Min(uList.ActualHeight, 24));
                double left = moveLeft;
                double top = moveTop + 1;

                // Clamping uses width 375 and height 0 and may change both left and top before
                // they are applied.
                MonitorHelper.ClampToScreen(pWin, ref left, ref top, 375, 0);

                winMainItem.Left = left;
                winMainItem.Top = top;

                // InitData runs before Show, so the window has its content when it first appears.
                this.winMainItem.InitData(item, true);
                this.winMainItem.Show();
                this.winMainItem.Activate();
            }
            catch(Exception ex)
            {
                WriteLog.Write("CountdownWidget.ShowWinMainItem", ex);
                InitOrRefreshData();
            }
        }

        /// <summary>
        /// Flips the pin state of a stored active item. IsStick is the state the row showed and
        /// must still equal the stored IsStickList. A mismatch, a missing id, a non-active state or
        /// an exception rebuilds the list instead. A pinned item is unpinned with stick_timeEx
        /// reset to CState.dateNullDefault; an unpinned one gets stick_timeEx set to now and is
        /// pinned.
        /// </summary>
        private void StickList(ModelList item, bool IsStick)
        {
            try
            {
                if (CState.appData.dicModelListAll.ContainsKey(item.list_id))
                {
                    if (CState.appData.dicModelListAll[item.list_id].state == 0)
                    {
                        if (CState.appData.dicModelListAll[item.list_id].IsStickList == IsStick)
                        {
                            item.modify_timeEx = CMethod.GetDateTimeNow();
                            if (IsStick)
                            {
                                item.stick_timeEx = CState.dateNullDefault;
                                CState.appData.appListData.UnStickList(item);
                            }
                            else
                            {
                                item.stick_timeEx = CMethod.GetDateTimeNow();
                                CState.appData.appListData.StickList(item);
                            }
                            CState.windowControl.RefreshPluginListData();
                        }
                        else
                        {
                            InitOrRefreshData();
                        }
                    }
                    else
                    {
                        InitOrRefreshData();
                    }
                }
                else
                {
                    InitOrRefreshData();
                }
            }
            catch
            {
                InitOrRefreshData();
            }
        }

        /// <summary>
        /// A left click on empty space opens the host WinPlugin's add-countdown dialog. The walk up
        /// the visual tree stops at listViewToDo, and meeting a ListBoxItem before that means the
        /// click was on a row, which is left to the row's own handlers. Both this control's
        /// pageLock and the window's pageLock block the dialog. e.Handled is set only when the
        /// dialog opens.
        /// </summary>
        private void Content_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (pageLock)
                return;

            var hitElement = e.OriginalSource as DependencyObject;
            while (hitElement != null && hitElement != listViewToDo)
            {
                if (hitElement is ListBoxItem)
                {
                    return;
                }
                hitElement = VisualTreeHelper.GetParent(hitElement);
            }

            WinPlugin win = Window.GetWindow(this) as WinPlugin;
            if (win != null && !win.pageLock)
            {
                win.OpenAddCountdownItem();
                e.Handled = true;
            }
        }

        #endregion
    }
}
