/*
 * Implements a settings drop-down menu whose items change with the kind of board it serves. The
 * host supplies PluginId, BoardId and BoardType, either directly or through the Update methods. A
 * change of BoardType runs ChangeListView, which shows or collapses the menu TextBlocks for that
 * type. Each item's click handler then acts through the shared CState objects (window control, app
 * data, sync, login) using those properties, and most handlers finish by raising the bubbling
 * CloseSetMenu routed event so an ancestor can react. Lock state is held in IsListLock and must be
 * pushed in with UpdateLockStatus before the lock item reads it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using LorroRix.Common;
using LorroRix.Utils;
using LorroRix.View;

namespace LorroRix.ViewCtrl
{
    public partial class uSetMenu : UserControl
    {
        /// <summary>
        /// PluginId identifies the plugin that the lock and close items act on when BoardType is
        /// neither 0 nor 1. It has no change callback, so setting it alters nothing on screen.
        /// </summary>
        public static readonly DependencyProperty PluginIdProperty = DependencyProperty.Register("PluginId", typeof(string),typeof(uSetMenu));
        public string PluginId
        {
            get { return (string)GetValue(PluginIdProperty); }
            set { SetValue(PluginIdProperty, value); }
        }
        public static readonly DependencyProperty BoardIdProperty = DependencyProperty.Register("BoardId", typeof(string), typeof(uSetMenu));
        public string BoardId
        {
            get { return (string)GetValue(BoardIdProperty); }
            set { SetValue(BoardIdProperty, value); }
        }

        /// <summary>
        /// Registered with a change callback so that assigning a new type, from code or a binding,
        /// re-runs ChangeListView. The default is 0, and the callback does not run for a default,
        /// so a control that never gets a type keeps its XAML visibilities.
        /// </summary>
        public static readonly DependencyProperty BoardTypeProperty = DependencyProperty.Register("BoardType", typeof(int), typeof(uSetMenu), new PropertyMetadata(BoardTypePropertyChangedCallback));


        /// <summary>
        /// WPF calls this only when the value actually changes. It converts NewValue with
        /// Convert.ToInt32 and reapplies item visibility; the null check skips a sender that is not
        /// a uSetMenu.
        /// </summary>
        public static void BoardTypePropertyChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            uSetMenu setMenu = sender as uSetMenu;
            if (setMenu != null)
            {
                int boardType = Convert.ToInt32(e.NewValue);
                setMenu.ChangeListView(boardType, setMenu);
            }

        }
        public int BoardType
        {
            get { return (int)GetValue(BoardTypeProperty); }
            set { SetValue(BoardTypeProperty, value); }

        }

        public uSetMenu()
        {
            InitializeComponent();

            TbRetract.Background = Module.GlobalGdiResources.GetBrush("NExpand");

            // Each label's text is taken from a resource key through ResourceUtils rather than set
            // as a literal. TbLockPlugin starts on the lock text, and UpdateLockStatus swaps its
            // key later.
            ResourceUtils.SetDynamicResourceKey(TbSetting, TextBlock.TextProperty, "TraySettingText");

            ResourceUtils.SetDynamicResourceKey(TbDataSync, TextBlock.TextProperty, "DataSyncText");
            ResourceUtils.SetDynamicResourceKey(TbWeatherSync, TextBlock.TextProperty, "UpdateWeatherText");
            ResourceUtils.SetDynamicResourceKey(TbPluginSet, TextBlock.TextProperty, "PluginSetText");
            ResourceUtils.SetDynamicResourceKey(TbBoardSet, TextBlock.TextProperty, "ListSetText");
            ResourceUtils.SetDynamicResourceKey(TbLockPlugin, TextBlock.TextProperty, "LockPluginText");

            ResourceUtils.SetDynamicResourceKey(TbTagSet, TextBlock.TextProperty, "CategoryTagsSetText");
            ResourceUtils.SetDynamicResourceKey(TbTodoBoard, TextBlock.TextProperty, "ManageTodoText");
            ResourceUtils.SetDynamicResourceKey(TbNoteBoard, TextBlock.TextProperty, "ManageNoteText");
            ResourceUtils.SetDynamicResourceKey(TbPlanSet, TextBlock.TextProperty, "RepeatPlanText");
            ResourceUtils.SetDynamicResourceKey(TbDelete, TextBlock.TextProperty, "DeleteCurrentText");
            ResourceUtils.SetDynamicResourceKey(TbAdd, TextBlock.TextProperty, "AddPluginText");
            ResourceUtils.SetDynamicResourceKey(TbClose, TextBlock.TextProperty, "ClosePluginText");
            ResourceUtils.SetDynamicResourceKey(TbAppSet, TextBlock.TextProperty, "AppSettingText");
            ResourceUtils.SetDynamicResourceKey(TbCalendarSet, TextBlock.TextProperty, "CalendarSettingText");
            ResourceUtils.SetDynamicResourceKey(TbCalendarSync, TextBlock.TextProperty, "CalendarManagement");

            // The version check runs on every Loaded event, and WPF raises Loaded again whenever
            // the control is re-attached to a visual tree, so it can run more than once per
            // instance.
            this.Loaded += (s, e) =>
            {
                CState.syncServerData.CheckVersionUpgrade();
            };
        }
        /// <summary>
        /// Sets the scroll viewer height; callers that omit the argument get 336 device-independent
        /// pixels.
        /// </summary>
        public void UpdateScrollHeight(double height = 336)
        {
            SvMenu.Height = height;
        }

        /// <summary>
        /// Holds the lock state of the calendar or weather window. Only UpdateLockStatus sets it,
        /// so the host must call that before the menu is used for the lock item to pick the right
        /// action.
        /// </summary>
        private bool IsListLock = false;
        public void UpdateBoardId(string boardId)
        {
            this.BoardId = boardId;
        }

        /// <summary>
        /// Setting the property alone would skip ChangeListView when the type is unchanged, because
        /// the callback fires only on a real change. The explicit call reapplies visibility every
        /// time, so on a real change it runs twice.
        /// </summary>
        public void UpdateBoardType(int boardType)
        {
            this.BoardType = boardType;
            ChangeListView(boardType, this);
        }
        /// <summary>
        /// Stores the flag for Lock_MouseLeftButtonDown and relabels the lock item to offer the
        /// opposite action: UnLockPluginText when locked, LockPluginText otherwise.
        /// </summary>
        public void UpdateLockStatus(bool isLock = false)
        {
            IsListLock = isLock;
            if (isLock)
                ResourceUtils.SetDynamicResourceKey(TbLockPlugin, TextBlock.TextProperty, "UnLockPluginText");
            else
                ResourceUtils.SetDynamicResourceKey(TbLockPlugin, TextBlock.TextProperty, "LockPluginText");
        }
        #region 样式设置
        /// <summary>
        /// Shared hover handler for the menu labels: hovering turns the label orange (#FF8808).
        /// </summary>
        private void TextBlock_MouseEnter(object sender, MouseEventArgs e)
        {
            (sender as TextBlock).Foreground = (Brush)ColorHelper.GetBrush("#FF8808");
        }
        /// <summary>
        /// Leaving always sets white, not whatever foreground the label had before the hover.
        /// </summary>
        private void TextBlock_MouseLeave(object sender, MouseEventArgs e)
        {
            (sender as TextBlock).Foreground = Brushes.White;
        }
        #endregion

        #region 响应自定义事件
        /// <summary>
        /// Bubbling events let an ancestor handle menu actions without this control holding a
        /// reference to it. Listeners subscribe through the CLR wrappers below, which forward to
        /// AddHandler and RemoveHandler.
        /// </summary>
        public static readonly RoutedEvent OpenWidgetSetEvent = EventManager.RegisterRoutedEvent("OpenWidgetSet", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventArgs<object>), typeof(int));
        public event RoutedEventHandler OpenWidgetSet
        {
            add { this.AddHandler(OpenWidgetSetEvent, value); }
            remove { this.RemoveHandler(OpenWidgetSetEvent, value); }
        }
        public static readonly RoutedEvent CloseSetMenuEvent = EventManager.RegisterRoutedEvent("CloseSetMenu", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventArgs<object>), typeof(int));
        public event RoutedEventHandler CloseSetMenu
        {
            add { this.AddHandler(CloseSetMenuEvent, value); }
            remove { this.RemoveHandler(CloseSetMenuEvent, value); }
        }
        public static readonly RoutedEvent ChangeListSetMenuEvent = EventManager.RegisterRoutedEvent("ChangeListSetMenu", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventArgs<object>), typeof(int));
        public event RoutedEventHandler ChangeListSetMenu
        {
            add { this.AddHandler(ChangeListSetMenuEvent, value); }
            remove { this.RemoveHandler(ChangeListSetMenuEvent, value); }
        }
        /// <summary>
        /// Handlers mark the mouse event handled so the click does not keep bubbling to ancestors
        /// after the menu has acted on it.
        /// </summary>
        private void CloseSetMenu_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            RoutedEventArgs routtEventArgs = new RoutedEventArgs(uSetMenu.CloseSetMenuEvent, this);
            this.RaiseEvent(routtEventArgs);
            e.Handled = true;
        }
        /// <summary>
        /// Sync starts only when the login share is valid; the menu is asked to close in either
        /// case.
        /// </summary>
        private void SyncData_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (CState.loginShare.IsValid())
            {
                CState.syncServerData.StartSyncData(false, false);
            }


            RoutedEventArgs routtEventArgs = new RoutedEventArgs(uSetMenu.CloseSetMenuEvent, this);
            this.RaiseEvent(routtEventArgs);
            e.Handled = true;
        }

        /// <summary>
        /// The weather is refreshed only when mVipDays is positive; otherwise it is cleared. For
        /// example, 30 leads to RefreshWeather and 0 leads to ClearWeatherAll.
        /// </summary>
        private void SyncWeather_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (CState.loginShare.mVipDays > 0)
            {
                new CMethod().RefreshWeather();
            }
            else
            {
                new CMethod().ClearWeatherAll();
            }

            RoutedEventArgs routtEventArgs = new RoutedEventArgs(uSetMenu.CloseSetMenuEvent, this);
            this.RaiseEvent(routtEventArgs);
            e.Handled = true;
        }

        /// <summary>
        /// Raises only OpenWidgetSet and does not raise CloseSetMenu, so closing is left to whoever
        /// listens.
        /// </summary>
        private void WidgetSet_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            RoutedEventArgs routtEventArgs = new RoutedEventArgs(uSetMenu.OpenWidgetSetEvent, this);
            this.RaiseEvent(routtEventArgs);
            e.Handled = true;
        }

        /// <summary>
        /// Types 4, 2 and 3 each open their own settings window, the last two for BoardId. Any
        /// other type opens nothing but still closes the menu.
        /// </summary>
        private void ListSet_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {

            if (this.BoardType == 4)
            {
                CState.windowControl.ShowProgrammeSetting();
            }
            else if (this.BoardType == 2)
            {
                CState.windowControl.ShowBoardManagement(this.BoardId);
            }
            else if (this.BoardType == 3)
            {
                CState.windowControl.ShowEaasySetting(this.BoardId);
            }

            RoutedEventArgs routtEventArgs = new RoutedEventArgs(uSetMenu.CloseSetMenuEvent, this);
            this.RaiseEvent(routtEventArgs);
            e.Handled = true;
        }
        /// <summary>
        /// For types 1 and 0, IsListLock chooses between unlocking and locking the weather or
        /// calendar window. Every other type toggles through ChangePluginLock by PluginId and
        /// ignores IsListLock.
        /// </summary>
        private void Lock_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if(this.BoardType == 1)
            {
                if (IsListLock)
                {
                    CState.windowControl.UnLockWinWeather();
                }
                else
                {
                    CState.windowControl.LockWinWeather();
                }
            }
            else if(this.BoardType == 0)
            {
                if (IsListLock)
                {
                    CState.windowControl.UnLockWinCanlendar();
                }
                else
                {
                    CState.windowControl.LockWinCanlendar();
                }
            }
            else
            {
                CState.windowControl.ChangePluginLock(this.PluginId);
            }

            RoutedEventArgs routtEventArgs = new RoutedEventArgs(uSetMenu.CloseSetMenuEvent, this);
            this.RaiseEvent(routtEventArgs);
            e.Handled = true;
        }

        /// <summary>
        /// Only types 2 and 3 do anything; other types just mark the click handled. No path here
        /// raises CloseSetMenu.
        /// </summary>
        private void DeleteList_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (this.BoardType == 2)
            {
                if (CState.appData.listBingObsBoard.Count > 1)
                {

                    // IsDeleteConfirm decides whether a Cancel/Delete dialog comes first. If
                    // ShowDialog returns false or null, the board is untouched and no event is
                    // raised.
                    if (CState.appData.appSystemData.IsDeleteConfirm())
                    {
                        WinMessage win = new WinMessage();
                        win.ShowMessage(ResourceUtils.GetResource("DeleteTodoBoradTip"), ResourceUtils.GetResource("DeleteTodoBoardMsg"), ResourceUtils.GetResource("ButtonCancelText"), ResourceUtils.GetResource("ButtonDeleteText"));
                        if (win.ShowDialog() == true)
                        {
                            // The board gets state 2 and a fresh modify time before DeleteBoard
                            // receives it. If BoardId is not in the list, nothing is deleted, but
                            // ChangeListSetMenu is still raised.
                            if (CState.appData.listBingObsBoard.TryGetValue(this.BoardId, out Model.ModelBoard modelBoard))
                            {
                                modelBoard.state = 2;
                                modelBoard.modify_timeEx = CMethod.GetDateTimeNow();
                                CState.appData.appBoardData.DeleteBoard(modelBoard);

                            }
                            RoutedEventArgs routtEventArgs = new RoutedEventArgs(uSetMenu.ChangeListSetMenuEvent, this);
                            this.RaiseEvent(routtEventArgs);
                        }
                    }
                    else
                    {
                        // Same steps as the confirmed path, without the dialog.
                        if (CState.appData.listBingObsBoard.TryGetValue(this.BoardId, out Model.ModelBoard modelBoard))
                        {
                            modelBoard.state = 2;
                            modelBoard.modify_timeEx = CMethod.GetDateTimeNow();
                            CState.appData.appBoardData.DeleteBoard(modelBoard);
                        }
                        RoutedEventArgs routtEventArgs = new RoutedEventArgs(uSetMenu.ChangeListSetMenuEvent, this);
                        this.RaiseEvent(routtEventArgs);
                    }

                }
                else
                {
                    WinMessage win = new WinMessage();
                    win.ShowMessage(ResourceUtils.GetResource("DeleteBoardTip"), ResourceUtils.GetResource("DeleteBoardMsg"), "", ResourceUtils.GetResource("ButtonKnowText"));
                    win.ShowDialog();
                }
            }
            else if (this.BoardType == 3)
            {
                if (CState.appData.listBingObsNote.Count > 1)
                {
                    if (CState.appData.appSystemData.IsDeleteConfirm())
                    {
                        WinMessage win = new WinMessage();
                        win.ShowMessage(ResourceUtils.GetResource("DeleteNoteBoradTip"), ResourceUtils.GetResource("DeleteNoteBoardMsg"), ResourceUtils.GetResource("ButtonCancelText"), ResourceUtils.GetResource("ButtonDeleteText"));
                        if (win.ShowDialog() == true)
                        {
                            if (CState.appData.listBingObsNote.TryGetValue(this.BoardId, out Model.ModelNote modelNote))
                            {
                                modelNote.state = 2;
                                modelNote.modify_timeEx = CMethod.GetDateTimeNow();
                                CState.appData.appNoteData.DeleteBoard(modelNote);
                            }
                            RoutedEventArgs routtEventArgs = new RoutedEventArgs(uSetMenu.ChangeListSetMenuEvent, this);
                            this.RaiseEvent(routtEventArgs);
                        }
                    }
                    else
                    {
                        if (CState.appData.listBingObsNote.TryGetValue(this.BoardId, out Model.ModelNote modelNote))
                        {
                            modelNote.state = 2;
                            modelNote.modify_timeEx = CMethod.GetDateTimeNow();
                            CState.appData.appNoteData.DeleteBoard(modelNote);
                        }
                        RoutedEventArgs routtEventArgs = new RoutedEventArgs(uSetMenu.ChangeListSetMenuEvent, this);
                        this.RaiseEvent(routtEventArgs);
                    }

                }
                else
                {
                    WinMessage win = new WinMessage();
                    win.ShowMessage(ResourceUtils.GetResource("DeleteBoardTip"), ResourceUtils.GetResource("DeleteBoardMsg"), "", ResourceUtils.GetResource("ButtonKnowText"));
                    win.ShowDialog();
                }
            }

            e.Handled = true;
        }

        /// <summary>
        /// Adding a plugin does not depend on BoardType, PluginId or BoardId; the add runs before
        /// the menu is asked to close.
        /// </summary>
        private void AddPlugin_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            CState.appData.appPluginData.AddPlugin();

            RoutedEventArgs routtEventArgs = new RoutedEventArgs(uSetMenu.CloseSetMenuEvent, this);
            this.RaiseEvent(routtEventArgs);
            e.Handled = true;
        }

        /// <summary>
        /// For types 1 and 0, state 0 is recorded for the weather or calendar fixed board before
        /// its window is closed. Any other type removes the plugin by PluginId, and no close event
        /// is raised on any path.
        /// </summary>
        private void ClosePlugin_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (this.BoardType == 1)
            {
                CState.appData.appFixBoard.UpdateFixBoardState(CString.weather, 0);
                CState.windowControl.CloseWinWeather();
            }
            else if (this.BoardType == 0)
            {
                CState.appData.appFixBoard.UpdateFixBoardState(CString.calender, 0);
                CState.windowControl.CloseWinCalenderBoard();
            }
            else
            {
                CState.appData.appPluginData.ReducePluginById(this.PluginId);
            }
            e.Handled = true;
        }



        /// <summary>
        /// One handler serves several labels and dispatches by comparing the sender reference. A
        /// sender not listed opens nothing but still closes the menu.
        /// </summary>
        private void Navigation_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (sender == TbCalendarSet)
            {
                CState.windowControl.ShowCanlendarSetting();
            }
            else if (sender == TbCalendarSync)
            {
              
                CState.windowControl.ShowCalendarManagementList();
            }
            else if (sender == TbTagSet)
            {
                CState.windowControl.ShowTagManagement();
            }
            else if (sender == TbTodoBoard)
            {
                CState.windowControl.ShowBoardManagementList();
            }
            else if (sender == TbNoteBoard)
            {
                CState.windowControl.ShowEaasyManagementList();
            }
            else if (sender == TbPlanSet)
            {
                CState.windowControl.ShowRepeatSettingList();
            }
            else if (sender == TbAppSet)
            {
                CState.windowControl.ShowAppSetting();
            }


            RoutedEventArgs routtEventArgs = new RoutedEventArgs(uSetMenu.CloseSetMenuEvent, this);
            this.RaiseEvent(routtEventArgs);
            e.Handled = true;
        }
        /// <summary>
        /// Each branch sets only some items, so any label a branch does not name keeps whatever
        /// visibility the XAML or an earlier call left. For example, switching from type 1 to type
        /// 0 leaves TbTagSet, TbTodoBoard, TbNoteBoard and TbPlanSet collapsed.
        /// </summary>
        private void ChangeListView(int boardType, uSetMenu setMenu)
        {
            // TbSetting, TbPluginSet, TbLockPlugin, TbClose and TbAppSet are never touched here,
            // so they keep their XAML visibility for every type.
            if (boardType == 1)
            {
                setMenu.TbDataSync.Visibility = Visibility.Collapsed;
                setMenu.TbWeatherSync.Visibility = Visibility.Visible;
                setMenu.TbCalendarSet.Visibility = Visibility.Collapsed;
                setMenu.TbCalendarSync.Visibility = Visibility.Collapsed;
                setMenu.TbBoardSet.Visibility = Visibility.Collapsed;
                setMenu.TbTagSet.Visibility = Visibility.Collapsed;
                setMenu.TbTodoBoard.Visibility = Visibility.Collapsed;
                setMenu.TbNoteBoard.Visibility = Visibility.Collapsed;
                setMenu.TbPlanSet.Visibility = Visibility.Collapsed;
                setMenu.TbDelete.Visibility = Visibility.Collapsed;
                setMenu.TbAdd.Visibility = Visibility.Collapsed;
            }
            else if (boardType == 0)
            {
                setMenu.TbDataSync.Visibility = Visibility.Visible;
                setMenu.TbWeatherSync.Visibility = Visibility.Collapsed;
                setMenu.TbBoardSet.Visibility = Visibility.Collapsed;
                setMenu.TbCalendarSet.Visibility = Visibility.Visible;
                setMenu.TbCalendarSync.Visibility = Visibility.Visible;
                setMenu.TbDelete.Visibility = Visibility.Collapsed;
                setMenu.TbAdd.Visibility = Visibility.Collapsed;

            }
            else if (boardType == 4)
            {
                // Types 4 and 5 differ only in TbBoardSet: type 5 collapses it, while type 4
                // leaves it as it was, and neither touches TbAdd.
                setMenu.TbDataSync.Visibility = Visibility.Visible;
                setMenu.TbWeatherSync.Visibility = Visibility.Collapsed;
                setMenu.TbCalendarSet.Visibility = Visibility.Collapsed;
                setMenu.TbCalendarSync.Visibility = Visibility.Collapsed;
                setMenu.TbDelete.Visibility = Visibility.Collapsed;
            }
            else if (boardType == 5)
            {
                setMenu.TbDataSync.Visibility = Visibility.Visible;
                setMenu.TbWeatherSync.Visibility = Visibility.Collapsed;
                setMenu.TbCalendarSet.Visibility = Visibility.Collapsed;
                setMenu.TbCalendarSync.Visibility = Visibility.Collapsed;
                setMenu.TbBoardSet.Visibility = Visibility.Collapsed;
                setMenu.TbDelete.Visibility = Visibility.Collapsed;
            }
            else
            {
                // Reached for 2, 3 and any value not listed above, negatives included. This is the
                // only branch that shows the board-settings and delete items.
                setMenu.TbDataSync.Visibility = Visibility.Visible;
                setMenu.TbWeatherSync.Visibility = Visibility.Collapsed;
                setMenu.TbCalendarSet.Visibility = Visibility.Collapsed;
                setMenu.TbCalendarSync.Visibility = Visibility.Collapsed;
                setMenu.TbBoardSet.Visibility = Visibility.Visible;
                setMenu.TbDelete.Visibility = Visibility.Visible;
            }
        }
        #endregion

    }
}
