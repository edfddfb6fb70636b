/*
 * Hosts a calendar board: a window around a Syncfusion scheduler plus a side list of undated to-do
 * items, all drawn from the shared CState.appData store. The constructor and InitPageUI resolve
 * the board and plugin records and restore size, position and the side list's expanded state.
 * Window_Loaded then runs InitLoad, which styles the scheduler, applies the plugin's display
 * settings and fills both views through InitTodoList and InitSchedulerData. The mouse,
 * context-menu, double-tap, resize and drop handlers edit ModelList items, persist them through
 * appListData, refresh the other plugin windows, re-register reminder jobs and rebuild the
 * scheduler source. Hover and leave events show the tool buttons, start a delayed server sync and,
 * when edge docking is on, hand the board to a WinSorption window through HideShow, while moves,
 * resizes and closing write the geometry back through SaveSetting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using LorroRix.Base;
using LorroRix.Common;
using LorroRix.EventArg;
using LorroRix.Helper;
using LorroRix.Local;
using LorroRix.ViewCtrl;
using LorroRix.Model;
using LorroRix.Module;
using LorroRix.Scheduler;
using Syncfusion.UI.Xaml.Scheduler;
using System.Windows.Threading;
using Syncfusion.Themes.Windows11Dark.WPF;
using Syncfusion.SfSkinManager;
using System.Windows.Interop;
using System.Windows.Data;
using LorroRix.Utils;

namespace LorroRix.View
{
    /// <summary>
    /// 日历桌台的后台类
    /// </summary>
    public partial class WinCalendar
    {
        /// <summary>
        /// 桌台内部唯一ID
        /// </summary>
        public string boardId { get; set; }
        /// <summary>
        /// 桌台的插件ID
        /// </summary>
        public string pluginId { get; set; }
        /// <summary>
        /// 当前桌台类型
        /// </summary>
        public int boardType { get { return 0; } }
        /// <summary>
        /// 本地数据库操作句柄
        /// </summary>
        private LocalDb localDB = new LocalDb();
        /// <summary>
        /// 界面时间最新更新
        /// </summary>
        private DispatcherTimer freshDateTimeTimer = new DispatcherTimer();
        /// <summary>
        /// Calendar day the timer last saw. It is null until the first FreshDateTimeTimer_Tick,
        /// which seeds it from Schedule.DisplayDate; later ticks compare it with the current date
        /// to detect a day change.
        /// </summary>
        private DateTime? calendarNow;
        /// <summary>
        /// 是否展开
        /// </summary>
        private bool isExpand;
        /// <summary>
        /// 是否锁定界面
        /// </summary>
        public bool pageLock;
        /// <summary>
        /// 桌台数据
        /// </summary>
        private ModelBoard modelBoard;
        /// <summary>
        /// 桌台插件数据
        /// </summary>
        private ModelPlugin modelPlugin;
        /// <summary>
        /// 桌台设置
        /// </summary>
        public ModelBoardSetting boardSetting;
        /// <summary>
        /// 在主界面，桌台设置界面的背景颜色
        /// </summary>
        private SolidColorBrush solidBrushBg;
        /// <summary>
        /// 在预览界面，桌台设置的背景颜色
        /// </summary>
        private SolidColorBrush solidBrush100;
        /// <summary>
        /// 在修改透明度时的颜色
        /// </summary>
        private SolidColorBrush solidBrushChange;
        /// <summary>
        /// 已经选中的计划具体信息的弹出界面
        /// </summary>
        private WinMainItem winMainItem;
        /// <summary>
        /// 遮罩居中
        /// </summary>
        private WinCanlendarMask winCanlendarMask;
        /// <summary>
        /// 单击的表格的时间
        /// </summary>
        private DateTime? cellDateTime;
        /// <summary>
        /// 吸附
        /// </summary>
        private bool sorption;
        /// <summary>
        /// Edge-docked companion window built by HideShow. While it is non-null the board counts as
        /// docked, and InitPageSetting closes it when docking is switched off.
        /// </summary>
        public WinSorption winSorption;
        /// <summary>
        /// One-shot thread-pool timer used by Window_MouseEnter. Each entry disposes the previous
        /// timer and schedules a new one 1000 ms out, so several quick entries lead to a single
        /// SyncDataByCalendar call after the last one. The callback runs off the UI thread.
        /// </summary>
        private Timer _mouseEnterDebounceTimer;
        /// <summary>
        /// 是否有数据
        /// </summary>
        public bool isHaveData;
        /// <summary>
        ///  当前拖动点
        /// </summary>
        private System.Windows.Point draggingPoint;

        /// <summary>
        /// Eight colours from which changeModelListToSchedulerModel picks one at random for a to-do
        /// that has no list_color yet. The picked value is then stored on the item, so later loads
        /// reuse it. ReleaseResources clears and drops this list.
        /// </summary>
        private List<string> colorCollection = new List<string>() { "#5363fa", "#8351f2", "#1E9B84", "#0069C4", "#D4A533", "#D46E54", "#7AA61D", "#D4589F" };
        /// <summary>
        /// Defaults of -1 mean no requested position, because InitPageUI treats any value not
        /// greater than 0 as missing and uses 10 instead. Everything after InitializeComponent runs
        /// inside one try, so a failure part-way, for example a null plugin record, is logged and
        /// the remaining setup steps are skipped.
        /// </summary>
        public WinCalendar(double left = -1, double top = -1)
        {
            InitializeComponent();
            try
            {
                // The board id comes from the fixed-board map under CString.calender. When it is
                // empty, the fixed boards are reloaded once and the lookup is repeated before
                // anything depends on boardId.
                this.boardId = CState.FixBoard[CString.calender];
                if (string.IsNullOrEmpty(boardId))
                {
                    CState.appData.appFixBoard.LoadFixBoard();
                    this.boardId = CState.FixBoard[CString.calender];
                }
                // The plugin record supplies the id passed to both menus here and, later, the lock
                // state, position, opacity, colours, window mode and docking flag; the rest of the
                // class reads it through this field.
                this.modelPlugin = CState.appData.appPluginData.GetFixPluginByBoardId(boardId);
                this.pluginId = modelPlugin.pluginId;
                this.SettingMenu.PluginId = this.pluginId;
                this.WidgetSet.PluginId = this.pluginId;
                this.SettingMenu.BdMain.CornerRadius = new CornerRadius(0);
                // The dark theme gets a primary background whose opacity is 0, so the scheduler
                // paints no opaque backdrop over the board's own semi-transparent background.
                var theme = new Windows11DarkThemeSettings
                {
                    PrimaryBackground = new SolidColorBrush
                    {
                        Color = (Color)ColorConverter.ConvertFromString("#FF1C1C1C"),
                        Opacity = 0.0
                    },
                    Palette = Windows11Palette.AmberDark
                };
                // Any exception from registering the theme settings is swallowed, so the scheduler
                // and window setup below still run.
                try
                {
                    SfSkinManager.RegisterThemeSettings("Windows11Dark", theme);
                }
                catch
                {
                }
                // Day-based views label the time ruler in 24-hour form with one slot per hour.
                this.Schedule.DaysViewSettings.TimeRulerFormat = "HH:mm";
                this.Schedule.DaysViewSettings.TimeInterval = new TimeSpan(1, 0, 0);
                // Schedule.Tag serves as a drag-in-progress flag: Schedule_AppointmentDragOver
                // sets it to true, Schedule_AppointmentDropping resets it, and Window_MouseLeave
                // does not dock the board while it is true. It must start as a bool because
                // Window_MouseLeave unboxes it.
                this.Schedule.Tag = false;
                // Wires the eight edge rectangles as resize handles; SetBorderVisiable later
                // shows, hides and fills the same eight rectangles.
                new ResizeWinHelper2(this, this.ResizeTopLeft, this.ResizeTop, this.ResizeTopRight, this.ResizeLeft, this.ResizeRight, this.ResizeBottomLeft, this.ResizeBottom, this.ResizeBottomRight);
                this.InitPageUI(left, top);
                this.SourceInitialized += WinCalendar_SourceInitialized;
                // Preview events reach this window before its children do. Resizing is therefore
                // off for the whole time the left button is down anywhere in the board, and the
                // button-up handler below turns it back on.
                this.PreviewMouseLeftButtonDown += (sender, e) =>
                {
                    if (e.LeftButton == MouseButtonState.Pressed)
                    {
                        if (this.ResizeMode != ResizeMode.NoResize)
                        {
                            this.ResizeMode = ResizeMode.NoResize;
                        }
                    }
                };
                this.PreviewMouseLeftButtonUp += (sender, e) =>
                {
                    if (this.ResizeMode == ResizeMode.NoResize)
                    {
                        this.ResizeMode = ResizeMode.CanResize;
                    }
                };
            }
            catch (Exception ex)
            {
                // Any failure during construction is logged under this label; the window object
                // still exists, with whatever fields were set before the failure.
                WriteLog.Write("Calendar Initialize", ex);
            }
        }

        /// <summary>
        /// Runs once the native window exists. It sizes the settings menu to the window and gives
        /// its scroll area 64 units less, the same rule Window_SizeChanged applies later.
        /// </summary>
        private void WinCalendar_SourceInitialized(object sender, EventArgs e)
        {
            this.SettingMenu.Height = this.ActualHeight;
            this.SettingMenu.UpdateScrollHeight(this.Height - 64);
        }

        /// <summary>
        /// 初始化控制
        /// </summary>
        private void InitPageUI(double left, double top)
        {
            // Icons come from the shared brush cache by key. The expand arrow starts pointing
            // left, meaning collapsed, and the expand branches further down switch it to the
            // right-pointing brush.
            this.BtnNetwork.Background = GlobalGdiResources.GetBrush("Ndisconnection");
            this.BtnLock.Background = GlobalGdiResources.GetBrush("_lock");
            this.BtnAdd.Background = GlobalGdiResources.GetBrush("NAddWhite");
            this.BtnSetting.Background = GlobalGdiResources.GetBrush("Nsetting");
            this.GdExpandTodo.Background = GlobalGdiResources.GetBrush("arrow_left");
            this.GridDragFlag.Background = GlobalGdiResources.GetBrush("NDrag");

            // Tooltips and the to-do header and hint texts are attached by resource key through
            // ResourceUtils, so their wording comes from the loaded language resources.
            ResourceUtils.SetDynamicResourceKey(BtnNetwork, Grid.ToolTipProperty, "ButtonNetworkTip");
            ResourceUtils.SetDynamicResourceKey(BtnLock, Grid.ToolTipProperty, "ButtonLockTip");
            ResourceUtils.SetDynamicResourceKey(BtnAdd, Grid.ToolTipProperty, "ButtonAddProgrammeTip");
            ResourceUtils.SetDynamicResourceKey(BtnSetting, Grid.ToolTipProperty, "ButtonSettingTip");
            ResourceUtils.SetDynamicResourceKey(TbTodoText, TextBlock.TextProperty, "TodoCalendarTitle");
            ResourceUtils.SetDynamicResourceKey(TbTodoText, Grid.ToolTipProperty, "TodoCalendarTitleTip");
            ResourceUtils.SetDynamicResourceKey(TbTodoNote, TextBlock.TextProperty, "TodoDragNoteText");

            // Lock state is stored as an int on the plugin record: 1 means locked and any other
            // value unlocked. LockBoard writes it back in the same form.
            this.pageLock = this.modelPlugin.isLock == 1 ? true : false;
            this.SettingMenu.UpdateLockStatus(pageLock);
            // Board type 0 matches the constant boardType property of this class.
            this.SettingMenu.UpdateBoardType(0);
            this.SettingMenu.Height = this.ActualHeight;
            this.SettingMenu.UpdateScrollHeight(this.Height - 64);
            // FitterUi adjusts the settings-menu animation width for the current language before
            // the menu can first open.
            FitterUi();

            // A requested coordinate counts only when it is greater than 0; 0 or the -1 default
            // falls back to 10. A board with no stored position opens 800 wide and 600 high, and
            // 600 by 600 is also the minimum set below.
            double useTop = top > 0 ? top : 10;
            double useLeft = left > 0 ? left : 10;
            double useHeight = 600;
            double useWidth = 600;

            string position = this.modelPlugin.Position;
            if (string.IsNullOrEmpty(position))
            {
                this.Top = useTop;
                this.Left = useLeft;
                this.Height = useHeight;
                this.Width = 800;
            }
            else
            {
                // The stored position has the form width_height_left_top, as written by
                // SaveSetting, for example "820_640_100_50".
                string[] spl = position.Split(new string[] { "_" }, StringSplitOptions.RemoveEmptyEntries);
                if (spl.Length == 4)
                {
                    int result1, result2, result3, result4;
                    bool flag1, flag2, flag3, flag4;
                    flag1 = int.TryParse(spl[0], out result1);
                    flag2 = int.TryParse(spl[1], out result2);
                    flag3 = int.TryParse(spl[2], out result3);
                    flag4 = int.TryParse(spl[3], out result4);
                    // All four parts must parse as integers, or nothing at all is applied and no
                    // default is used. Width and height are taken only when at least 600; left and
                    // top are taken as they are, including negatives. Tracing "820_640_100_50"
                    // gives an 820 by 640 window at (100, 50); "500_640_100_50" keeps the current
                    // width and applies the rest.
                    if (flag1 && flag2 && flag3 && flag4)
                    {
                        if (result1 > 0 && result1 >= useWidth)
                            this.Width = result1;
                        if (result2 > 0 && result2 >= useHeight)
                            this.Height = result2;
                        this.Left = result3;
                        this.Top = result4;
                    }
                }
                else
                {
                    // A string that does not split into exactly four parts is set aside and the
                    // default placement is used instead.
                    this.Top = useTop;
                    this.Left = useLeft;
                    this.Height = useHeight;
                    this.Width = 800;
                }
            }
            // The 600 by 600 minimum matches the threshold used above when deciding whether a
            // stored size is taken.
            this.MinHeight = useHeight;
            this.MinWidth = useWidth;

            // CState.isInitStart forces the side list open for the first board built after it is
            // set, then clears it, so later boards follow the saved calendarExpand setting.
            // Expanding narrows GdScheduler by the side list's width; collapsing in
            // GdExpandTodo_MouseLeftButtonDown adds the same width back.
            if (CState.isInitStart)
            {
                this.GdHeader.Width = 80;
                this.GdExpandTodo.Background = GlobalGdiResources.GetBrush("arrow_right");
                this.GdScheduler.Width = this.GdScheduler.Width - this.SpTodoList.Width;
                this.SpTodoList.Visibility = Visibility.Visible;
                this.isExpand = true;
                CState.isInitStart = false;
            }
            else
            {
                if (CState.appData.appSystemData.systemSetting.calendarExpand == 1)
                {
                    this.GdHeader.Width = 80;
                    this.GdExpandTodo.Background = GlobalGdiResources.GetBrush("arrow_right");
                    this.GdScheduler.Width = this.GdScheduler.Width - this.SpTodoList.Width;
                    this.SpTodoList.Visibility = Visibility.Visible;
                    this.isExpand = true;
                }
                else
                {
                    // When collapsed, the header takes half the window width, minus 70 when that
                    // half is 401 or less. An 800-wide board gives 400 - 70 = 330; a 1000-wide
                    // board gives 500. Window_SizeChanged and the collapse branch of
                    // GdExpandTodo_MouseLeftButtonDown use the same rule.
                    double width = this.Width / 2;
                    this.GdHeader.Width = width > 401 ? width : width - 70;
                    this.SpTodoList.Visibility = Visibility.Hidden;
                    this.isExpand = false;
                }
            }
            // Registers the restored bounds with the docking manager under this board id.
            // Window_LocationChanged and Window_SizeChanged keep the entry current, and HideShow
            // and Window_Closed remove it.
            DockingManager.Update(boardId, this);
        }

        /// <summary>
        /// 根据语言适配UI
        /// </summary>
        private void FitterUi()
        {
            // The first child of the ExpandSetMenu storyboard is the animation that opens the
            // settings menu. Its target width is 122 when CState.sysLanguage is true and 175
            // otherwise. If the menu is already open, meaning its Width is above 0, it is
            // collapsed in either case. If the first child is not a DoubleAnimation, nothing
            // changes.
            var animator = (Resources["ExpandSetMenu"] as Storyboard).Children[0];
            var doubleAnimation = animator as DoubleAnimation;
            if (doubleAnimation != null)
            {
                if (CState.sysLanguage)//中文
                {
                    doubleAnimation.To = 122;
                    if (this.SettingMenu.Width > 0)
                        this.SettingMenu_CloseSetMenu(null, null);
                }
                else
                {
                    doubleAnimation.To = 175;
                    if (this.SettingMenu.Width > 0)
                        this.SettingMenu_CloseSetMenu(null, null);
                }
            }
        }

        /// <summary>
        /// 桌台初始化加载
        /// </summary>
        public void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // InitLoad relies on the fields set by the constructor and creates the brushes
                // that Window_MouseEnter and Window_MouseLeave swap between. It therefore has to
                // finish before the window reacts to the pointer.
                this.InitLoad();
                this.RefreshTaskBar();
                // 关闭Tab切换
                User32Helper.HideWinTab(this);
                // 界面时间最新更新计时器
                freshDateTimeTimer.Interval = TimeSpan.FromSeconds(1);
                freshDateTimeTimer.Tick += FreshDateTimeTimer_Tick;
                // The tick runs once by hand before Start, so calendarNow is seeded from
                // Schedule.DisplayDate without waiting for the first one-second interval.
                FreshDateTimeTimer_Tick(null, null);
                freshDateTimeTimer.Start();
            }
            catch (Exception ex)
            {
                // Load failures are logged and the window stays open with whatever parts finished;
                // in that case the date timer may not have been started.
                WriteLog.Write("Calendar Load", ex);
            }
        }

        /// <summary>
        /// 桌台激活不活动处理
        /// </summary>
        private void Window_Deactivated(object sender, EventArgs e)
        {
            // The settings menu counts as open whenever its Width is above 0; losing focus runs
            // the collapse storyboard.
            if (this.SettingMenu.Width > 0)
            {
                (this.Resources["CollapseSetMenu"] as Storyboard).Begin();
            }
        }

        /// <summary>
        /// 鼠标点击窗体，桌台背景弹射
        /// </summary>
        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Any mouse press in the window collapses an open settings menu.
            // Button_MouseLeftButtonDown marks the settings-button press as handled.
            if (this.SettingMenu.Width > 0)
            {
                (this.Resources["CollapseSetMenu"] as Storyboard).Begin();
            }
        }

        /// <summary>
        /// 记录鼠标按下的瞬间坐标，准备用于拖动
        /// </summary>
        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Dragging is allowed only when the board is unlocked. An open detail popup is
                // closed first, since its position was derived from the board's location. DragMove
                // blocks until the button is released, so AutoDock and SaveSetting see the final
                // position. Exceptions, such as DragMove called without the left button down, are
                // swallowed.
                if (!this.pageLock)
                {
                    if (this.winMainItem != null && this.winMainItem.IsVisible)
                    {
                        this.winMainItem.Close();
                        this.winMainItem = null;
                    }
                    DragMove();
                    DockingManager.AutoDock(this.boardId, this);
                    this.SaveSetting();
                }
            }
            catch
            {
            }
        }

        private void Window_MouseMove(object sender, MouseEventArgs e)
        {
        }

        /// <summary>
        /// 鼠标进入
        /// </summary>
        private void Window_MouseEnter(object sender, MouseEventArgs e)
        {
            // A fully transparent board (Opacity 0) shows the 0.05-opacity brush and its resize
            // borders only while the pointer is over it; Window_MouseLeave swaps back to
            // solidBrushBg. Boards with other opacities keep their own background.
            if (this.modelPlugin.Opacity == 0)
            {
                this.MainBd.Background = this.solidBrushChange;
                this.SetBorderVisiable(Visibility.Visible, this.solidBrushChange);
            }
            // The expand arrow, the drag hint and the tool buttons are shown on hover and hidden
            // again on leave.
            this.GdExpandTodo.Visibility = Visibility.Visible;
            this.TbTodoNote.Visibility = Visibility.Visible;
            this.SetControlVisiable(Visibility.Visible);
            try
            {
                // Disposing and recreating the timer restarts the 1000 ms wait on every entry, and
                // Timeout.Infinite makes it fire once. The sync runs on a thread-pool thread. Any
                // exception while creating the timer is ignored.
                _mouseEnterDebounceTimer?.Dispose();
                _mouseEnterDebounceTimer = new Timer(_ => SyncServerDataForPage.GetInstance().SyncDataByCalendar(), null, 1000, Timeout.Infinite);
            }
            catch
            {
            }
        }

        /// <summary>
        /// 鼠标退出
        /// </summary>
        private void Window_MouseLeave(object sender, MouseEventArgs e)
        {
            // The resting background is restored only when no button is held, so leaving the
            // window in the middle of a drag keeps the hover look.
            if (e.LeftButton == MouseButtonState.Released && this.modelPlugin.Opacity == 0)
            {
                this.MainBd.Background = this.solidBrushBg;
                this.SetBorderVisiable(Visibility.Hidden, this.solidBrushBg);
            }
            this.GdExpandTodo.Visibility = Visibility.Hidden;
            this.TbTodoNote.Visibility = Visibility.Hidden;
            this.SetControlVisiable(Visibility.Collapsed);
            // With docking enabled, the board is handed to HideShow on leave unless either Tag
            // flag is true; the scheduler's flag marks an appointment drag. Both Tags are expected
            // to hold bools, set to false by InitTodoList and the constructor.
            if (this.sorption)
            {
                if (!(bool)this.listTodoView.Tag && !(bool)this.Schedule.Tag)
                {
                    this.HideShow();
                }
            }
            // While docked, the taskbar entry is refreshed again so the board stays out of the
            // taskbar.
            if (this.winSorption != null)
            {
                this.RefreshTaskBar();
            }
        }

        /// <summary>
        /// 收起与弹出
        /// </summary>
        private void HideShow()
        {
            // A docked board that is currently hidden is left alone. Otherwise any existing
            // WinSorption is closed and a fresh one is created, so at most one companion window
            // exists at a time.
            if (this.winSorption != null && Visibility == Visibility.Hidden)
            {
                return;
            }
            if (this.winSorption != null)
            {
                this.winSorption.Close();
                this.winSorption = null;
            }
            this.winSorption = new WinSorption(this);
            // WinMode maps 0 to embed, 1 to normal and 2 to topmost; any other value keeps normal.
            ETypeLayer layer = ETypeLayer.normal;
            switch (modelPlugin.WinMode)
            {
                case 0:
                    layer = ETypeLayer.embed;
                    break;
                case 1:
                    layer = ETypeLayer.normal;
                    break;
                case 2:
                    layer = ETypeLayer.topmost;
                    break;
            }

            // The screen's working area is in device pixels, so it is divided by the DPI scale
            // from the composition target to get WPF units. At 150 % scaling a right edge of 2880
            // becomes 1920. Without a presentation source the scale stays 1.
            System.Windows.Forms.Screen screen = System.Windows.Forms.Screen.FromHandle(new WindowInteropHelper(this).Handle);
            var rect = screen.WorkingArea;
            var scale = 1.0;
            var source = PresentationSource.FromVisual(this);
            if (source != null)
            {
                scale = System.Convert.ToDouble(source.CompositionTarget.TransformToDevice.M11);
            }

            double left = rect.Left / scale;
            double top = rect.Top / scale;
            double right = rect.Right / scale;
            double bottom = rect.Bottom / scale;

            // Edges are tested in the order left, top, right, bottom with a 5-unit tolerance, and
            // only the first match docks. For the matching edge, the board is removed from the
            // docking manager and snapped flush against that edge. WinSorption is placed with edge
            // code 0 to 3 and the localised label, styled for the chosen layer and made topmost.
            var text = ResourceUtils.GetResource("CalendarText");
            if (this.Left <= left + 5)
            {
                DockingManager.Delete(this.boardId);
                this.Left = left;
                this.winSorption.SetSorptionLocation(0, this.Left, this.Top, text);
                CMethodWin.SetFormStyle(this.winSorption, layer);
                this.winSorption.Topmost = true;
            }
            else if (this.Top <= top + 5)
            {
                DockingManager.Delete(this.boardId);
                this.Top = top;
                this.winSorption.SetSorptionLocation(1, this.Left, this.Top, text);
                CMethodWin.SetFormStyle(this.winSorption, layer);
                this.winSorption.Topmost = true;
            }
            else if (this.Left + this.Width >= right - 5)
            {
                DockingManager.Delete(this.boardId);
                this.Left = right - this.Width;
                this.winSorption.SetSorptionLocation(2, this.Left, this.Top, text);
                CMethodWin.SetFormStyle(this.winSorption, layer);
                this.winSorption.Topmost = true;
            }
            else if (this.Top + this.Height >= bottom - 5)
            {
                DockingManager.Delete(this.boardId);
                this.Top = bottom - this.Height;
                this.winSorption.SetSorptionLocation(3, this.Left, this.Top, text);
                CMethodWin.SetFormStyle(this.winSorption, layer);
                this.winSorption.Topmost = true;
            }
            else
            {
                // When the board is not near any edge, the new companion is discarded and the
                // layer style is applied to the board itself instead.
                this.winSorption.Close();
                this.winSorption = null;
                //参数是桌台自身设置
                CMethodWin.SetFormStyle(this, layer);
            }
        }

        /// <summary>
        /// 刷新任务栏
        /// </summary>
        private void RefreshTaskBar()
        {
            // Setting the property to true and then false leaves the board out of the taskbar. The
            // round trip makes WPF apply the change even when the value was already false.
            this.ShowInTaskbar = true;
            this.ShowInTaskbar = false;
        }

        /// <summary>
        /// 边框的可见性设置
        /// </summary>
        /// <param name="state">可见性状态信息</param>
        private void SetBorderVisiable(Visibility state, Brush brush)
        {
            // These are the same eight rectangles that the constructor hands to ResizeWinHelper2.
            // The brush is set together with the visibility, so hidden borders still carry the
            // board's current fill.
            Rectangle[] borders = new Rectangle[] { ResizeTopLeft, ResizeTop, ResizeTopRight, ResizeLeft, ResizeRight, ResizeBottomLeft, ResizeBottom, ResizeBottomRight };
            foreach (var item in borders)
            {
                item.Visibility = state;
                item.Fill = brush;
            }
        }

        /// <summary>
        /// 移动窗体
        /// </summary>
        private void Window_LocationChanged(object sender, EventArgs e)
        {
            // A shown membership mask is a separate owned window, so it is moved along with the
            // board here.
            if (this.winCanlendarMask != null)
            {
                this.winCanlendarMask.Top = this.Top;
                this.winCanlendarMask.Left = this.Left;
            }
            // Every location change updates the docking record and writes the position, so
            // SaveSetting can run many times during one drag.
            DockingManager.Update(this.boardId, this);
            this.SaveSetting();
        }

        /// <summary>
        /// 跟随窗体鼠标改变大小
        /// </summary>
        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The first SizeChanged after creation has a previous size of 0 by 0 and is skipped.
            // Later changes reapply the header-width rule from InitPageUI: 80 when expanded and
            // the half-width rule when collapsed. They also resize the settings menu, update
            // docking and save.
            if (e.PreviousSize != default(System.Windows.Size))
            {
                if (this.isExpand)
                {
                    this.GdHeader.Width = 80;
                }
                else
                {
                    double width = this.Width / 2;
                    this.GdHeader.Width = width > 401 ? width : width - 70;
                }
                this.SettingMenu.Height = this.Height;
                this.SettingMenu.UpdateScrollHeight(this.Height - 64);
                DockingManager.Update(this.boardId, this);
                this.SaveSetting();
            }
        }

        /// <summary>
        /// 桌台关闭
        /// </summary>
        public void Window_Closed(object sender, EventArgs e)
        {
            // Shutdown order matters. The detail popup is closed, the board leaves the docking
            // manager, and the position is saved while modelPlugin still exists. ReleaseResources
            // then sets modelPlugin to null, after which SaveSetting does nothing.
            if (this.winMainItem != null)
            {
                this.winMainItem.Close();
                this.winMainItem = null;
            }

            DockingManager.Delete(this.boardId);
            this.SaveSetting();

            //清理绑定
            BindingOperations.ClearAllBindings(this);
            // 释放资源
            ReleaseResources();
            // 解绑事件
            Loaded -= Window_Loaded;
            MouseMove -= Window_MouseMove;
            MouseEnter -= Window_MouseEnter;
            MouseLeave -= Window_MouseLeave;
            LocationChanged -= Window_LocationChanged;
            SizeChanged -= Window_SizeChanged;
            Closed -= Window_Closed;
            GC.SuppressFinalize(this);
        }

        private void ReleaseResources()
        {
            // The debounce timer is disposed and the UI timer stopped before its field is cleared,
            // so no new callback is scheduled against the fields nulled below. Brushes are frozen
            // before being dropped. After this call, fields such as modelPlugin and
            // colorCollection are null, and any method that reads them would throw.
            _mouseEnterDebounceTimer?.Dispose();
            _mouseEnterDebounceTimer = null;
            freshDateTimeTimer.Stop();
            freshDateTimeTimer = null;
            modelBoard = null;
            modelPlugin = null;
            boardSetting = null;
            solidBrushBg.Freeze();
            solidBrushBg = null;
            solidBrush100.Freeze();
            solidBrush100 = null;
            solidBrushChange.Freeze();
            solidBrushChange = null;
            colorCollection.Clear();
            colorCollection = null;
        }

        /// <summary>
        /// 实时更新时间
        /// </summary>
        private void FreshDateTimeTimer_Tick(object sender, EventArgs e)
        {
            // On the first tick calendarNow is null, so it is taken from Schedule.DisplayDate and
            // nothing else changes. Later ticks compare year, month and day with the current time.
            // When the day rolls over, for example from 23:59:59 to 00:00:00, both calendarNow and
            // the displayed date move to now; a tick on the same day changes nothing.
            var nowDT = CMethod.GetDateTimeNow();
            if (calendarNow.HasValue && this.calendarNow.HasValue)
            {
                if ((calendarNow.Value.Year == nowDT.Year) && (calendarNow.Value.Month == nowDT.Month) &&
                    (calendarNow.Value.Day == nowDT.Day))
                {

                }
                else
                {
                    // DispatcherTimer already ticks on the UI thread, so this Invoke runs the
                    // update at once on that same thread.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        calendarNow = CMethod.GetDateTimeNow();
                        this.Schedule.DisplayDate = CMethod.GetDateTimeNow();
                    });
                }
            }
            else
            {
                calendarNow = this.Schedule.DisplayDate;
            }
        }

        /// <summary>
        /// 未开通付费会员的弹窗提示
        /// </summary>
        public void ShowUnMemberMask()
        {
            // A valid login with more than 0 VIP days removes any shown mask; otherwise the mask
            // is shown if it is not already showing. Both null checks let the call repeat without
            // stacking masks. Off the UI thread, the same logic is marshalled through
            // Dispatcher.Invoke, which blocks the caller until it finishes.
            if (this.Dispatcher.CheckAccess())
            {
                if (CState.loginShare.IsValid() && CState.loginShare.mVipDays > 0)
                {
                    if (this.winCanlendarMask != null)
                    {
                        this.RemoveMask();
                    }
                }
                else
                {
                    if (this.winCanlendarMask == null)
                    {
                        this.ShowMask(this);
                    }
                }
            }
            else
            {
                this.Dispatcher.Invoke(() =>
                {
                    if (CState.loginShare.IsValid() && CState.loginShare.mVipDays > 0)
                    {
                        if (this.winCanlendarMask != null)
                        {
                            this.RemoveMask();
                        }
                    }
                    else
                    {
                        if (this.winCanlendarMask == null)
                        {
                            this.ShowMask(this);
                        }
                    }
                });
            }
        }

        /// <summary>
        /// 遮罩显示，设置遮罩的大小位置，以及缓存桌面原本的内容原型
        /// </summary>
        /// <param name="obj">obj表示遮罩指向的对象为桌台窗体</param>
        private void ShowMask(object obj)
        {
            // A new mask window is created on each call; ShowUnMemberMask calls this only when
            // winCanlendarMask is null.
            this.winCanlendarMask = new WinCanlendarMask();
            Window ownerWin = null;
            if (obj is Window)
            {
                ownerWin = obj as Window;
            }

            // This half-transparent black layer is laid over the board's content. A left press on
            // it drags the board through ShowWindow_MouseLeftButtonDown.
            Grid uiPageGrid = new Grid() { Background = Brushes.Black, Opacity = 0.5 };
            uiPageGrid.MouseLeftButtonDown += this.ShowWindow_MouseLeftButtonDown;

            // The owner's content is detached and becomes child 0 of a new Grid, with the overlay
            // as child 1; RemoveMask depends on the original content staying at index 0. Content
            // is set to null before the element is added to the new Grid, because an element
            // cannot have two visual parents at once.
            var contentTemp = ownerWin.Content as UIElement;
            ownerWin.Content = null;
            var mainGrid = new Grid();
            mainGrid.Children.Add(contentTemp);
            mainGrid.Children.Add(uiPageGrid);
            ownerWin.Content = mainGrid;//设置桌台预览的最低层布局信息

            // The mask window copies the owner's bounds and is owned by it. Window_LocationChanged
            // keeps its Top and Left in step with the board.
            this.winCanlendarMask.Left = ownerWin.Left;
            this.winCanlendarMask.Top = ownerWin.Top;
            this.winCanlendarMask.Height = ownerWin.Height;
            this.winCanlendarMask.Width = ownerWin.Width;
            this.winCanlendarMask.Owner = ownerWin;

            // There are two close paths. CloseMaskClicked removes the mask and closes the whole
            // board; CloseVipMaskClicked only removes the mask.
            this.winCanlendarMask.CloseMaskClicked += this.ShowWindow_CloseMaskClicked;
            this.winCanlendarMask.CloseVipMaskClicked += this.ShowWindow_CloseVipMaskClicked;
            this.winCanlendarMask.Show();
        }

        /// <summary>
        /// 关闭遮罩
        /// </summary>
        private void ShowWindow_CloseMaskClicked(MaskEventArgs e)
        {
            // Removing the mask first puts the original content back before the board is marked
            // closed and shut.
            this.RemoveMask();
            this.CloseCanlendarBoard();
        }

        /// <summary>
        /// 关闭VIP弹窗提示遮罩
        /// </summary>
        private void ShowWindow_CloseVipMaskClicked(MaskEventArgs e)
        {
            this.RemoveMask();
        }

        /// <summary>
        /// Lets the user move the board by pressing on the dark overlay; exceptions from DragMove
        /// are ignored.
        /// </summary>
        private void ShowWindow_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                DragMove();
            }
            catch
            {
            }
        }

        /// <summary>
        /// 移除遮罩
        /// </summary>
        public void RemoveMask()
        {
            // Undoes ShowMask. Child 0 of the wrapper Grid is the original content; it is removed
            // from the Grid before being set back as the owner's Content, so it has a single
            // parent. The mask window is then closed and the field cleared, so ShowUnMemberMask
            // can show it again. Nothing happens when no mask is shown.
            if (this.winCanlendarMask != null)
            {
                var mainGrid = this.winCanlendarMask.Owner.Content as Grid;
                var contentTemp = (VisualTreeHelper.GetChild(mainGrid, 0) as UIElement);//这里的值来自上面原型缓存的值
                mainGrid.Children.Remove(contentTemp);
                this.winCanlendarMask.Owner.Content = contentTemp;
                this.winCanlendarMask.Close();
                this.winCanlendarMask = null;
            }
        }

        /// <summary>
        /// Marks the calendar fixed board as closed (state 0) in storage, clears the shared
        /// window-control references to this board, and closes it, which runs Window_Closed.
        /// </summary>
        private void CloseCanlendarBoard()
        {
            //更改数据库中的信息
            CState.appData.appFixBoard.UpdateFixBoardState(CString.calender, 0);
            //更改界面上的菜单选中状态
            CState.windowControl.IsLockWinCanlendar = false;
            CState.windowControl.winCanlendar = null;
            this.Close();
        }

        /// <summary>
        /// 桌台初始化的数据清除释放等操作
        /// </summary>
        private void InitLoad()
        {
            // A default board setting is added once for this board id if the shared dictionary has
            // none. The steps then run in a fixed order: scheduler styling; plugin display
            // settings, which create the background brushes used by the hover handlers; week start
            // and timeline hours; the network badge; hiding the hover-only controls; and finally
            // the data load.
            if (!CState.appData.dicBoardSetting.ContainsKey(boardId))
            {
                CState.appData.dicBoardSetting.Add(boardId, CState.appData.appBoardData.GetDefaultModelBoardSetting(boardId));
            }
            InitScheduleStyle();
            this.InitPageSetting();
            this.InitPageData();
            this.SetNetworkAlert();
            this.SetControlVisiable(Visibility.Hidden);
            this.GdExpandTodo.Visibility = Visibility.Hidden;
            this.TbTodoNote.Visibility = Visibility.Hidden;
            this.InitData();
        }

        /// <summary>
        /// 初始化时间表样式
        /// </summary>
        private void InitScheduleStyle()
        {
            // The scheduler background is a brush with opacity 0, so the board's own background
            // shows through; the two helpers below clear the backgrounds of the scheduler's inner
            // parts. Errors are logged, and styling stops at that point.
            try
            {
                // 更新前景背景样式
                Schedule.Background = new SolidColorBrush
                {
                    Color = (Color)ColorConverter.ConvertFromString("#FF1C1C1C"),
                    Opacity = 0.0
                };
                SetSchedulerTransparent();
                SetSchedulerWeekTransparent();
            }
            catch (Exception ex)
            {
                WriteLog.Write("Calendar Style Init", ex);
            }
        }

        /// <summary>
        /// 恢复周视图的表格背景色以及标尺与颜色
        /// </summary>
        private void SetSchedulerWeekTransparent()
        {
            try
            {
                // Transparent styles are stored in the scheduler's Resources under the given keys
                // for each cell type. Cells already present in the visual tree are also set
                // directly. Schedule_ViewChanged repeats the direct tree walk after view changes.
                var transparentBrush = new SolidColorBrush(Colors.Transparent);

                // 1. 设置时间槽单元格背景
                var timeSlotCellStyle = new Style(typeof(TimeSlotCell));
                timeSlotCellStyle.Setters.Add(new Setter(BackgroundProperty, transparentBrush));
                Schedule.Resources["SyncfusionTimeSlotCellStyle"] = timeSlotCellStyle;

                // 2. 设置时间标尺单元格背景
                var timeRulerCellStyle = new Style(typeof(TimeRulerCell));
                timeRulerCellStyle.Setters.Add(new Setter(BackgroundProperty, transparentBrush));
                Schedule.Resources["SyncfusionTimeRulerCellStyle"] = timeRulerCellStyle;

                // 3. 设置全天事件区域背景
                var allDayCellStyle = new Style(typeof(AllDayAppointmentViewControl));
                allDayCellStyle.Setters.Add(new Setter(BackgroundProperty, transparentBrush));
                Schedule.Resources["SyncfusionAllDayAppointmentViewControlStyle"] = allDayCellStyle;

                SetChildBackground(this.Schedule, typeof(TimeSlotCell), transparentBrush);
                SetChildBackground(this.Schedule, typeof(TimeRulerCell), transparentBrush);
                SetChildBackground(this.Schedule, typeof(AllDayAppointmentViewControl), transparentBrush);
            }
            catch (Exception ex)
            {
                WriteLog.Write("SetSchedulerWeekTransparent", ex);
            }
        }

        /// <summary>
        /// 递归更新控件的背景色
        /// </summary>
        /// <param name="parent">父节点控件</param>
        /// <param name="targetType">子节点控件类型</param>
        /// <param name="brush">设置的背景色</param>
        private void SetChildBackground(DependencyObject parent, Type targetType, Brush brush)
        {
            try
            {
                // Depth-first walk of the whole visual subtree. A child matches when its type is
                // the target type or derives from it directly; types two or more inheritance steps
                // below the target do not match. Matching elements are cast to Control. An
                // exception ends the loop of the call where it happened, while parent calls go on
                // with their next child.
                int childCount = VisualTreeHelper.GetChildrenCount(parent);
                for (int i = 0; i < childCount; i++)
                {
                    DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                    if (child.GetType() == targetType || child.GetType().BaseType == targetType)
                    {
                        ((Control)child).Background = brush;
                    }

                    SetChildBackground(child, targetType, brush);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// 更改表格的黑色背景为透明背景
        /// </summary>
        private void SetSchedulerTransparent()
        {
            // Reaches the scheduler's internal header and view panels through non-public
            // properties named ScheduleHeaderCell, ScrollPanel, View1 and View2, and gives each
            // header a fully transparent brush. If a property is not found, that step is skipped.
            // The Day branch and the other branch run the same steps.
            Type schedulerType = Schedule.GetType();
            // 设置日期头部
            PropertyInfo headerCellInfo = schedulerType.GetProperty("ScheduleHeaderCell", BindingFlags.NonPublic | BindingFlags.Instance);
            if (headerCellInfo != null)
            {
                SchedulerHeaderControl headerCell = (SchedulerHeaderControl)headerCellInfo.GetValue(Schedule);
                headerCell.Background = new SolidColorBrush
                {
                    Color = (Color)ColorConverter.ConvertFromString("#FF202020"),
                    Opacity = 0.0
                };
            }
            // 设置时间标尺的头部即顶部的矩形
            if (Schedule.ViewType == SchedulerViewType.Day)
            {
                PropertyInfo scrollPanelInfo = schedulerType.GetProperty("ScrollPanel", BindingFlags.NonPublic | BindingFlags.Instance);
                if (scrollPanelInfo != null)
                {
                    ScrollPanel panel = (ScrollPanel)scrollPanelInfo.GetValue(Schedule);
                    Type panelType = panel.GetType();
                    PropertyInfo view1Info = panelType.GetProperty("View1", BindingFlags.NonPublic | BindingFlags.Instance);
                    if (view1Info != null)
                    {
                        ViewPanel view1 = (ViewPanel)view1Info.GetValue(panel);
                        view1.HeaderControl.Background = new SolidColorBrush
                        {
                            Color = (Color)ColorConverter.ConvertFromString("#FF1C1C1C"),
                            Opacity = 0.0
                        };
                    }

                    PropertyInfo view2Info = panelType.GetProperty("View2", BindingFlags.NonPublic | BindingFlags.Instance);
                    if (view2Info != null)
                    {
                        ViewPanel view2 = (ViewPanel)view2Info.GetValue(panel);
                        view2.HeaderControl.Background = new SolidColorBrush
                        {
                            Color = (Color)ColorConverter.ConvertFromString("#FF1C1C1C"),
                            Opacity = 0.0
                        };
                    }
                }
            }
            else
            {
                PropertyInfo scrollPanelInfo = schedulerType.GetProperty("ScrollPanel", BindingFlags.NonPublic | BindingFlags.Instance);
                if (scrollPanelInfo != null)
                {
                    ScrollPanel panel = (ScrollPanel)scrollPanelInfo.GetValue(Schedule);
                    Type panelType = panel.GetType();
                    PropertyInfo view1Info = panelType.GetProperty("View1", BindingFlags.NonPublic | BindingFlags.Instance);
                    if (view1Info != null)
                    {
                        ViewPanel view1 = (ViewPanel)view1Info.GetValue(panel);
                        view1.HeaderControl.Background = new SolidColorBrush
                        {
                            Color = (Color)ColorConverter.ConvertFromString("#FF1C1C1C"),
                            Opacity = 0.0
                        };
                    }

                    PropertyInfo view2Info = panelType.GetProperty("View2", BindingFlags.NonPublic | BindingFlags.Instance);
                    if (view2Info != null)
                    {
                        ViewPanel view2 = (ViewPanel)view2Info.GetValue(panel);
                        view2.HeaderControl.Background = new SolidColorBrush
                        {
                            Color = (Color)ColorConverter.ConvertFromString("#FF1C1C1C"),
                            Opacity = 0.0
                        };
                    }
                }
            }
        }

        /// <summary>
        /// 初始化桌台的显示设置信息
        /// </summary>
        public void InitPageSetting()
        {
            try
            {
                // An Opacity of 0 is replaced by 0.01 for the resting background. The hover brush
                // uses 0.05 and solidBrush100 uses 0.01, all in the plugin's background colour.
                // With Opacity 0 the resize borders start hidden with the 0.01 brush; otherwise
                // they are shown with the resting brush.
                if (this.modelPlugin.Opacity == 0)
                {
                    this.solidBrushBg = new SolidColorBrush(this.modelPlugin.BkgColor) { Opacity = 0.01 };
                }
                else
                {
                    this.solidBrushBg = new SolidColorBrush(this.modelPlugin.BkgColor) { Opacity = this.modelPlugin.Opacity };
                }
                this.MainBd.Background = this.solidBrushBg;

                this.solidBrushChange = new SolidColorBrush(this.modelPlugin.BkgColor) { Opacity = 0.05 };
                this.solidBrush100 = new SolidColorBrush(this.modelPlugin.BkgColor) { Opacity = 0.01 };

                if (this.modelPlugin.Opacity == 0)
                {
                    this.SetBorderVisiable(Visibility.Hidden, this.solidBrush100);
                }
                else
                {
                    this.SetBorderVisiable(Visibility.Visible, this.solidBrushBg);
                }

                if (this.modelPlugin.Opacity <= 0.05)
                {
                    this.MainBorder.BorderBrush = Brushes.Transparent;
                }
                else
                {
                    this.MainBorder.BorderBrush = Brushes.Transparent;
                }

                // The lock state, font size, ellipsis margin and font colour are pushed to
                // MainGrid. The font colour is also copied to appointments that are already
                // loaded.
                this.MainGrid.pageLock = this.pageLock;
                this.MainGrid.mFontSize = this.modelPlugin.FontSize;
                SettingEllipseMargin();
                this.MainGrid.mFontColor = new SolidColorBrush(this.modelPlugin.FontColor);
                this.changeAppointmentFontColor();

                // Layout 0 uses the wider set of margins (23/20/23 main, 18 between items); any
                // other value uses the compact set.
                if (this.modelPlugin.Layout == 0)
                {
                    this.MainGrid.mBoardMarginMain = new Thickness(23, 20, 0, 23);
                    this.MainGrid.mBoardMarginSub = new Thickness(0, 0, 0, 18);
                    this.MainGrid.mBoardMarginSubTwo = new Thickness(0, 18, 0, 0);
                }
                else
                {
                    this.MainGrid.mBoardMarginMain = new Thickness(20, 14, 0, 20);
                    this.MainGrid.mBoardMarginSub = new Thickness(0, 0, 0, 8);
                    this.MainGrid.mBoardMarginSubTwo = new Thickness(0, 10, 0, 0);
                }

                // Docking follows the plugin's Sorption flag. Turning it off makes the board
                // visible again and closes the companion. Turning it on docks at once through
                // HideShow if no companion exists yet.
                this.sorption = this.modelPlugin.Sorption;
                if (!this.sorption)
                {
                    if (this.winSorption != null)
                    {
                        this.Visibility = Visibility.Visible;
                        this.winSorption.Close();
                        this.winSorption = null;
                    }
                }
                else
                {
                    if (this.winSorption == null)
                    {
                        this.HideShow();
                    }
                }
            }
            catch (Exception ex)
            {
                WriteLog.Write("Calendar Setting", ex);
            }
        }

        /// <summary>
        /// 根据字体大小设置省略符位置
        /// </summary>
        private void SettingEllipseMargin()
        {
            // Sizes 14 to 20 each map to a top margin for the ellipsis (5, 6, 8 or 9); any other
            // size leaves the previous margin in place.
            switch (this.modelPlugin.FontSize)
            {
                case 14:
                    this.MainGrid.mEllipseMargin = new Thickness(0, 5, 0, 0);
                    break;
                case 15:
                case 16:
                    this.MainGrid.mEllipseMargin = new Thickness(0, 6, 0, 0);
                    break;
                case 17:
                case 18:
                    this.MainGrid.mEllipseMargin = new Thickness(0, 8, 0, 0);
                    break;
                case 19:
                case 20:
                    this.MainGrid.mEllipseMargin = new Thickness(0, 9, 0, 0);
                    break;
            }
        }

        /// <summary>
        /// 桌台数据初始化
        /// </summary>
        public void InitPageData()
        {
            try
            {
                // WeekStart 0 means Monday and any other value means Sunday. StartHour and EndHour
                // bound the hours shown in day-based views. Exceptions are swallowed, leaving the
                // earlier values in place.
                this.boardSetting = CState.appData.appFixBoard.GetBoardSetting(CString.calender);
                if (this.boardSetting.WeekStart == 0)
                {
                    Schedule.FirstDayOfWeek = DayOfWeek.Monday;
                }
                else
                {
                    Schedule.FirstDayOfWeek = DayOfWeek.Sunday;
                }
                Schedule.DaysViewSettings.StartHour = this.boardSetting.TimeLineStart;
                Schedule.DaysViewSettings.EndHour = this.boardSetting.TimeLineEnd;
            }
            catch
            {

            }
        }

        /// <summary>
        /// 修改行程的字体颜色
        /// </summary>
        private void changeAppointmentFontColor()
        {
            // This runs only when isHaveData is true and ItemsSource is the List<SchedulerModel>
            // set by InitSchedulerData; each model gets MainGrid's font brush. A source of any
            // other collection type would make the cast throw.
            if (this.Schedule.ItemsSource != null && this.isHaveData == true)
            {
                foreach (object obj in (List<SchedulerModel>)this.Schedule.ItemsSource)
                {
                    SchedulerModel calendarModel = (SchedulerModel)obj;
                    calendarModel.ForegroundColor = this.MainGrid.mFontColor;
                }
            }
        }

        /// <summary>
        /// 修改背颜
        /// </summary>
        public void UpdateBackground(double transparency)
        {
            // Transparency is the inverse of opacity: 0.3 gives opacity 0.7, and 1 gives 0.01
            // rather than 0, matching the resting value InitPageSetting uses for a fully
            // transparent board. The existing brush object is changed in place and then
            // reassigned.
            if (transparency == 1)
            {
                this.solidBrushBg.Opacity = 0.01;
            }
            else
            {
                this.solidBrushBg.Opacity = 1 - transparency;
            }
            this.MainBd.Background = this.solidBrushBg;
        }

        /// <summary>
        /// 更改行距
        /// </summary>
        public void UpdateLayout(int layout)
        {
            // Margins for layout 0 and for the compact layout. These values differ slightly from
            // those in InitPageSetting, and mBoardMarginSubTwo is left as it was.
            if (layout == 0)
            {
                this.MainGrid.mBoardMarginMain = new Thickness(24, 19, 0, 24);
                this.MainGrid.mBoardMarginSub = new Thickness(0, 0, 0, 18);
            }
            else
            {
                this.MainGrid.mBoardMarginMain = new Thickness(20, 15, 0, 20);
                this.MainGrid.mBoardMarginSub = new Thickness(0, 0, 0, 8);
            }
        }

        /// <summary>
        /// 桌台数据读取
        /// </summary>
        public void InitData()
        {
            try
            {
                // Reloads the board record and settings before building either view: modelBoard
                // supplies the tag filter and boardSetting the visibility flags used by
                // InitSchedulerData. The finally block forces two full collections, with a wait
                // for finalizers between them, after every load, successful or not.
                this.FitterUi();
                this.modelBoard = CState.appData.appFixBoard.GetFixBoard(CString.calender);
                this.boardSetting = CState.appData.appFixBoard.GetBoardSetting(CString.calender);
                this.InitTodoList();
                this.InitSchedulerData();
            }
            catch (Exception ex)
            {
                WriteLog.Write("Calendar Data Init", ex);
            }
            finally
            {
                GC.Collect();
                GC.WaitForPendingFinalizers();
                GC.Collect();
            }
        }

        /// <summary>
        /// 加载无日期的待办事件
        /// </summary>
        public void InitTodoList()
        {
            // The side list holds live items (state 0) that have neither a begin nor an end time.
            // They are ordered by stick_timeEx descending, then by create_timeEx ascending.
            SortableObservableCollection<ModelList> todoList = new SortableObservableCollection<ModelList>(
                    CState.appData.dicModelListAll.Where(itemData => itemData.Value.state == 0
                    && string.IsNullOrEmpty(itemData.Value.list_begin_time) && string.IsNullOrEmpty(itemData.Value.list_end_time))
                    .OrderByDescending(itemData => itemData.Value.stick_timeEx).ThenBy(itemData => itemData.Value.create_timeEx)
                    .Select(itemData => itemData.Value)
                    );

            // The list Tag is reset to false because Window_MouseLeave reads it as a bool flag.
            // Callers off the UI thread are marshalled with a blocking Invoke.
            if (this.Dispatcher.CheckAccess())
            {
                listTodoView.ItemsSource = todoList;
                listTodoView.Tag = false;
            }
            else
            {
                this.Dispatcher.Invoke(() =>
                {
                    listTodoView.ItemsSource = todoList;
                    listTodoView.Tag = false;
                });
            }
        }

        /// <summary>
        /// 日视图
        /// </summary>
        public bool IsMonthView()
        {
            // Returns true only for the Day view type and false for any other.
            if (this.Schedule.ViewType == SchedulerViewType.Day)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 桌台时间线修复
        /// </summary>
        public void UpdateTimeLine()
        {
            try
            {
                // Reloads the board setting and reapplies the visible hour range without
                // rebuilding any data.
                this.boardSetting = CState.appData.appFixBoard.GetBoardSetting(CString.calender);
                this.Schedule.DaysViewSettings.StartHour = this.boardSetting.TimeLineStart;
                this.Schedule.DaysViewSettings.EndHour = this.boardSetting.TimeLineEnd;
            }
            catch
            {
            }
        }

        /// <summary>
        /// 记录日程数据集，生成并刷新日历
        /// </summary>
        public void InitSchedulerData()
        {
            // The scheduler source is assembled in three parts. Third-party entries are added only
            // for a valid login with more than 0 VIP days. Dated to-dos are chosen by the board
            // flags and the tag filter. Repeat-plan occurrences come last.
            List<SchedulerModel> calendarData = new List<SchedulerModel>();
            List<string> containTagList = this.modelBoard.board_filter_rule_TagList.contain_tag;
            bool boardSorption = this.boardSetting.Sorption;
            bool boardTodoSorption = this.boardSetting.TodoSorption;
            bool boardDoneSorption = this.boardSetting.DoneSorption;
            if (CState.loginShare.IsValid() && CState.loginShare.mVipDays > 0)
            {
                ThirdProgramme thirdProgramme = new ThirdProgramme();
                // Third-party programme entries receive the board's font colour and the tag
                // filter, and they are added ahead of the to-dos.
                var thirdList = thirdProgramme.GetThirdProgrammeList(new SolidColorBrush(this.boardSetting.FontColor), containTagList);
                calendarData.AddRange(thirdList);
                // Third-party events are added only when the filter is null or empty, contains
                // CState.allTag, or contains the fixed third-party tag string.
                if (containTagList == null || containTagList.Count == 0 || containTagList.Contains(CState.allTag) || containTagList.Contains("microsoft"))
                {
                    ThirdEvents thirdEvents = new ThirdEvents();
                    var eventList = thirdEvents.GetThirdEventList(new SolidColorBrush(this.boardSetting.FontColor));
                    calendarData.AddRange(eventList);
                }
            }
            List<ModelList> todoItems = null;
            if (boardTodoSorption && !boardDoneSorption)
            {
                // 只显示待办事件
                todoItems = CState.appData.dicModelListAll.Where(itemData => itemData.Value.state == 0 && !string.IsNullOrEmpty(itemData.Value.list_begin_time) && itemData.Value.begin_time != null)
                    .OrderBy(itemData => itemData.Value.list_begin_time)
                    .Select(itemData => itemData.Value)
                    .ToList();
            }
            else if (boardTodoSorption && boardDoneSorption)
            {
                if (boardSorption)
                {
                    // Open items plus completed ones finished in the last 24 hours: an item done
                    // 30 hours ago is dropped, and one done 3 hours ago is kept. Items are ordered
                    // by begin text, with open before done on ties.
                    todoItems = CState.appData.dicModelListAll.Where(itemData => !string.IsNullOrEmpty(itemData.Value.list_begin_time) && itemData.Value.begin_time != null && itemData.Value.begin_time != null
                        && (itemData.Value.state == 0 || (itemData.Value.state == 1 && itemData.Value.done_timeEx != null && TimeZoneUtils.ConversionTimeZone(itemData.Value.done_timeEx) >= DateTime.Now.AddDays(-1))))
                        .OrderBy(itemData => itemData.Value.list_begin_time).ThenBy(itemData => itemData.Value.state)
                        .Select(itemData => itemData.Value)
                        .ToList();
                }
                else
                {
                    // Without the one-day limit, every completed item that has a begin time and a
                    // done time is included.
                    todoItems = CState.appData.dicModelListAll.Where(itemData => !string.IsNullOrEmpty(itemData.Value.list_begin_time) && itemData.Value.begin_time != null && itemData.Value.begin_time != null
                        && (itemData.Value.state == 0 || (itemData.Value.state == 1 && itemData.Value.done_timeEx != null)))
                        .OrderBy(itemData => itemData.Value.list_begin_time).ThenBy(itemData => itemData.Value.state)
                        .Select(itemData => itemData.Value)
                        .ToList();
                }
            }
            else if (!boardTodoSorption && boardDoneSorption)
            {
                if (boardSorption)
                {
                    // Completed items only, limited to those done within the last 24 hours.
                    todoItems = CState.appData.dicModelListAll.Where(itemData => !string.IsNullOrEmpty(itemData.Value.list_begin_time) && itemData.Value.begin_time != null && itemData.Value.begin_time != null
                        && (itemData.Value.state == 1 && itemData.Value.done_timeEx != null && TimeZoneUtils.ConversionTimeZone(itemData.Value.done_timeEx) >= DateTime.Now.AddDays(-1)))
                        .OrderBy(itemData => itemData.Value.list_begin_time).ThenBy(itemData => itemData.Value.state)
                        .Select(itemData => itemData.Value)
                        .ToList();
                }
                else
                {
                    todoItems = CState.appData.dicModelListAll.Where(itemData => itemData.Value.state == 1 && !string.IsNullOrEmpty(itemData.Value.list_begin_time) && itemData.Value.begin_time != null && itemData.Value.begin_time != null)
                        .OrderBy(itemData => itemData.Value.list_begin_time)
                        .Select(itemData => itemData.Value)
                        .ToList();
                }
            }
            else
            {
                // With neither flag set, the list is empty and no dated to-dos are shown.
                todoItems = new List<ModelList>();
            }
            // The items are sorted again by begin_time. A repeated list_id keeps its first,
            // earliest entry, and later ones are skipped.
            var queryList2 = todoItems.OrderBy(o => o.begin_time).ToList();
            List<string> repeatList = new List<string>();
            foreach (var model in queryList2)
            {
                if (repeatList.Contains(model.list_id))
                {
                    continue;
                }
                repeatList.Add(model.list_id);
                bool isAdd = false;
                // Tag filter rules: a null or empty filter, or one containing CState.allTag,
                // accepts everything. An item with a null or empty tag list is accepted only if
                // the filter contains CState.noTag; an empty list otherwise falls through to a
                // loop that finds nothing. Any other item is accepted when at least one of its
                // tags is in the filter, so with filter {"work"} an item tagged {"home","work"} is
                // shown.
                if (containTagList == null || containTagList.Count == 0)
                {
                    isAdd = true;
                }
                else if (containTagList.Contains(CState.allTag))
                {
                    isAdd = true;
                }
                else if (model.tag_list == null)
                {
                    isAdd = containTagList.Contains(CState.noTag);
                }
                else if (model.tag_list.Count == 0 && containTagList.Contains(CState.noTag))
                {
                    isAdd = true;
                }
                else
                {
                    foreach (var tagItem in model.tag_list)
                    {
                        if (containTagList.Contains(tagItem))
                        {
                            isAdd = true;
                            break;
                        }
                    }
                }
                if (isAdd)
                {
                    calendarData.Add(this.changeModelListToSchedulerModel(model));
                }
            }
            // Repeat-plan occurrences are appended after the tag filter has run, so this loop does
            // not filter them.
            RepeatPlanSupport repeatPlan = new RepeatPlanSupport();
            calendarData.AddRange(repeatPlan.GetRepeatPlanList(new SolidColorBrush(modelPlugin.FontColor)));
            // Assigning a new list replaces the whole scheduler source; isHaveData then gates
            // changeAppointmentFontColor.
            if (this.Dispatcher.CheckAccess())
            {
                this.Schedule.ItemsSource = calendarData;
            }
            else
            {
                this.Dispatcher.Invoke(() =>
                {
                    this.Schedule.ItemsSource = calendarData;
                });
            }
            this.isHaveData = calendarData.Count > 0;
        }

        /// <summary>
        /// 数据更新后激活刷新
        /// </summary>
        /// <param name="schedulerModel">修改后或新产生的行程</param>
        public void RemoveSchedulerData(SchedulerModel schedulerModel)
        {
            try
            {
                // The item is taken out of the existing list, and the source is set to null before
                // the same list is set back. Assigning the identical reference again would not
                // count as a property change. Nothing happens when the item is not in the list. A
                // source of another type leaves list null, and the resulting exception is logged.
                if (this.Schedule.ItemsSource == null)
                {
                    return;
                }
                var list = this.Schedule.ItemsSource as List<SchedulerModel>;
                if (list.Contains(schedulerModel))
                {
                    list.Remove(schedulerModel);
                    this.Schedule.ItemsSource = null;
                    this.Schedule.ItemsSource = list;
                }
            }
            catch (Exception ex)
            {
                WriteLog.Write("Calendar Data Remove", ex);
            }
        }

        /// <summary>
        /// 代办事项转换成对应的行程
        /// </summary>
        private SchedulerModel changeModelListToSchedulerModel(ModelList item)
        {
            // Requires begin_time to be set, which the selection in InitSchedulerData ensures. The
            // end falls back to the begin time, giving a zero-length appointment. A list_all_day
            // of "1" marks an all-day item; any other value, or null, marks a timed one.
            SchedulerModel calendarModel = new SchedulerModel();
            calendarModel.isThird = false;
            calendarModel.isVirtual = false;
            calendarModel.plan_id = item.plan_id;
            calendarModel.From = item.begin_time.Value;
            calendarModel.To = item.end_time == null || item.begin_time == null ? item.begin_time.Value : item.end_time.Value;
            calendarModel.EventName = item.content;
            calendarModel.IsAllDay = !string.IsNullOrEmpty(item.list_all_day) && item.list_all_day.Equals("1");
            calendarModel.StartTimeZone = string.Empty;
            calendarModel.EndTimeZone = string.Empty;

            // Completed items are drawn grey whatever their colour. An open item without a colour
            // gets one of the eight colours at random, and the choice is saved through
            // ModifyListColor, so it stays the same on the next load.
            if (item.state == 1)
            {
                calendarModel.Color = ColorHelper.GetBrush("#989898");
            }
            else
            {
                if (string.IsNullOrEmpty(item.list_color))
                {
                    Random random = new Random();
                    // 随机生成八种颜色
                    int randomIndex = random.Next(0, 8);
                    item.list_color = this.colorCollection[randomIndex];
                    calendarModel.Color = ColorHelper.GetBrush(item.list_color);
                    CState.appData.appListData.ModifyListColor(item);
                }
                else
                {
                    calendarModel.Color = ColorHelper.GetBrush(item.list_color);
                }
            }

            calendarModel.ForegroundColor = this.MainGrid.mFontColor;
            calendarModel.modelList = item;
            return calendarModel;
        }

        /// <summary>
        /// 更新网络连接失败标识
        /// </summary>
        public void SetNetworkAlert()
        {
            // The badge follows CState.isNetworkDisconnected; calls from other threads are
            // marshalled to the UI thread with a blocking Invoke.
            if (this.Dispatcher.CheckAccess())
            {
                if (CState.isNetworkDisconnected)
                {
                    BtnNetwork.Visibility = Visibility.Visible;
                }
                else
                {
                    BtnNetwork.Visibility = Visibility.Hidden;
                }
            }
            else
            {
                this.Dispatcher.Invoke(() =>
                {
                    if (CState.isNetworkDisconnected)
                    {
                        BtnNetwork.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        BtnNetwork.Visibility = Visibility.Hidden;
                    }
                });
            }
        }

        /// <summary>
        /// 控件状态更新
        /// </summary>
        private void SetControlVisiable(Visibility state)
        {
            // The lock button follows the requested state only while the board is locked; an
            // unlocked board leaves it as LockBoard last set it, which is hidden. The drag handle
            // is hidden on a locked board even when the other controls appear. SetNetworkVisible
            // then adjusts the badge spacing.
            BtnAdd.Visibility = state;
            BtnSetting.Visibility = state;
            if (this.pageLock)
            {
                BtnLock.Visibility = state;
            }
            GridDragFlag.Visibility = state;
            if (state == Visibility.Visible && pageLock)
            {
                GridDragFlag.Visibility = Visibility.Hidden;
            }
            this.SetNetworkVisible();
        }

        /// <summary>
        /// 网络状态控制
        /// </summary>
        private void SetNetworkVisible()
        {
            // The network badge gets a 10-unit right margin while the add or settings button is
            // visible, and no margin otherwise.
            if (BtnSetting.Visibility == Visibility.Visible
                || BtnAdd.Visibility == Visibility.Visible)
            {
                BtnNetwork.Margin = new Thickness(0, 0, 10, 0);
            }
            else
            {
                BtnNetwork.Margin = new Thickness(0, 0, 0, 0);
            }
        }

        /// <summary>
        /// 处理组件删除按钮事件
        /// </summary>
        private void ListItem_BtnDelete(object sender, RoutedEventArgs e)
        {
            // Any path that cannot identify a stored item just reloads the side list. A deletion
            // is soft: state becomes 2 with a fresh modify time, DeleteList persists it, and the
            // side list and other plugin lists are refreshed. When the delete-confirm setting is
            // on, the modal dialog must return true first; a cancelled dialog changes nothing.
            uCalendarTodoItem uListItem = sender as uCalendarTodoItem;
            if (uListItem != null)
            {
                ModelList item = uListItem.DataContext as ModelList;
                if (item != null && !string.IsNullOrEmpty(item.list_id))
                {
                    if ((CState.appData.appSystemData.IsDeleteConfirm()))
                    {
                        // 提示用户确认
                        WinMessage sysConfirm = new WinMessage();
                        sysConfirm.ShowMessage(ResourceUtils.GetResource("DeleteTodoTitleTip"), ResourceUtils.GetResource("DeleteCommonMsg"), ResourceUtils.GetResource("ButtonCancelText"), ResourceUtils.GetResource("ButtonDeleteText"));
                        bool? result = sysConfirm.ShowDialog();
                        if (result.HasValue && result.Value)
                        {
                            if (CState.appData.dicModelListAll.ContainsKey(item.list_id))
                            {
                                item.state = 2;
                                item.modify_timeEx = CMethod.GetDateTimeNow();
                                CState.appData.appListData.DeleteList(item);
                                this.InitTodoList();
                                CState.windowControl.RefreshPluginListData();
                            }
                            else
                            {
                                this.InitTodoList();
                            }
                        }
                    }
                    else
                    {
                        if (CState.appData.dicModelListAll.ContainsKey(item.list_id))
                        {
                            item.state = 2;
                            item.modify_timeEx = CMethod.GetDateTimeNow();
                            CState.appData.appListData.DeleteList(item);
                            this.InitTodoList();
                            CState.windowControl.RefreshPluginListData();
                        }
                        else
                        {
                            this.InitTodoList();
                        }
                    }
                }
                else
                {
                    this.InitTodoList();
                }
            }
            else
            {
                this.InitTodoList();
            }
        }

        /// <summary>
        /// 处理组件详情按钮事件
        /// </summary>
        private void ListItem_BtnDetail(object sender, RoutedEventArgs e)
        {
            // Opens the detail popup for a stored item. A sender that is not a list item, or one
            // with no item id, reloads the side list instead.
            uCalendarTodoItem uListItem = sender as uCalendarTodoItem;
            if (uListItem != null)
            {
                ModelList item = uListItem.DataContext as ModelList;
                if (item != null && !string.IsNullOrEmpty(item.list_id))
                {
                    this.ShowWinMainItem(item, uListItem);
                }
                else
                {
                    this.InitTodoList();
                }
            }
            else
            {
                this.InitTodoList();
            }
        }

        /// <summary>
        /// 修改事项详情窗格，坐标与插件窗格对乐
        /// </summary>
        private void ShowWinMainItem(ModelList item, uCalendarTodoItem uListItem)
        {
            try
            {
                // Unlike the other popup openers, an existing popup is reused rather than
                // recreated. A new Closed handler is attached on each call, and it clears the
                // field when the popup closes.
                if (this.winMainItem == null)
                {
                    this.winMainItem = new WinMainItem();
                }
                this.winMainItem.Topmost = true;
                // 相应关闭时间
                this.winMainItem.Closed += (o1, e1) =>
                {
                    this.winMainItem = null;
                    Keyboard.ClearFocus();
                };

                // The 375-wide popup is centred horizontally over the board, or placed at x 0 when
                // the board's Left is 0 or less. Vertically it sits just below the clicked row.
                // The board's Top plus the pointer's Y in the board, minus the pointer's Y within
                // the row, gives the row's top on screen, and up to 24 more units are added. With
                // Top 100, pointer Y 300 in the board, 10 in the row and a 40-high row, y = 100 +
                // 300 - 10 + 24 + 1 = 415.
                double parentLeft = this.Left;
                double useTop = this.Top;
                double useLeft = 0;
                if (parentLeft > 0)
                {
                    useLeft = (this.Width - 375) / 2 + parentLeft;
                }
                Point pluginPoint = Mouse.GetPosition(this);
                Point listPoint = Mouse.GetPosition(uListItem);
                double offset = (int)(pluginPoint.Y + useTop - listPoint.Y + Math.Min(uListItem.ActualHeight, 24));
                double x = useLeft;
                double y = offset + 1;
                // The computed point is adjusted by MonitorHelper.ClampToScreen for a 375-wide
                // popup before it is applied.
                MonitorHelper.ClampToScreen(this, ref x, ref y, 375, 0);
                this.winMainItem.Left = x;
                this.winMainItem.Top = y;

                this.winMainItem.InitData(item, true);
                this.winMainItem.Show();
                this.winMainItem.Activate();
            }
            catch
            {
                // If anything fails while positioning or showing the popup, the side list is
                // reloaded instead.
                this.InitTodoList();
            }
        }

        /// <summary>
        /// 展开与收起
        /// </summary>
        private void GdExpandTodo_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Collapsing also closes the settings menu and the widget panel if they are open. The
            // header width then follows the half-width rule, and the scheduler regains the side
            // list's width. Expanding sets the header to 80 and narrows the scheduler by the same
            // width. The choice is persisted as calendarExpand (1 expanded, 0 collapsed), which
            // InitPageUI reads on the next start.
            if (this.winMainItem != null)
            {
                this.winMainItem.Close();
                this.winMainItem = null;
            }

            if (this.isExpand)
            {
                if (this.SettingMenu.Width > 0)
                {
                    (this.Resources["CollapseSetMenu"] as Storyboard).Begin();
                }
                if (this.WidgetSet.Height > 0)
                {
                    (this.Resources["CollapseWidgetSet"] as Storyboard).Begin();
                }
                double width = this.Width / 2;
                this.GdHeader.Width = width > 401 ? width : width - 70;
                this.GdExpandTodo.Background = GlobalGdiResources.GetBrush("arrow_left");
                this.GdScheduler.Width = this.GdScheduler.Width + this.SpTodoList.Width;
                this.SpTodoList.Visibility = Visibility.Hidden;
                this.isExpand = false;
                CState.appData.appSystemData.UpdateCalendarExpand(0);
            }
            else
            {
                this.GdHeader.Width = 80;
                this.GdExpandTodo.Background = GlobalGdiResources.GetBrush("arrow_right");
                this.GdScheduler.Width = this.GdScheduler.Width - this.SpTodoList.Width;
                this.SpTodoList.Visibility = Visibility.Visible;
                this.isExpand = true;
                CState.appData.appSystemData.UpdateCalendarExpand(1);
            }
        }

        /// <summary>
        /// 界面按钮点击事件
        /// </summary>
        private void Button_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Header buttons are told apart by identity. The lock button toggles the lock and
            // clears the shared IsLockWinCanlendar flag. The add button closes any open popup and
            // opens a new empty one, centred on the board 50 units below its top and clamped to
            // the screen. The settings button starts the open animation and marks the event
            // handled.
            Grid btn = sender as Grid;
            if (btn != null)
            {
                if (btn.Equals(this.BtnLock))
                {
                    this.LockBoard();
                    CState.windowControl.IsLockWinCanlendar = false;
                }
                else if (btn.Equals(this.BtnAdd))
                {
                    if (this.winMainItem == null)
                    {
                        this.winMainItem = new WinMainItem();
                    }
                    else
                    {
                        this.winMainItem.Close();
                        this.winMainItem = null;
                        this.winMainItem = new WinMainItem();
                    }
                    this.winMainItem.Topmost = true;
                    // 相应关闭事件
                    this.winMainItem.Closed += (o1, e1) =>
                    {
                        this.winMainItem = null;
                    };

                    // 保证创建的行程完全显示出来
                    double x = Left + (ActualWidth - 375) / 2;
                    double y = Top + 50;
                    MonitorHelper.ClampToScreen(this, ref x, ref y, 375, 0);
                    this.winMainItem.Left = x;
                    this.winMainItem.Top = y;

                    this.winMainItem.InitInitialValue(null, false);
                    this.winMainItem.Show();
                    this.winMainItem.Activate();
                }
                else if (btn.Equals(this.BtnSetting))
                {
                    Storyboard closeSettingAni = this.Resources["ExpandSetMenu"] as Storyboard;
                    closeSettingAni.Begin();
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// 收起菜单
        /// </summary>
        private void SettingMenu_CloseSetMenu(object sender, RoutedEventArgs e)
        {
            (this.Resources["CollapseSetMenu"] as Storyboard).Begin();
        }

        /// <summary>
        /// 展开扩展菜单
        /// </summary>
        private void SettingMenu_OpenWidgetSet(object sender, RoutedEventArgs e)
        {
            (this.Resources["CollapseSetMenu"] as Storyboard).Begin();
            (this.Resources["ExpandWidgetSet"] as Storyboard).Begin();
        }

        /// <summary>
        /// 收起扩展菜单
        /// </summary>
        private void CloseWidgetSet_Event(object sender, RoutedEventArgs e)
        {
            (this.Resources["CollapseWidgetSet"] as Storyboard).Begin();
        }

        /// <summary>
        /// 刷新语言
        /// </summary>
        public void RefreshLanguage()
        {
            // A language change only re-runs FitterUi; texts attached by resource key are not
            // touched here.
            this.FitterUi();
        }

        /// <summary>
        /// 锁定桌台
        /// </summary>
        public void LockBoard()
        {
            // Toggles the lock and persists it: MainGrid, the settings menu and the stored plugin
            // record all get the new value. Unlocking hides the lock button, and the drag handle
            // is shown only while unlocked.
            this.pageLock = !this.pageLock;
            this.MainGrid.pageLock = this.pageLock;
            this.modelPlugin.isLock = this.pageLock ? 1 : 0;
            CState.appData.appPluginData.UpdatePluginLock(this.modelPlugin);//更改数据库中的锁定状态，标识整个桌台插件唯一
            this.SettingMenu.UpdateLockStatus(this.pageLock);//锁定按钮更新状态，标识唯一一个按钮
            if (!this.pageLock)
            {
                this.BtnLock.Visibility = Visibility.Hidden;//这里的按钮因为被菜单加持，当菜单关闭后，菜单中的是按钮事件依然存在，只是界面消掉了
            }
            this.GridDragFlag.Visibility = this.pageLock ? Visibility.Hidden : Visibility.Visible;
            SetNetworkVisible();
        }

        /// <summary>
        /// 视图更改
        /// </summary>
        private void OnSchedulerViewChanged(object sender, ViewChangedEventArgs e)
        {
        }

        /// <summary>
        /// 日历视图下，点击头部
        /// </summary>
        private void Schedule_HeaderTapped(object sender, HeaderTappedEventArgs e)
        {
        }

        /// <summary>
        /// Delay timer for reapplying transparency after a view change; Schedule_ViewChanged
        /// replaces it on every change.
        /// </summary>
        private DispatcherTimer _transparentBgTimer;
        /// <summary>
        /// After a view change, any earlier timer is stopped and a new 200 ms timer runs for up to
        /// 10 ticks, about 2 seconds. Each tick clears cell backgrounds, except in Day view, and
        /// clears the header backgrounds. retryCount lives in the closure, so each view change
        /// counts from 0 again. Exceptions in a tick are ignored, and that tick still counts.
        /// </summary>
        private void Schedule_ViewChanged(object sender, ViewChangedEventArgs e)
        {
            try
            {
                // 防抖动处理（连续调用直到视图完全稳定）
                _transparentBgTimer?.Stop();
                int retryCount = 0;

                _transparentBgTimer = new DispatcherTimer
                {
                    Interval = TimeSpan.FromMilliseconds(200)
                };

                _transparentBgTimer.Tick += (s, args) =>
                {
                    try
                    {
                        retryCount++;

                        // 日视图跳过递归遍历
                        if (Schedule.ViewType != SchedulerViewType.Day)
                        {
                            var transparentBrush = new SolidColorBrush(Colors.Transparent);
                            SetChildBackground(this.Schedule, typeof(TimeSlotCell), transparentBrush);
                            SetChildBackground(this.Schedule, typeof(TimeRulerCell), transparentBrush);
                            SetChildBackground(this.Schedule, typeof(AllDayAppointmentViewControl), transparentBrush);
                        }

                        // SetSchedulerTransparent 每次都执行
                        SetSchedulerTransparent();

                        // 达到最大重试次数后停止
                        if (retryCount >= 10)
                        {
                            _transparentBgTimer.Stop();
                        }
                    }
                    catch
                    {
                    }
                };

                _transparentBgTimer.Start();
            }
            catch
            {
            }
        }

        /// <summary>
        /// 窗体右键菜单展开
        /// </summary>
        private void Schedule_SchedulerContextMenuOpening(object sender, SchedulerContextMenuOpeningEventArgs e)
        {
            // On an empty cell, the clicked time is stored in cellDateTime for SchedulerCell_Click
            // and SchedulerCellEx_Click, and the first two menu items become add to-do and add
            // countdown. On an appointment, every menu item is first made visible and the menu is
            // then adapted to the appointment's kind.
            if (e.MenuInfo.Appointment == null)
            {
                this.cellDateTime = e.MenuInfo.DateTime;
                var menu = e.ContextMenu;
                var headerMenu = menu.Items.GetItemAt(0) as MenuItem;
                headerMenu.Header = ResourceUtils.GetResource("ButtonAddTodoText");
                headerMenu.Icon = new Image
                {
                    Source = new BitmapImage(new Uri("/Static/NAddWhite.png", UriKind.Relative)),
                    Width = 14,
                    Height = 14
                };
                var headerMenuEx = menu.Items.GetItemAt(1) as MenuItem;
                headerMenuEx.Header = ResourceUtils.GetResource("ButtonAddCountdownText");
                headerMenuEx.Icon = new Image
                {
                    Source = new BitmapImage(new Uri("/Static/NAddWhite.png", UriKind.Relative)),
                    Width = 14,
                    Height = 14
                };
            }
            else
            {
                var menu = e.ContextMenu;
                for (int i = 0; i < menu.Items.Count; i++)
                {
                    (menu.Items.GetItemAt(i) as MenuItem).Visibility = Visibility.Visible;
                }
                var data = e.MenuInfo.Appointment.Data as SchedulerModel;
                // For a repeat-plan occurrence, items 0 and 1 become edit and delete, and items 2
                // to 9 get colour swatches. The swatch RGB values are the same ones
                // SettingCalendarColor writes.
                if (data.isVirtual)
                {
                    var firstMenu = menu.Items.GetItemAt(0) as MenuItem;
                    firstMenu.Header = ResourceUtils.GetResource("ButtonEditText");
                    firstMenu.Icon = new Image
                    {
                        Source = new BitmapImage(new Uri("/Static/NEdit.png", UriKind.Relative)),
                        Width = 14,
                        Height = 14
                    };
                    var secondMenu = menu.Items.GetItemAt(1) as MenuItem;
                    secondMenu.Header = ResourceUtils.GetResource("ButtonDeleteText");
                    secondMenu.Icon = new Image
                    {
                        Source = new BitmapImage(new Uri("/Static/Ndel2.png", UriKind.Relative)),
                        Width = 14,
                        Height = 14
                    };

                    var colormenu1 = menu.Items.GetItemAt(2) as MenuItem;
                    colormenu1.Icon = new Image
                    {
                        Source = ColorToImage(Color.FromRgb(83, 99, 250)),
                        Width = 14,
                        Height = 14,
                    };
                    var colormenu2 = menu.Items.GetItemAt(3) as MenuItem;
                    colormenu2.Icon = new Image
                    {
                        Source = ColorToImage(Color.FromRgb(30, 155, 132)),
                        Width = 14,
                        Height = 14,
                    };
                    var colormenu3 = menu.Items.GetItemAt(4) as MenuItem;
                    colormenu3.Icon = new Image
                    {
                        Source = ColorToImage(Color.FromRgb(212, 165, 51)),
                        Width = 14,
                        Height = 14
                    };
                    var colormenu4 = menu.Items.GetItemAt(5) as MenuItem;
                    colormenu4.Icon = new Image
                    {
                        Source = ColorToImage(Color.FromRgb(133, 81, 242)),
                        Width = 14,
                        Height = 14
                    };
                    var colormenu5 = menu.Items.GetItemAt(6) as MenuItem;
                    colormenu5.Icon = new Image
                    {
                        Source = ColorToImage(Color.FromRgb(212, 110, 84)),
                        Width = 14,
                        Height = 14
                    };
                    var colormenu6 = menu.Items.GetItemAt(7) as MenuItem;
                    colormenu6.Icon = new Image
                    {
                        Source = ColorToImage(Color.FromRgb(212, 88, 159)),
                        Width = 14,
                        Height = 14
                    };
                    var colormenu7 = menu.Items.GetItemAt(8) as MenuItem;
                    colormenu7.Icon = new Image
                    {
                        Source = ColorToImage(Color.FromRgb(0, 105, 196)),
                        Width = 14,
                        Height = 14
                    };
                    var colormenu8 = menu.Items.GetItemAt(9) as MenuItem;
                    colormenu8.Icon = new Image
                    {
                        Source = ColorToImage(Color.FromRgb(122, 166, 29)),
                        Width = 14,
                        Height = 14
                    };
                }
                else if (data.isThird)
                {
                    (menu.Items.GetItemAt(0) as MenuItem).Visibility = Visibility.Hidden;
                    (menu.Items.GetItemAt(1) as MenuItem).Visibility = Visibility.Hidden;

                    // For a third-party entry, the first two items were hidden just above, leaving
                    // only the colour swatches, which are filled the same way.
                    var colormenu1 = menu.Items.GetItemAt(2) as MenuItem;
                    colormenu1.Icon = new Image
                    {
                        Source = ColorToImage(Color.FromRgb(83, 99, 250)),
                        Width = 14,
                        Height = 14
                    };
                    var colormenu2 = menu.Items.GetItemAt(3) as MenuItem;
                    colormenu2.Icon = new Image
                    {
                        Source = ColorToImage(Color.FromRgb(30, 155, 132)),
                        Width = 14,
                        Height = 14
                    };
                    var colormenu3 = menu.Items.GetItemAt(4) as MenuItem;
                    colormenu3.Icon = new Image
                    {
                        Source = ColorToImage(Color.FromRgb(212, 165, 51)),
                        Width = 14,
                        Height = 14
                    };
                    var colormenu4 = menu.Items.GetItemAt(5) as MenuItem;
                    colormenu4.Icon = new Image
                    {
                        Source = ColorToImage(Color.FromRgb(133, 81, 242)),
                        Width = 14,
                        Height = 14
                    };
                    var colormenu5 = menu.Items.GetItemAt(6) as MenuItem;
                    colormenu5.Icon = new Image
                    {
                        Source = ColorToImage(Color.FromRgb(212, 110, 84)),
                        Width = 14,
                        Height = 14
                    };
                    var colormenu6 = menu.Items.GetItemAt(7) as MenuItem;
                    colormenu6.Icon = new Image
                    {
                        Source = ColorToImage(Color.FromRgb(212, 88, 159)),
                        Width = 14,
                        Height = 14
                    };
                    var colormenu7 = menu.Items.GetItemAt(8) as MenuItem;
                    colormenu7.Icon = new Image
                    {
                        Source = ColorToImage(Color.FromRgb(0, 105, 196)),
                        Width = 14,
                        Height = 14
                    };
                    var colormenu8 = menu.Items.GetItemAt(9) as MenuItem;
                    colormenu8.Icon = new Image
                    {
                        Source = ColorToImage(Color.FromRgb(122, 166, 29)),
                        Width = 14,
                        Height = 14
                    };
                }
                else
                {
                    // A plain entry without a to-do record cancels the menu. Otherwise item 0
                    // reads complete for an open item and restore for a completed one; other
                    // states leave its header as it was.
                    if (data.modelList == null)
                    {
                        ((System.ComponentModel.CancelEventArgs)e).Cancel = true;
                        return;
                    }

                    var firstMenu = menu.Items.GetItemAt(0) as MenuItem;
                    if (data.modelList.state == 0)
                    {
                        firstMenu.Header = ResourceUtils.GetResource("ButtonCompleteText");
                        firstMenu.Icon = new Image
                        {
                            Source = new BitmapImage(new Uri("/Static/Ndone.png", UriKind.Relative)),
                            Width = 14,
                            Height = 14
                        };
                    }
                    else if (data.modelList.state == 1)
                    {
                        firstMenu.Header = ResourceUtils.GetResource("ButtonRestoreText");
                        firstMenu.Icon = new Image
                        {
                            Source = new BitmapImage(new Uri("/Static/tipBack.png", UriKind.Relative)),
                            Width = 14,
                            Height = 14
                        };
                    }
                    var secondMenu = menu.Items.GetItemAt(1) as MenuItem;
                    secondMenu.Header = ResourceUtils.GetResource("ButtonDeleteText");
                    secondMenu.Icon = new Image
                    {
                        Source = new BitmapImage(new Uri("/Static/Ndel2.png", UriKind.Relative)),
                        Width = 14,
                        Height = 14
                    };

                    var colormenu1 = menu.Items.GetItemAt(2) as MenuItem;
                    colormenu1.Icon = new Image
                    {
                        Source = ColorToImage(Color.FromRgb(83, 99, 250)),
                        Width = 14,
                        Height = 14
                    };
                    var colormenu2 = menu.Items.GetItemAt(3) as MenuItem;
                    colormenu2.Icon = new Image
                    {
                        Source = ColorToImage(Color.FromRgb(30, 155, 132)),
                        Width = 14,
                        Height = 14
                    };
                    var colormenu3 = menu.Items.GetItemAt(4) as MenuItem;
                    colormenu3.Icon = new Image
                    {
                        Source = ColorToImage(Color.FromRgb(212, 165, 51)),
                        Width = 14,
                        Height = 14
                    };
                    var colormenu4 = menu.Items.GetItemAt(5) as MenuItem;
                    colormenu4.Icon = new Image
                    {
                        Source = ColorToImage(Color.FromRgb(133, 81, 242)),
                        Width = 14,
                        Height = 14
                    };
                    var colormenu5 = menu.Items.GetItemAt(6) as MenuItem;
                    colormenu5.Icon = new Image
                    {
                        Source = ColorToImage(Color.FromRgb(212, 110, 84)),
                        Width = 14,
                        Height = 14
                    };
                    var colormenu6 = menu.Items.GetItemAt(7) as MenuItem;
                    colormenu6.Icon = new Image
                    {
                        Source = ColorToImage(Color.FromRgb(212, 88, 159)),
                        Width = 14,
                        Height = 14
                    };
                    var colormenu7 = menu.Items.GetItemAt(8) as MenuItem;
                    colormenu7.Icon = new Image
                    {
                        Source = ColorToImage(Color.FromRgb(0, 105, 196)),
                        Width = 14,
                        Height = 14
                    };
                    var colormenu8 = menu.Items.GetItemAt(9) as MenuItem;
                    colormenu8.Icon = new Image
                    {
                        Source = ColorToImage(Color.FromRgb(122, 166, 29)),
                        Width = 14,
                        Height = 14
                    };
                }
            }
        }

        private ImageSource ColorToImage(Color color)
        {
            // Builds a 1 by 1 pixel bitmap at 96 DPI filled with the colour; the menu's Image
            // stretches it to a 14 by 14 swatch.
            var bitmap = new RenderTargetBitmap(1, 1, 96, 96, PixelFormats.Pbgra32);
            var drawingVisual = new DrawingVisual();
            using (var dc = drawingVisual.RenderOpen())
            {
                dc.DrawRectangle(new SolidColorBrush(color), null, new System.Windows.Rect(0, 0, 1, 1));
            }
            bitmap.Render(drawingVisual);
            return bitmap;
        }

        /// <summary>
        /// 单击会议插入
        /// </summary>
        private void SchedulerCell_Click(object sender, RoutedEventArgs e)
        {
            // Opens a new-item popup for the time stored by the context menu, replacing any open
            // popup. x centres the 375-wide popup over the scheduler area, placed after the side
            // list when it is shown. With Left 100, a 300-wide list and a 575-wide scheduler, x =
            // 100 + 300 + 20 + 100 = 520; y is 50 below the board's top.
            if (this.winMainItem == null)
            {
                this.winMainItem = new WinMainItem();
            }
            else
            {
                this.winMainItem.Close();
                this.winMainItem = null;
                this.winMainItem = new WinMainItem();
            }
            this.winMainItem.Topmost = true;
            // 相应关闭时间
            this.winMainItem.Closed += (o1, e1) =>
            {
                this.winMainItem = null;
            };

            // 保证创建的代办完全显示出来
            double todoOffset = 0;
            if (this.SpTodoList.Visibility == Visibility.Visible)
            {
                todoOffset = this.SpTodoList.Width;
            }
            double x = Left + todoOffset + 20 + (this.GdScheduler.ActualWidth - 375) / 2;
            double y = Top + 50;
            MonitorHelper.ClampToScreen(this, ref x, ref y, 375, 0);
            this.winMainItem.Left = x;
            this.winMainItem.Top = y;

            // Day view starts the new item from the clicked day and other views from the clicked
            // hour. SchedulerCellEx_Click makes the same calls with the last argument set to true.
            if (this.Schedule.ViewType == SchedulerViewType.Day)
            {
                this.winMainItem.InitDayInitialValue(this.cellDateTime.Value, true, false);
            }
            else
            {
                this.winMainItem.InitHourInitialValue(this.cellDateTime.Value, true, false);
            }

            this.winMainItem.Show();
            this.winMainItem.Activate();
        }

        /// <summary>
        /// 倒数日插入
        /// </summary>
        private void SchedulerCellEx_Click(object sender, RoutedEventArgs e)
        {
            // Uses the same placement formula and popup replacement as SchedulerCell_Click, with
            // cellDateTime taken from the context menu. The difference in the initial-value call
            // is the final argument, which is true here.
            if (this.winMainItem == null)
            {
                this.winMainItem = new WinMainItem();
            }
            else
            {
                this.winMainItem.Close();
                this.winMainItem = null;
                this.winMainItem = new WinMainItem();
            }
            this.winMainItem.Topmost = true;
            // 相应关闭时间
            this.winMainItem.Closed += (o1, e1) =>
            {
                this.winMainItem = null;
            };

            // 保证创建的代办完全显示出来
            double todoOffset = 0;
            if (this.SpTodoList.Visibility == Visibility.Visible)
            {
                todoOffset = this.SpTodoList.Width;
            }
            double x = Left + todoOffset + 20 + (this.GdScheduler.ActualWidth - 375) / 2;
            double y = Top + 50;
            this.winMainItem.Left = x;
            this.winMainItem.Top = y;

            if (this.Schedule.ViewType == SchedulerViewType.Day)
            {
                this.winMainItem.InitDayInitialValue(this.cellDateTime.Value, true, true);
            }
            else
            {
                this.winMainItem.InitHourInitialValue(this.cellDateTime.Value, true, true);
            }

            this.winMainItem.Show();
            this.winMainItem.Activate();
        }

        /// <summary>
        /// 修改当前菜单绑定的计划
        /// </summary>
        private void AppointmentEdit_Click(object sender, RoutedEventArgs e)
        {
            // A repeat-plan occurrence opens its plan settings. For a to-do, the first menu item
            // toggles completion. An open item gets state 1, a done time and a modify time, is
            // saved through DoneList, and loses its reminder job. A completed item leaves the done
            // collection, gets state 0 with no done time, is saved, and gets its reminder job back
            // when it has both a remind date and a remind time. Other plugin views are then
            // refreshed and the scheduler rebuilt.
            MenuItem itemContext = e.Source as MenuItem;
            if (itemContext.DataContext == null)
            {
                return;
            }
            SchedulerContextMenuInfo contextInfo = itemContext.DataContext as SchedulerContextMenuInfo;
            if (contextInfo.Appointment != null)
            {
                SchedulerModel dataModel = contextInfo.Appointment.Data as SchedulerModel;

                if (dataModel.isVirtual)
                {
                    CState.windowControl.ShowRepeatSetting(dataModel.plan_id);
                }
                else
                {
                    if (dataModel.modelList == null)
                    {
                        return;
                    }

                    if (dataModel.modelList.state == 0)
                    {
                        dataModel.modelList.modify_timeEx = CMethod.GetDateTimeNow();
                        dataModel.modelList.done_timeEx = CMethod.GetDateTimeNow();
                        dataModel.modelList.state = 1;
                        CState.appData.appListData.DoneList(dataModel.modelList);
                        // The pending reminder job is keyed by list_id; restoring the item in the
                        // branch below adds it again.
                        SchedulerCenter.Instance.DelScheduleJob(dataModel.modelList.list_id);
                    }
                    else if (dataModel.modelList.state == 1)
                    {
                        CState.appData.appListData.listBingObsDoneNew.Remove(dataModel.modelList);
                        dataModel.modelList.modify_timeEx = CMethod.GetDateTimeNow();
                        dataModel.modelList.done_timeEx = null;
                        dataModel.modelList.state = 0;
                        CState.appData.appListData.ModifyList(dataModel.modelList);

                        if (!string.IsNullOrEmpty(dataModel.modelList.remind_date) && !string.IsNullOrEmpty(dataModel.modelList.remind_time))
                        {
                            // 核心业务逻辑是要被阻塞的
                            SchedulerCenter.Instance.AddScheduleJob(dataModel.modelList);
                        }
                    }
                    CState.windowControl.RefreshPluginListData();
                    CState.windowControl.RefreshPluginScheduleData();
                    this.InitSchedulerData();
                }
            }
        }

        /// <summary>
        /// 删除当前菜单绑定的计划
        /// </summary>
        private void AppointmentDelete_Click(object sender, RoutedEventArgs e)
        {
            // A repeat-plan occurrence deletes its whole plan (state 2) when the plan is found in
            // listBingObsPlan, then rebuilds this view, the other schedule views and the
            // repeat-setting list; a plan that is not found changes nothing. To-do entries are
            // soft-deleted with state 2 and lose their reminder job. With the confirm setting on,
            // both paths need the dialog to return true.
            MenuItem itemContext = e.Source as MenuItem;
            if (itemContext.DataContext == null)
            {
                return;
            }
            SchedulerContextMenuInfo contextInfo = itemContext.DataContext as SchedulerContextMenuInfo;
            if (contextInfo.Appointment != null)
            {
                SchedulerModel dataModel = contextInfo.Appointment.Data as SchedulerModel;
                if (dataModel.isVirtual)
                {
                    if ((CState.appData.appSystemData.IsDeleteConfirm()))
                    {
                        WinMessage sysConfirm = new WinMessage();
                        sysConfirm.ShowMessage(ResourceUtils.GetResource("DeleteRepeatTodoTip"), ResourceUtils.GetResource("DeleteRepeatTodoMsg"), ResourceUtils.GetResource("ButtonCancelText"), ResourceUtils.GetResource("ButtonDeleteText"));
                        bool? result = sysConfirm.ShowDialog();
                        if (result.HasValue && result.Value)
                        {
                            if (CState.appData.listBingObsPlan.ContainsKey(dataModel.plan_id))
                            {
                                ModelPlan plan = CState.appData.listBingObsPlan[dataModel.plan_id];
                                plan.state = 2;
                                plan.modify_timeEx = CMethod.GetDateTimeNow();
                                CState.appData.appPlanData.DeletePlan(plan);
                                this.InitSchedulerData();
                                CState.windowControl.RefreshPluginScheduleData();
                                CState.windowControl.UpdateRepeatSettingList();
                            }
                        }
                    }
                    else
                    {
                        if (CState.appData.listBingObsPlan.ContainsKey(dataModel.plan_id))
                        {
                            ModelPlan plan = CState.appData.listBingObsPlan[dataModel.plan_id];
                            plan.state = 2;
                            plan.modify_timeEx = CMethod.GetDateTimeNow();
                            CState.appData.appPlanData.DeletePlan(plan);
                            this.InitSchedulerData();
                            CState.windowControl.RefreshPluginScheduleData();
                            CState.windowControl.UpdateRepeatSettingList();
                        }
                    }
                }
                else
                {
                    if (dataModel.modelList == null)
                    {
                        return;
                    }
                    if ((CState.appData.appSystemData.IsDeleteConfirm()))
                    {
                        WinMessage sysConfirm = new WinMessage();
                        sysConfirm.ShowMessage(ResourceUtils.GetResource("DeleteTodoTitleTip"), ResourceUtils.GetResource("DeleteCommonMsg"), ResourceUtils.GetResource("ButtonCancelText"), ResourceUtils.GetResource("ButtonDeleteText"));
                        bool? result = sysConfirm.ShowDialog();
                        if (result.HasValue && result.Value)
                        {
                            dataModel.modelList.state = 2;
                            dataModel.modelList.modify_timeEx = CMethod.GetDateTimeNow();
                            CState.appData.appListData.DeleteList(dataModel.modelList);
                            CState.windowControl.RefreshPluginListData();
                            CState.windowControl.RefreshPluginScheduleData();
                            this.InitSchedulerData();
                            SchedulerCenter.Instance.DelScheduleJob(dataModel.modelList.list_id);
                        }
                    }
                    else
                    {
                        dataModel.modelList.state = 2;
                        dataModel.modelList.modify_timeEx = CMethod.GetDateTimeNow();
                        CState.appData.appListData.DeleteList(dataModel.modelList);
                        CState.windowControl.RefreshPluginListData();
                        CState.windowControl.RefreshPluginScheduleData();
                        this.InitSchedulerData();
                        SchedulerCenter.Instance.DelScheduleJob(dataModel.modelList.list_id);
                    }
                }
            }
        }

        /// <summary>
        /// 修改当前雷彪颜色
        /// </summary>
        private void AppointmentColor_Click(object sender, RoutedEventArgs e)
        {
            // A repeat plan stores the colour on the plan, recolours every loaded occurrence with
            // the same plan_id, and resets the source so the scheduler redraws. Third-party
            // entries store the colour on their schedule or event record, whichever is present.
            // Plain to-dos store it as list_color, which changeModelListToSchedulerModel reads on
            // the next load.
            MenuItem menuItem = sender as MenuItem;
            if (menuItem.DataContext == null)
            {
                return;
            }
            SchedulerContextMenuInfo contextInfo = menuItem.DataContext as SchedulerContextMenuInfo;
            if (contextInfo.Appointment != null)
            {
                SchedulerModel schedulerModel = contextInfo.Appointment.Data as SchedulerModel;
                if (schedulerModel == null)
                {
                    return;
                }
                if (schedulerModel.isVirtual)
                {
                    string colorValue = this.SettingCalendarColor(menuItem, schedulerModel);
                    CState.appData.appPlanData.ModifyPlanColor(schedulerModel.plan_id, colorValue);

                    try
                    {
                        if (this.Schedule.ItemsSource == null)
                        {
                            return;
                        }
                        var list = this.Schedule.ItemsSource as List<SchedulerModel>;
                        foreach (var schedule in list)
                        {
                            if (schedule.isVirtual && !string.IsNullOrEmpty(schedule.plan_id))
                            {
                                if (schedule.plan_id == schedulerModel.plan_id)
                                {
                                    schedule.Color = ColorHelper.GetBrush(colorValue);
                                }
                            }
                        }
                        this.Schedule.ItemsSource = null;
                        this.Schedule.ItemsSource = list;
                    }
                    catch
                    {
                    }
                }
                else
                {
                    if (schedulerModel.isThird)
                    {
                        if (schedulerModel.schedule != null)
                        {
                            string colorValue = this.SettingCalendarColor(menuItem, schedulerModel);
                            schedulerModel.schedule.event_color = colorValue;
                            CState.appData.appThirdProgrammeData.ModifyProgrammeColor(schedulerModel.schedule);
                        }
                        else if (schedulerModel.events != null)
                        {
                            string colorValue = this.SettingCalendarColor(menuItem, schedulerModel);
                            schedulerModel.events.event_color = colorValue;
                            CState.appData.appEventsData.ModifyEventColor(schedulerModel.events);
                        }
                        return;
                    }

                    if (schedulerModel.modelList == null)
                    {
                        return;
                    }
                    string colorCode = this.SettingCalendarColor(menuItem, schedulerModel);
                    schedulerModel.modelList.list_color = colorCode;
                    CState.appData.appListData.ModifyListColor(schedulerModel.modelList);
                }
            }
        }

        /// <summary>
        /// 单纯设置行程颜色
        /// </summary>
        private string SettingCalendarColor(MenuItem menuItem, SchedulerModel schedulerModel)
        {
            // Maps the menu item's Name to a brush on the model and to the hex string to persist.
            // A name outside the eight known ones returns an empty string and leaves the model's
            // colour unchanged.
            string colorValue = string.Empty;
            if (menuItem.Name == "BlueColor")
            {
                schedulerModel.Color = new SolidColorBrush(Color.FromRgb(83, 99, 250));
                colorValue = "#5363FA";
            }
            else if (menuItem.Name == "GreenColor")
            {
                schedulerModel.Color = new SolidColorBrush(Color.FromRgb(30, 155, 132));
                colorValue = "#1E9B84";
            }
            else if (menuItem.Name == "YellowColor")
            {
                schedulerModel.Color = new SolidColorBrush(Color.FromRgb(212, 165, 51));
                colorValue = "#D4A533";
            }
            else if (menuItem.Name == "PurpleColor")
            {
                schedulerModel.Color = new SolidColorBrush(Color.FromRgb(133, 81, 242));
                colorValue = "#8351f2";
            }
            else if (menuItem.Name == "OrangeColor")
            {
                schedulerModel.Color = new SolidColorBrush(Color.FromRgb(212, 110, 84));
                colorValue = "#D46E54";
            }
            else if (menuItem.Name == "PinkColor")
            {
                schedulerModel.Color = new SolidColorBrush(Color.FromRgb(212, 88, 159));
                colorValue = "#D4589F";
            }
            else if (menuItem.Name == "SkyBlueColor")
            {
                schedulerModel.Color = new SolidColorBrush(Color.FromRgb(0, 105, 196));
                colorValue = "#0069C4";
            }
            else if (menuItem.Name == "GrassGreenColor")
            {
                schedulerModel.Color = new SolidColorBrush(Color.FromRgb(122, 166, 29));
                colorValue = "#7AA61D";
            }
            return colorValue;
        }


        /// <summary>
        /// 填表区域单击事件
        /// </summary>
        private void Scheduler_CellTapped(object sender, CellTappedEventArgs e)
        {
        }

        /// <summary>
        /// 表格双击事件
        /// </summary>
        private void Scheduler_CellDoubleTapped(object sender, CellDoubleTappedEventArgs e)
        {
            // A locked board ignores double taps. On an appointment, only plain to-dos with a
            // stored record open the detail popup; repeat-plan and third-party entries are
            // ignored. On an empty cell, a new-item popup opens at the tapped time, using the day
            // form in Day view and the hour form otherwise.
            if (this.pageLock)
            {
                return;
            }
            if (e.Appointment != null)
            {
                SchedulerModel calendarModel = e.Appointment.Data as SchedulerModel;
                if (calendarModel.isVirtual)
                {
                    return;
                }
                if (calendarModel.isThird)
                {
                    return;
                }
                if (calendarModel.modelList == null)
                {
                    return;
                }
                if (this.winMainItem == null)
                {
                    this.winMainItem = new WinMainItem();
                }
                else
                {
                    this.winMainItem.Close();
                    this.winMainItem = null;
                    this.winMainItem = new WinMainItem();
                }
                this.winMainItem.Topmost = true;
                // 相应关闭时间
                this.winMainItem.Closed += (o1, e1) =>
                {
                    this.winMainItem = null;
                };

                double todoOffset = 0;
                if (this.SpTodoList.Visibility == Visibility.Visible)
                {
                    todoOffset = this.SpTodoList.Width;
                }
                double x = Left + todoOffset + 20 + (this.GdScheduler.ActualWidth - 375) / 2;
                double y = Top + 50;
                MonitorHelper.ClampToScreen(this, ref x, ref y, 375, 0);
                this.winMainItem.Left = x;
                this.winMainItem.Top = y;

                this.winMainItem.InitData(calendarModel.modelList, true);
                this.winMainItem.Show();
                this.winMainItem.Activate();
            }
            else
            {
                if (this.winMainItem == null)
                {
                    this.winMainItem = new WinMainItem();
                }
                else
                {
                    this.winMainItem.Close();
                    this.winMainItem = null;
                    this.winMainItem = new WinMainItem();
                }
                this.winMainItem.Topmost = true;
                // 相应关闭时间
                this.winMainItem.Closed += (o1, e1) =>
                {
                    this.winMainItem = null;
                };

                double todoOffset = 0;
                if (this.SpTodoList.Visibility == Visibility.Visible)
                {
                    todoOffset = this.SpTodoList.Width;
                }
                double x = Left + todoOffset + 20 + (this.GdScheduler.ActualWidth - 375) / 2;
                double y = Top + 50;
                MonitorHelper.ClampToScreen(this, ref x, ref y, 375, 0);
                this.winMainItem.Left = x;
                this.winMainItem.Top = y;

                if (this.Schedule.ViewType == SchedulerViewType.Day)
                {
                    this.winMainItem.InitDayInitialValue(e.DateTime, true, false);
                }
                else
                {
                    this.winMainItem.InitHourInitialValue(e.DateTime, true, false);
                }
                this.winMainItem.Topmost = true;//解决行程弹出窗置底问题
                this.winMainItem.Show();
                this.winMainItem.Activate();
            }
        }

        /// <summary>
        /// 行程单击事件
        /// </summary>
        private void Schedule_AppointmentTapped(object sender, AppointmentTappedArgs e)
        {
        }

        /// <summary>
        /// 调整行程大小
        /// </summary>
        private void Schedule_AppointmentResizing(object sender, AppointmentResizingEventArgs e)
        {
            // Resizing is refused at the start for repeat-plan and third-party entries. On
            // completion, comparing the new start with the model's From shows which edge moved:
            // equal means the end was dragged, and different means the start was.
            if (e.Action == ResizeAction.Start)
            {
                if (e.Appointment != null)
                {
                    SchedulerModel calendarModel = e.Appointment.Data as SchedulerModel;
                    if (calendarModel.isVirtual)
                    {
                        e.CanContinueResize = false;
                        return;
                    }
                    if (calendarModel.isThird)
                    {
                        e.CanContinueResize = false;
                        return;
                    }
                }
            }
            else if (e.Action == ResizeAction.Complete)
            {
                if (e.Appointment != null)
                {
                    SchedulerModel calendarModel = e.Appointment.Data as SchedulerModel;
                    ModelList item = calendarModel.modelList;
                    if (item == null)
                    {
                        return;
                    }
                    // All-day items snap to whole days. A moved end becomes 23:59:59 of that day,
                    // stored as 23:59 by the minute-precision format, and a moved start becomes
                    // 00:00:00. When the new start and end differ, target_date is cleared; when
                    // they are equal it is kept.
                    if (calendarModel.IsAllDay)
                    {
                        if (e.StartTime == calendarModel.From)
                        {
                            // 修改结束时间时，只修改结束时间，到该天的23:59:59
                            if (e.StartTime == e.EndTime)
                            {
                                // 只调整天。起始事件持续24小时
                                DateTime updateEndTime = new DateTime(e.EndTime.Year, e.EndTime.Month, e.EndTime.Day, 23, 59, 59);
                                calendarModel.To = updateEndTime;
                                item.list_end_time = updateEndTime.ToString("yyyy-MM-dd HH:mm");
                                item.modify_timeEx = CMethod.GetDateTimeNow();
                                item.done_timeEx = CMethod.GetDateTimeNow();
                                CState.appData.appListData.ModifyList(calendarModel.modelList);
                                CState.windowControl.RefreshPluginListData();
                                CState.windowControl.RefreshPluginScheduleData();
                            }
                            else
                            {
                                if (!string.IsNullOrEmpty(item.target_date))
                                {
                                    item.target_date = string.Empty;
                                    item.target_dateEx = null;
                                }
                                DateTime updateEndTime = new DateTime(e.EndTime.Year, e.EndTime.Month, e.EndTime.Day, 23, 59, 59);
                                calendarModel.To = updateEndTime;
                                item.list_end_time = updateEndTime.ToString("yyyy-MM-dd HH:mm");
                                item.modify_timeEx = CMethod.GetDateTimeNow();
                                item.done_timeEx = CMethod.GetDateTimeNow();
                                CState.appData.appListData.ModifyList(calendarModel.modelList);
                                CState.windowControl.RefreshPluginListData();
                                CState.windowControl.RefreshPluginScheduleData();
                            }
                        }
                        else
                        {
                            // 修改起始时间时，只修改起始时间，从该天的0:0:0
                            if (e.StartTime == e.EndTime)
                            {
                                DateTime updateStartTime = new DateTime(e.StartTime.Year, e.StartTime.Month, e.StartTime.Day, 0, 0, 0);
                                calendarModel.From = updateStartTime;
                                if (item.begin_time.HasValue)
                                {
                                    // The reminder moves by the same amount as the start. With a
                                    // begin of 09:00 moved to 00:00 on the same day, the shift is
                                    // -9 hours, so a reminder at 08:30 becomes 23:30 on the day
                                    // before. Convert.ToDateTime parses the stored date and time
                                    // with the current culture.
                                    TimeSpan? subTime = updateStartTime.Subtract(item.begin_time.Value);
                                    if (!string.IsNullOrEmpty(item.remind_date) && !string.IsNullOrEmpty(item.remind_time))
                                    {
                                        var mergeRemindTime = Convert.ToDateTime(item.remind_date + " " + item.remind_time);
                                        mergeRemindTime = mergeRemindTime.Add(subTime.Value);
                                        item.remind_date = mergeRemindTime.ToString("yyyy-MM-dd");
                                        item.remind_time = mergeRemindTime.ToString("HH:mm");
                                    }
                                }
                                item.list_begin_time = updateStartTime.ToString("yyyy-MM-dd HH:mm");
                                item.RefreshBeginTime();
                                item.modify_timeEx = CMethod.GetDateTimeNow();
                                item.done_timeEx = CMethod.GetDateTimeNow();
                                CState.appData.appListData.ModifyList(calendarModel.modelList);
                                CState.windowControl.RefreshPluginListData();
                                CState.windowControl.RefreshPluginScheduleData();

                                // A reminder that is still set after the shift is registered again
                                // with its new time.
                                if (!string.IsNullOrEmpty(item.remind_date) && !string.IsNullOrEmpty(item.remind_time))
                                {
                                    SchedulerCenter.Instance.AddScheduleJob(item);
                                }
                            }
                            else
                            {
                                if (!string.IsNullOrEmpty(item.target_date))
                                {
                                    item.target_date = string.Empty;
                                    item.target_dateEx = null;
                                }
                                DateTime updateStartTime = new DateTime(e.StartTime.Year, e.StartTime.Month, e.StartTime.Day, 0, 0, 0);
                                calendarModel.From = updateStartTime;
                                if (item.begin_time.HasValue)
                                {
                                    TimeSpan? subTime = updateStartTime.Subtract(item.begin_time.Value);
                                    if (!string.IsNullOrEmpty(item.remind_date) && !string.IsNullOrEmpty(item.remind_time))
                                    {
                                        var mergeRemindTime = Convert.ToDateTime(item.remind_date + " " + item.remind_time);
                                        mergeRemindTime = mergeRemindTime.Add(subTime.Value);
                                        item.remind_date = mergeRemindTime.ToString("yyyy-MM-dd");
                                        item.remind_time = mergeRemindTime.ToString("HH:mm");
                                    }
                                }
                                item.list_begin_time = updateStartTime.ToString("yyyy-MM-dd HH:mm");
                                item.RefreshBeginTime();
                                item.modify_timeEx = CMethod.GetDateTimeNow();
                                item.done_timeEx = CMethod.GetDateTimeNow();
                                CState.appData.appListData.ModifyList(calendarModel.modelList);
                                CState.windowControl.RefreshPluginListData();
                                CState.windowControl.RefreshPluginScheduleData();

                                if (!string.IsNullOrEmpty(item.remind_date) && !string.IsNullOrEmpty(item.remind_time))
                                {
                                    SchedulerCenter.Instance.AddScheduleJob(item);
                                }
                            }
                        }
                    }
                    else
                    {
                        // 修改结束时间时，只修改结束时间
                        if (e.StartTime == calendarModel.From)
                        {
                            // Timed items snap the dragged edge to the grid used by
                            // changeDateTime, so an end dropped at 10:52 becomes 11:00.
                            DateTime updateEndTime = changeDateTime(e.EndTime);
                            calendarModel.To = updateEndTime;
                            item.list_end_time = updateEndTime.ToString("yyyy-MM-dd HH:mm");
                            item.modify_timeEx = CMethod.GetDateTimeNow();
                            item.done_timeEx = CMethod.GetDateTimeNow();
                            CState.appData.appListData.ModifyList(calendarModel.modelList);
                            CState.windowControl.RefreshPluginListData();
                            CState.windowControl.RefreshPluginScheduleData();
                        }
                        else
                        {
                            // The start snaps the same way, and the reminder shifts by the
                            // difference between the snapped start and the old begin time.
                            DateTime updateStartTime = changeDateTime(e.StartTime);
                            calendarModel.From = updateStartTime;
                            if (item.begin_time.HasValue)
                            {
                                TimeSpan? subTime = updateStartTime.Subtract(item.begin_time.Value);
                                if (!string.IsNullOrEmpty(item.remind_date) && !string.IsNullOrEmpty(item.remind_time))
                                {
                                    var mergeRemindTime = Convert.ToDateTime(item.remind_date + " " + item.remind_time);
                                    mergeRemindTime = mergeRemindTime.Add(subTime.Value);
                                    item.remind_date = mergeRemindTime.ToString("yyyy-MM-dd");
                                    item.remind_time = mergeRemindTime.ToString("HH:mm");
                                }
                            }
                            item.list_begin_time = updateStartTime.ToString("yyyy-MM-dd HH:mm");
                            item.RefreshBeginTime();
                            item.modify_timeEx = CMethod.GetDateTimeNow();
                            item.done_timeEx = CMethod.GetDateTimeNow();
                            CState.appData.appListData.ModifyList(calendarModel.modelList);
                            CState.windowControl.RefreshPluginListData();
                            CState.windowControl.RefreshPluginScheduleData();

                            if (!string.IsNullOrEmpty(item.remind_date) && !string.IsNullOrEmpty(item.remind_time))
                            {
                                SchedulerCenter.Instance.AddScheduleJob(item);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 取整时间
        /// </summary>
        private DateTime changeDateTime(DateTime dt)
        {
            // Rounds to the quarter hour by bands: minutes 0–9 give :00, 10–19 give :15, 20–39
            // give :30, 40–49 give :45, and 50–59 give the next full hour. Seconds are dropped. So
            // 10:17 and 10:12 both give 10:15, and 23:55 gives 00:00 of the next day through
            // AddHours.
            DateTime result = DateTime.MinValue;

            int minute = dt.Minute;
            if (minute == 0)
            {
                result = new DateTime(dt.Year, dt.Month, dt.Day, dt.Hour, 0, 0);
            }
            else if (minute > 0 && minute < 10)
            {
                result = new DateTime(dt.Year, dt.Month, dt.Day, dt.Hour, 0, 0);
            }
            else if (minute >= 10 && minute < 20)
            {
                result = new DateTime(dt.Year, dt.Month, dt.Day, dt.Hour, 15, 0);
            }
            else if (minute >= 20 && minute < 40)
            {
                result = new DateTime(dt.Year, dt.Month, dt.Day, dt.Hour, 30, 0);
            }
            else if (minute >= 40 && minute < 50)
            {
                result = new DateTime(dt.Year, dt.Month, dt.Day, dt.Hour, 45, 0);
            }
            else if (minute >= 50 && minute < 60)
            {
                result = new DateTime(dt.Year, dt.Month, dt.Day, dt.Hour, 0, 0).AddHours(1);
            }

            return result;
        }

        /// <summary>
        /// 脱拽触发
        /// </summary>
        private void Schedule_AppointmentDragStarting(object sender, AppointmentDragStartingEventArgs e)
        {
            // Cancelling at the start keeps third-party and repeat-plan entries in place; other
            // appointments may be dragged.
            if (e.Appointment != null)
            {
                SchedulerModel calendarModel = e.Appointment.Data as SchedulerModel;
                if (calendarModel.isThird)
                {
                    ((System.ComponentModel.CancelEventArgs)e).Cancel = true;
                    return;
                }
                if (calendarModel.isVirtual)
                {
                    ((System.ComponentModel.CancelEventArgs)e).Cancel = true;
                }
            }
        }

        /// <summary>
        /// 正在脱拽
        /// </summary>
        private void Schedule_AppointmentDragOver(object sender, AppointmentDragOverEventArgs e)
        {
            // 用于动态显示拖动效果
            this.Schedule.Tag = true;
            // The last pointer position during the drag is kept for Schedule_AppointmentDropping,
            // which compares its Y with the all-day strip height to tell a header drop from a grid
            // drop.
            this.draggingPoint = e.DraggingPoint;
        }

        /// <summary>
        /// 行程拖动释放
        /// </summary>
        private void Schedule_AppointmentDropping(object sender, AppointmentDroppingEventArgs e)
        {
            if (e.Appointment != null)
            {
                SchedulerModel calendarModel = e.Appointment.Data as SchedulerModel;
                // The drop time is snapped first with changeDateTime. In Day view only the date
                // changes: the item keeps its hour and minute and its length, any target_date
                // moves to the new day, and the reminder shifts by the same offset.
                DateTime dt = changeDateTime(e.DropTime);
                if (this.Schedule.ViewType == SchedulerViewType.Day)
                {
                    ModelList item = calendarModel.modelList;
                    if (item == null)
                    {
                        ((System.ComponentModel.CancelEventArgs)e).Cancel = true;
                    }
                    if (item.begin_time != null)
                    {
                        if (item.end_time != null && item.begin_time != null)
                        {
                            // 保留原先的时间段长度
                            var dtTime = new DateTime(dt.Year, dt.Month, dt.Day, item.begin_time.Value.Hour, item.begin_time.Value.Minute, 0);
                            // For an item running 09:00–10:30 dropped two days later, it becomes
                            // 09:00–10:30 on that day, and a reminder at 08:45 moves two days as
                            // well.
                            var subTime = new TimeSpan?(dtTime.Subtract(item.begin_time.Value));
                            TimeSpan? durationTime = new TimeSpan?((item.end_time.Value - item.begin_time.Value));
                            if (!string.IsNullOrEmpty(item.remind_date) && !string.IsNullOrEmpty(item.remind_time))
                            {
                                var mergeRemindTime = Convert.ToDateTime(item.remind_date + " " + item.remind_time);
                                mergeRemindTime = mergeRemindTime.Add(subTime.Value);
                                item.remind_date = mergeRemindTime.ToString("yyyy-MM-dd");
                                item.remind_time = mergeRemindTime.ToString("HH:mm");
                            }
                            if (!string.IsNullOrEmpty(item.target_date))
                            {
                                item.target_date = dtTime.ToString("yyyy-MM-dd");
                                item.RefreshTargetDateEx();
                            }
                            item.list_begin_time = dtTime.ToString("yyyy-MM-dd HH:mm");
                            item.RefreshBeginTime();
                            item.list_end_time = dtTime.Add(durationTime.Value).ToString("yyyy-MM-dd HH:mm");
                            item.RefreshEndTime();
                        }
                        else
                        {
                            // 待办事项拖动
                            var dtTime = new DateTime(dt.Year, dt.Month, dt.Day, item.begin_time.Value.Hour, item.begin_time.Value.Minute, 0);
                            TimeSpan? subTime = new TimeSpan?(dtTime.Subtract(item.begin_time.Value));
                            item.list_begin_time = dtTime.ToString("yyyy-MM-dd HH:mm");
                            item.RefreshBeginTime();
                            if (!string.IsNullOrEmpty(item.target_date))
                            {
                                item.target_date = dtTime.ToString("yyyy-MM-dd");
                                item.RefreshTargetDateEx();
                            }
                            if (!string.IsNullOrEmpty(item.remind_date) && !string.IsNullOrEmpty(item.remind_time))
                            {
                                var mergeRemindTime = Convert.ToDateTime(item.remind_date + " " + item.remind_time);
                                mergeRemindTime = mergeRemindTime.Add(subTime.Value);
                                item.remind_date = mergeRemindTime.ToString("yyyy-MM-dd");
                                item.remind_time = mergeRemindTime.ToString("HH:mm");
                            }
                        }
                    }
                    // Each appointment drop is persisted, the other views are refreshed, and the
                    // reminder is re-registered if the item still has one.
                    item.modify_timeEx = CMethod.GetDateTimeNow();
                    item.done_timeEx = CMethod.GetDateTimeNow();
                    CState.appData.appListData.ModifyList(item);
                    CState.windowControl.RefreshPluginListData();
                    CState.windowControl.RefreshPluginScheduleData();
                    if (!string.IsNullOrEmpty(item.remind_date) && !string.IsNullOrEmpty(item.remind_time))
                    {
                        SchedulerCenter.Instance.AddScheduleJob(item);
                    }
                }
                else
                {
                    ModelList item = calendarModel.modelList;
                    if (item == null)
                    {
                        ((System.ComponentModel.CancelEventArgs)e).Cancel = true;
                    }

                    // A drop at exactly midnight can mean the all-day strip or the midnight slot,
                    // so the pointer's Y decides: a Y not above the strip height from
                    // GetAllDayControlHeight counts as the header. An all-day item on the header
                    // stays all-day and moves; dropped lower, it becomes a timed 00:00–01:00 item.
                    // A timed item on the header becomes all-day, where a strip height of 0
                    // accepts Y up to 25; dropped lower, it moves and keeps its length.
                    if (e.DropTime.Hour == 0 && e.DropTime.Minute == 0 && e.DropTime.Second == 0)
                    {
                        // 头部全天区域
                        var controlHeight = this.GetAllDayControlHeight();
                        var pointY = this.draggingPoint.Y;
                        if (calendarModel.IsAllDay && (pointY <= controlHeight))
                        {
                            this.DargToAllDay(calendarModel, item, dt, true);
                        }
                        else if (calendarModel.IsAllDay && (pointY > controlHeight))
                        {
                            // Leaving the header turns the item into a timed one-hour slot at
                            // midnight of the drop day; target_date is cleared and the reminder
                            // shifts by the move.
                            calendarModel.IsAllDay = false;
                            if (!string.IsNullOrEmpty(item.target_date))
                            {
                                item.target_date = string.Empty;
                                item.target_dateEx = null;
                            }
                            item.list_all_day = "0";
                            DateTime updateStartTime = new DateTime(dt.Year, dt.Month, dt.Day, 0, 0, 0);
                            if (item.begin_time.HasValue)
                            {
                                TimeSpan? subTime = updateStartTime.Subtract(item.begin_time.Value);
                                if (!string.IsNullOrEmpty(item.remind_date) && !string.IsNullOrEmpty(item.remind_time))
                                {
                                    var mergeRemindTime = Convert.ToDateTime(item.remind_date + " " + item.remind_time);
                                    mergeRemindTime = mergeRemindTime.Add(subTime.Value);
                                    item.remind_date = mergeRemindTime.ToString("yyyy-MM-dd");
                                    item.remind_time = mergeRemindTime.ToString("HH:mm");
                                }
                            }
                            item.list_begin_time = updateStartTime.ToString("yyyy-MM-dd HH:mm");
                            item.RefreshBeginTime();
                            item.list_end_time = updateStartTime.AddHours(1).ToString("yyyy-MM-dd HH:mm");
                            item.RefreshEndTime();
                            calendarModel.From = item.begin_time.Value;
                            calendarModel.To = item.end_time.Value;
                        }
                        else if (!calendarModel.IsAllDay && (pointY <= controlHeight || (controlHeight == 0 && pointY <= 25)))
                        {
                            this.DargToAllDay(calendarModel, item, dt);
                        }
                        else if (!calendarModel.IsAllDay && (pointY > controlHeight))
                        {
                            // Moves the item to the snapped drop time. With an end, the length is
                            // kept: 09:00–10:30 dropped at 14:07 snaps to 14:00 and becomes
                            // 14:00–15:30, and a reminder at 08:45 shifts 5 hours to 13:45.
                            // Without an end, only the begin moves, and the model shows a
                            // zero-length entry.
                            if (item.begin_time.HasValue)
                            {
                                if (item.begin_time.HasValue)
                                {
                                    // 保留原先的时间段长度
                                    var subTime = new TimeSpan?(dt.Subtract(item.begin_time.Value));
                                    if (item.end_time.HasValue)
                                    {
                                        if (item.end_time.HasValue)
                                        {
                                            TimeSpan? durationTime = new TimeSpan?((item.end_time.Value - item.begin_time.Value));
                                            if (!string.IsNullOrEmpty(item.remind_date) && !string.IsNullOrEmpty(item.remind_time))
                                            {
                                                var mergeRemindTime = Convert.ToDateTime(item.remind_date + " " + item.remind_time);
                                                mergeRemindTime = mergeRemindTime.Add(subTime.Value);
                                                item.remind_date = mergeRemindTime.ToString("yyyy-MM-dd");
                                                item.remind_time = mergeRemindTime.ToString("HH:mm");
                                            }
                                            item.list_begin_time = dt.ToString("yyyy-MM-dd HH:mm");
                                            item.RefreshBeginTime();
                                            item.list_end_time = dt.Add(durationTime.Value).ToString("yyyy-MM-dd HH:mm");
                                            item.RefreshEndTime();
                                            calendarModel.From = item.begin_time.Value;
                                            calendarModel.To = item.end_time.Value;
                                        }
                                    }
                                    else
                                    {
                                        item.list_begin_time = dt.ToString("yyyy-MM-dd HH:mm");
                                        item.RefreshBeginTime();
                                        if (!string.IsNullOrEmpty(item.remind_date) && !string.IsNullOrEmpty(item.remind_time))
                                        {
                                            var mergeRemindTime = Convert.ToDateTime(item.remind_date + " " + item.remind_time);
                                            mergeRemindTime = mergeRemindTime.Add(subTime.Value);
                                            item.remind_date = mergeRemindTime.ToString("yyyy-MM-dd");
                                            item.remind_time = mergeRemindTime.ToString("HH:mm");
                                        }
                                        calendarModel.From = item.begin_time.Value;
                                        calendarModel.To = item.begin_time.Value;
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // A drop at a non-midnight time turns an all-day item into a timed item
                        // that starts at the snapped time and lasts one hour. target_date is
                        // cleared and the reminder shifts by the move.
                        if (calendarModel.IsAllDay)
                        {
                            // 全天行程拖到具体时间
                            calendarModel.IsAllDay = false;
                            if (!string.IsNullOrEmpty(item.target_date))
                            {
                                item.target_date = string.Empty;
                                item.target_dateEx = null;
                            }
                            item.list_all_day = "0";
                            if (item.begin_time.HasValue)
                            {
                                TimeSpan? subTime = dt.Subtract(item.begin_time.Value);
                                if (!string.IsNullOrEmpty(item.remind_date) && !string.IsNullOrEmpty(item.remind_time))
                                {
                                    var mergeRemindTime = Convert.ToDateTime(item.remind_date + " " + item.remind_time);
                                    mergeRemindTime = mergeRemindTime.Add(subTime.Value);
                                    item.remind_date = mergeRemindTime.ToString("yyyy-MM-dd");
                                    item.remind_time = mergeRemindTime.ToString("HH:mm");
                                }
                            }
                            item.list_begin_time = dt.ToString("yyyy-MM-dd HH:mm");
                            item.RefreshBeginTime();
                            item.list_end_time = dt.AddHours(1).ToString("yyyy-MM-dd HH:mm");
                            item.RefreshEndTime();
                            calendarModel.From = item.begin_time.Value;
                            calendarModel.To = item.end_time.Value;
                        }
                        else
                        {
                            // Timed items follow the same move as the midnight case above: the
                            // length is kept when there is an end, otherwise only the begin moves.
                            if (item.begin_time.HasValue)
                            {
                                // 保留原先的时间段长度
                                var subTime = new TimeSpan?(dt.Subtract(item.begin_time.Value));
                                if (item.end_time.HasValue)
                                {
                                    TimeSpan? durationTime = new TimeSpan?((item.end_time.Value - item.begin_time.Value));
                                    if (!string.IsNullOrEmpty(item.remind_date) && !string.IsNullOrEmpty(item.remind_time))
                                    {
                                        var mergeRemindTime = Convert.ToDateTime(item.remind_date + " " + item.remind_time);
                                        mergeRemindTime = mergeRemindTime.Add(subTime.Value);
                                        item.remind_date = mergeRemindTime.ToString("yyyy-MM-dd");
                                        item.remind_time = mergeRemindTime.ToString("HH:mm");
                                    }
                                    item.list_begin_time = dt.ToString("yyyy-MM-dd HH:mm");
                                    item.RefreshBeginTime();
                                    item.list_end_time = dt.Add(durationTime.Value).ToString("yyyy-MM-dd HH:mm");
                                    item.RefreshEndTime();
                                    calendarModel.From = item.begin_time.Value;
                                    calendarModel.To = item.end_time.Value;
                                }
                                else
                                {
                                    item.list_begin_time = dt.ToString("yyyy-MM-dd HH:mm");
                                    item.RefreshBeginTime();
                                    if (!string.IsNullOrEmpty(item.remind_date) && !string.IsNullOrEmpty(item.remind_time))
                                    {
                                        var mergeRemindTime = Convert.ToDateTime(item.remind_date + " " + item.remind_time);
                                        mergeRemindTime = mergeRemindTime.Add(subTime.Value);
                                        item.remind_date = mergeRemindTime.ToString("yyyy-MM-dd");
                                        item.remind_time = mergeRemindTime.ToString("HH:mm");
                                    }
                                    calendarModel.From = item.begin_time.Value;
                                    calendarModel.To = item.begin_time.Value;
                                }
                            }
                        }
                    }
                    item.modify_timeEx = CMethod.GetDateTimeNow();
                    item.done_timeEx = CMethod.GetDateTimeNow();
                    CState.appData.appListData.ModifyList(item);
                    CState.windowControl.RefreshPluginListData();
                    CState.windowControl.RefreshPluginScheduleData();
                    if (!string.IsNullOrEmpty(item.remind_date) && !string.IsNullOrEmpty(item.remind_time))
                    {
                        SchedulerCenter.Instance.AddScheduleJob(item);
                    }
                }

            }
            // The drag flag is cleared after any drop, whether or not an appointment was involved.
            this.Schedule.Tag = false;
        }

        /// <summary>
        /// 拖到头
        /// </summary>
        private void DargToAllDay(SchedulerModel schedulerModel, ModelList item, DateTime dt, bool isSourceAllDay = false)
        {
            // Marks the item all-day and spreads it over the drop day, from 00:00 to 23:59:59,
            // saved as 23:59. target_date follows the new day only when the item was already
            // all-day. The reminder shifts by the snapped drop time minus the old begin, not by
            // the change to midnight. An item without an end becomes a zero-length entry at
            // midnight, and an item without a begin keeps its times.
            schedulerModel.IsAllDay = true;
            item.list_all_day = "1";
            if(isSourceAllDay && !string.IsNullOrEmpty(item.target_date))
            {
                item.target_date = dt.ToString("yyyy-MM-dd");
                item.RefreshTargetDateEx();
            }
            if (item.begin_time.HasValue)
            {
                if (item.begin_time.HasValue)
                {
                    DateTime begin = new DateTime(dt.Year, dt.Month, dt.Day, 0, 0, 0);
                    DateTime end = new DateTime(dt.Year, dt.Month, dt.Day, 23, 59, 59);
                    var subTime = new TimeSpan?(dt.Subtract(item.begin_time.Value));
                    if (item.end_time.HasValue)
                    {
                        if (item.end_time.HasValue)
                        {
                            if (!string.IsNullOrEmpty(item.remind_date) && !string.IsNullOrEmpty(item.remind_time))
                            {
                                var mergeRemindTime = Convert.ToDateTime(item.remind_date + " " + item.remind_time);
                                mergeRemindTime = mergeRemindTime.Add(subTime.Value);
                                item.remind_date = mergeRemindTime.ToString("yyyy-MM-dd");
                                item.remind_time = mergeRemindTime.ToString("HH:mm");
                            }
                            item.list_begin_time = begin.ToString("yyyy-MM-dd HH:mm");
                            item.RefreshBeginTime();
                            item.list_end_time = end.ToString("yyyy-MM-dd HH:mm");
                            item.RefreshEndTime();
                            schedulerModel.From = item.begin_time.Value;
                            schedulerModel.To = item.end_time.Value;
                        }
                    }
                    else
                    {
                        item.list_begin_time = begin.ToString("yyyy-MM-dd HH:mm");
                        item.RefreshBeginTime();
                        if (!string.IsNullOrEmpty(item.remind_date) && !string.IsNullOrEmpty(item.remind_time))
                        {
                            var mergeRemindTime = Convert.ToDateTime(item.remind_date + " " + item.remind_time);
                            mergeRemindTime = mergeRemindTime.Add(subTime.Value);
                            item.remind_date = mergeRemindTime.ToString("yyyy-MM-dd");
                            item.remind_time = mergeRemindTime.ToString("HH:mm");
                        }
                        schedulerModel.From = item.begin_time.Value;
                        schedulerModel.To = item.begin_time.Value;
                    }
                }
            }
        }

        /// <summary>
        /// 获取头部全天区域的高度
        /// </summary>
        private double GetAllDayControlHeight()
        {
            // Walks the non-public properties ScrollPanel, MainView and ViewControl. If any
            // property on that path is missing, the method returns 0, and
            // Schedule_AppointmentDropping then applies its 25-unit fallback.
            PropertyInfo scrollPanelInfo = this.Schedule.GetType().GetProperty("ScrollPanel", System.Reflection.BindingFlags.NonPublic | BindingFlags.Instance);
            if (scrollPanelInfo != null)
            {
                ScrollPanel panel = (ScrollPanel)scrollPanelInfo.GetValue(this.Schedule);
                Type panelType = panel.GetType();
                PropertyInfo view1Info = panelType.GetProperty("MainView", System.Reflection.BindingFlags.NonPublic | BindingFlags.Instance);
                if (view1Info != null)
                {
                    ViewPanel mainView = (ViewPanel)view1Info.GetValue(panel);
                    PropertyInfo viewControlInfo = mainView.GetType().GetProperty("ViewControl", System.Reflection.BindingFlags.NonPublic | BindingFlags.Instance);
                    if (viewControlInfo != null)
                    {
                        // Only a DayViewControl has the header strip. It exists in the day-based
                        // view types; other views fall through to 0.
                        DayViewControl viewControlControl = viewControlInfo.GetValue(mainView) as DayViewControl;
                        if (viewControlControl != null)
                        {
                            return viewControlControl.AllDayPanelHeight;
                        }
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// 保存桌台设置值
        /// </summary>
        private void SaveSetting()
        {
            // Stores width_height_left_top as truncated integers, the format InitPageUI parses. A
            // board 800.6 by 600 at (10.2, 20.9) is saved as "800_600_10_20". Nothing is written
            // once ReleaseResources has cleared modelPlugin.
            if (this.modelPlugin != null)
            {
                this.modelPlugin.Position = string.Format("{0}_{1}_{2}_{3}", (int)this.Width, (int)this.Height, (int)this.Left, (int)this.Top);
                CState.appData.appPluginData.UpdatePluginPosition(this.modelPlugin);
            }
        }
    }
}
