/*
 * Shows a desktop weather board with a clock, the solar and lunar date, current conditions, alerts
 * and an optional six-day forecast list, all read from the shared weather list in CState.appData.
 * The constructor finds the board's plugin record and restores lock state, expansion state and
 * saved position. Window_Loaded starts a one-second timer. The first tick sets calendarNow and
 * then builds settings, the forecast grid and data. Later ticks redraw the clock and schedule
 * delayed weather refreshes when the day changes or six hours pass. Users without VIP days get
 * cleared data and an overlay mask. Moves and resizes are written back to the plugin's Position
 * string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Windows.Threading;
using System.Windows.Resources;
using System.Windows.Interop;
using LorroRix.Common;
using LorroRix.Model;
using LorroRix.EventArg;
using LorroRix.Module;
using LorroRix.ViewCtrl;
using System.Windows.Media.Effects;
using LorroRix.Base;
using LorroRix.Utils;
using System.Runtime.InteropServices;
using System.Globalization;
using LorroRix.Helper;

namespace LorroRix.View
{
    public partial class WinWeather : BaseWindow
    {
        public string boardId { get; set; }
        public string pluginId { get; set; }
        /// <summary>
        /// True when the board is locked. A locked board ignores drag moves and shows BtnLock on
        /// hover; LockBoard flips this and persists it through modelPlugin.isLock.
        /// </summary>
        public bool pageLock = false;

        /// <summary>
        /// Plugin record for this board, holding lock flag, position string, colors, opacity and
        /// layout. The constructor returns early if it cannot be found, and Window_Closed sets it
        /// to null.
        /// </summary>
        private ModelPlugin modelPlugin;
        /// <summary>
        /// Ticks every second on the UI thread once Window_Loaded starts it; drives the clock text
        /// and the day-change and six-hour refresh checks.
        /// </summary>
        private DispatcherTimer freshDateTimeTimer = new DispatcherTimer();
        public int boardType { get; set; }
        public ModelBoardSetting boardSetting;           // 个性设置

        /// <summary>
        /// Background brush built by InitPageSetting. A stored opacity of 0 becomes 0.01, and
        /// UpdateBackground changes it in place, so it must exist before UpdateBackground is
        /// called.
        /// </summary>
        private SolidColorBrush solidBrushBg;
        /// <summary>
        /// Slightly stronger brush (opacity 0.05) swapped in on mouse enter while the stored
        /// opacity is 0, so the nearly invisible board shows its area.
        /// </summary>
        private SolidColorBrush solidBrushChange;
        private bool isNetworkDisconnect;
        /// <summary>
        /// Whether the six-day list is shown. It is read from systemSetting.weatherExpand at start
        /// and toggled by GdExpand_MouseLeftButtonDown, which also persists it.
        /// </summary>
        private bool isExpand;
        /// <summary>
        /// Date and time the display last refreshed. It stays null until the first timer tick, and
        /// InitData and GenerateWeatherGrid depend on it having a value. Later ticks compare it
        /// with the current time to detect a new day or six elapsed hours.
        /// </summary>
        private DateTime? calendarNow;

        /// <summary>
        /// Separate mask window shown over this board for users without VIP days. It is non-null
        /// only while the mask is up, which keeps ShowMask and RemoveMask from stacking or
        /// repeating.
        /// </summary>
        private WinWeatherMask winMask;
        /// <summary>
        /// One shared generator for the random refresh delay, so boards created in quick succession
        /// do not seed identical sequences.
        /// </summary>
        private static readonly Random _waitRandom = new Random();


        /// <summary>
        /// A left or top of -1, or any value not above zero, means no caller-supplied position;
        /// InitPageUI then falls back to 10 for a board with no saved Position.
        /// </summary>
        public WinWeather(double left = -1, double top = -1)
        {
            this.InitializeComponent();

            try
            {
                calendarNow = null;

                // The fixed-board map may not be loaded yet. If the lookup gives nothing, the map
                // is loaded and the lookup is repeated once.
                boardId = CState.FixBoard[CString.weather];
                if (string.IsNullOrEmpty(boardId))
                {
                    CState.appData.appFixBoard.LoadFixBoard();
                    boardId = CState.FixBoard[CString.weather];
                }

                modelPlugin = CState.appData.appPluginData.GetFixPluginByBoardId(boardId);
                if (modelPlugin == null)
                {
                    // Without a plugin record nothing below runs, so menus, lock state, position
                    // and mouse handlers stay unset. The exception is built only so the log has a
                    // message.
                    WriteLog.Write("WinWeather.Init", new Exception("modelPlugin is null"));
                    return;
                }

                pluginId = modelPlugin.pluginId;
                // This board is always type 1; the settings menu and widget panel receive the
                // plugin id and this type before InitPageUI reads modelPlugin.
                boardType = 1;
                SettingMenu.PluginId = pluginId;
                SettingMenu.UpdateBoardType(boardType);
                WidgetSet.PluginId = pluginId;
                WidgetSet.UpdateSource(boardType);

                new ResizeWinHelper2(this, new Rectangle[] { ResizeLeft, ResizeRight });
                InitPageUI(left, top);

                // While the left button is held anywhere in the window, resizing is switched off
                // so a press that starts a drag cannot begin a resize. The matching button-up
                // handler below turns resizing back on.
                this.PreviewMouseLeftButtonDown += new MouseButtonEventHandler((object sender, MouseButtonEventArgs e) =>
                {
                    if (e.LeftButton == MouseButtonState.Pressed)
                    {
                        this.ResizeMode = ResizeMode.NoResize;
                    }
                });
                this.PreviewMouseLeftButtonUp += new MouseButtonEventHandler((object sender, MouseButtonEventArgs e) =>
                {
                    // Restores CanResize only if the down handler switched it off, so another
                    // ResizeMode is not overwritten.
                    if (this.ResizeMode == ResizeMode.NoResize)
                    {
                        this.ResizeMode = ResizeMode.CanResize;
                    }
                });
            }
            catch (Exception ex)
            {
                WriteLog.Write("Weather Initialize", ex);
            }
        }

        /// <summary>
        /// Sets icons and tooltips, then lock state, then the expanded or collapsed look. It then
        /// applies the language-dependent menu width and solar-date visibility. Last it restores
        /// position and width from modelPlugin.Position, which SaveSetting writes as
        /// Width_Height_Left_Top.
        /// </summary>
        private void InitPageUI(double left, double top)
        {
            BtnSetting.Background = GlobalGdiResources.GetBrush("Nsetting");
            BtnLock.Background = GlobalGdiResources.GetBrush("_lock");
                           
            ResourceUtils.SetDynamicResourceKey(BtnLock, Control.ToolTipProperty, "ButtonLockTip");
            ResourceUtils.SetDynamicResourceKey(BtnSetting, Control.ToolTipProperty, "ButtonSettingTip");

            GdLink.Background = GlobalGdiResources.GetBrush("Nturn");

            GdExpand.Background = GlobalGdiResources.GetBrush("arrow_down");
            GdRefreshWeather.Background = GlobalGdiResources.GetBrush("Nrefresh");
            SpWeatherList.Visibility = Visibility.Collapsed;

            pageLock = modelPlugin.isLock == 1;
            SettingMenu.UpdateLockStatus(pageLock);

            // Expanded mode gives the setting menu 400 height with a 336 scroll area; collapsed
            // mode gives 200 with 136. GdExpand_MouseLeftButtonDown uses the same pairs, so change
            // them together.
            if (CState.appData.appSystemData.systemSetting.weatherExpand == 1)
            {
                SettingMenu.Height = 400;
                SettingMenu.UpdateScrollHeight(336);

                GdExpand.Background = GlobalGdiResources.GetBrush("arrow_upper");
                SpWeatherList.Visibility = Visibility.Visible;
                isExpand = true;
            }
            else
            {
                SettingMenu.Height = 200;
                SettingMenu.UpdateScrollHeight(136);

                GdExpand.Background = GlobalGdiResources.GetBrush("arrow_down");
                SpWeatherList.Visibility = Visibility.Collapsed;
                isExpand = false;
            }

            FitterUi();

            // The solar (lunar) date line is shown only when CState.sysLanguage is set, the same
            // flag that selects the Chinese date format in GetNowDateStr.
            if (CState.sysLanguage)
            {
                TbSolarDate.Visibility = Visibility.Visible;
            }
            else
            {
                TbSolarDate.Visibility = Visibility.Collapsed;
            }

            // Example: new WinWeather() passes -1 for both, giving Top 10 and Left 10; new
            // WinWeather(400, 0) gives Left 400 and Top 10 because 0 is not above zero.
            double nullTop = top > 0 ? top : 10;
            double nullLeft = left > 0 ? left : 10;
   
            double nullWidth = 300;

            string position = modelPlugin.Position;
            if (string.IsNullOrEmpty(position))
            {
                this.Top = nullTop;
                this.Left = nullLeft;
                this.Width = nullWidth;
            }
            else
            {
                // Example: "320_200_100_50" splits into four parts, giving Left 100, Top 50 and
                // Width 320. The height part is parsed but not applied. "250_200_100_50" gives
                // Width 300, because widths below the 300 minimum fall back to it.
                string[] arrPosition = position.Split(new string[] { "_" }, StringSplitOptions.RemoveEmptyEntries);
                if (arrPosition.Length == 4)
                {
                    int[] iValue = new int[4];
                    bool[] bArr = new bool[4];
                    for (int i = 0; i < 4; i++)
                    {
                        bArr[i] = int.TryParse(arrPosition[i], out iValue[i]);
                    }

                    // All four parts must parse as integers. If any fails, Left, Top and Width are
                    // left as they were, not reset to the fallbacks.
                    if (bArr[0] && bArr[1] && bArr[2] && bArr[3])
                    {
                        this.Left = iValue[2];
                        this.Top = iValue[3];

                        if (iValue[0] > 0 && iValue[0] >= nullWidth)
                        {
                            this.Width = iValue[0];
                        }
                        else
                        {
                            this.Width = nullWidth;
                        }
                    }
                }
                else
                {
                    // A Position with any other part count than four, after empty parts are
                    // dropped, is treated like a missing one.
                    this.Top = nullTop;
                    this.Left = nullLeft;
                    this.Width = nullWidth;
                }
            }

            // These minimums match the 300 fallback width and the 200 collapsed menu height used
            // above.
            this.MinWidth = 300;
            this.MinHeight = 200;
        }

        /// <summary>
        /// Sets the target width of the ExpandSetMenu animation to 122 for Chinese or 175
        /// otherwise, then starts the collapse animation if the menu is open. Any later expand then
        /// uses the width for the current language.
        /// </summary>
        private void FitterUi()
        {
            DoubleAnimation animater = ((Storyboard)this.Resources["ExpandSetMenu"]).Children[0] as DoubleAnimation;
            if (animater != null)
            {
                if (CState.sysLanguage) //中文
                {
                    animater.To = 122;
                    if (SettingMenu.Width > 0)
                    {
                        SettingMenu_CloseSetMenu(null, null);
                    }
                }
                else   //英文
                {
                    animater.To = 175;
                    if (SettingMenu.Width > 0)
                    {
                        SettingMenu_CloseSetMenu(null, null);
                    }
                }
            }
        }

        #region 公共方法

        /// <summary>
        /// Runs once the window has a native handle, which InitRenderingTier needs. The first tick
        /// is called directly before the timer starts, so the clock and data show at once instead
        /// of after one second.
        /// </summary>
        public void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // 设置窗体渲染模式
                InitRenderingTier();

                RefreshTaskBar();

                //隐藏属性->任务切换
                User32Helper.HideWinTab(this);

                freshDateTimeTimer.Interval = TimeSpan.FromSeconds(1);
                freshDateTimeTimer.Tick += new EventHandler(FreshDateTimeTimer_Tick);
                // Calling the handler with null arguments is safe because it reads neither sender
                // nor e.
                FreshDateTimeTimer_Tick(null, null);
                freshDateTimeTimer.Start();

                // Registers this board's current bounds with DockingManager; moves and resizes
                // update it again, and Window_Closed removes it.
                DockingManager.Update(boardId, this);
            }
            catch (Exception ex)
            {
                WriteLog.Write("Weather Load", ex);
            }
        }

        /// <summary>
        /// Each tick updates the HH:mm clock. The first tick, when calendarNow is null, does full
        /// initialisation. Later ticks compare calendarNow with now: a new year, month or day
        /// resets the date texts and schedules a full refresh, and six hours on the same day
        /// schedules a current-weather update. Scheduled work waits a random 0–14 seconds off the
        /// UI thread, then runs back on it through Dispatcher.Invoke.
        /// </summary>
        private void FreshDateTimeTimer_Tick(object sender, EventArgs e)
        {
            DateTime dtNow = CMethod.GetDateTimeNow();
            TbTime.Text = dtNow.ToString("HH:mm");

            if (!calendarNow.HasValue)
            {
                // Must be set before InitPageSetting and InitPageData, because GenerateWeatherGrid
                // reads calendarNow.Value to label the forecast days.
                calendarNow = dtNow;
                TbDate.Text = GetNowDateStr(calendarNow.Value);
                TbSolarDate.Text = SolarToLunar(calendarNow.Value);
                InitPageSetting();
                InitPageData();
                // The setting, expand and lock controls start hidden and appear only while the
                // mouse is over the window.
                SetControlVisiable(Visibility.Hidden);

                if (CState.appData.weatherList == null || CState.appData.weatherList.Count == 0)
                {
                    InitData();
                }
                else
                {
                    // Cached data is shown as is only when its first entry is dated today (same
                    // year, month and day). In every other case, including a missing date, users
                    // with VIP days get a fresh fetch and others get the weather cleared.
                    if (CState.appData.weatherList[0].weather_date.HasValue)
                    {
                        if (calendarNow.Value.Year == CState.appData.weatherList[0].weather_date.Value.Year)
                        {
                            if (calendarNow.Value.Month == CState.appData.weatherList[0].weather_date.Value.Month)
                            {
                                if (calendarNow.Value.Day == CState.appData.weatherList[0].weather_date.Value.Day)
                                {
                                    InitData();
                                }
                                else
                                {
                                    if (CState.loginShare.mVipDays > 0)
                                    {
                                        new CMethod().RefreshWeather();
                                    }
                                    else
                                    {
                                        new CMethod().ClearWeatherAll();
                                    }
                                }
                            }
                            else
                            {
                                if (CState.loginShare.mVipDays > 0)
                                {
                                    new CMethod().RefreshWeather();
                                }
                                else
                                {
                                    new CMethod().ClearWeatherAll();
                                }
                            }
                        }
                        else
                        {
                            if (CState.loginShare.mVipDays > 0)
                            {
                                new CMethod().RefreshWeather();
                            }
                            else
                            {
                                new CMethod().ClearWeatherAll();
                            }
                        }
                    }
                    else
                    {
                        if (CState.loginShare.mVipDays > 0)
                        {
                            new CMethod().RefreshWeather();
                        }
                        else
                        {
                            new CMethod().ClearWeatherAll();
                        }
                    }
                }
            }
            else
            {
                if (calendarNow.Value.Year == dtNow.Year)
                {
                    if (calendarNow.Value.Month == dtNow.Month)
                    {
                        if (calendarNow.Value.Day == dtNow.Day)
                        {
                            // Example: calendarNow 08:00, and a tick at 14:00 on the same day
                            // passes this check. calendarNow becomes 14:00, so the next same-day
                            // update comes at 20:00 or later. Resetting calendarNow here also
                            // stops every later tick from scheduling another update.
                            if (calendarNow.Value.AddHours(6) <= dtNow)
                            {
                                // The delay runs on the thread pool; the UI work is marshalled
                                // back through Dispatcher.Invoke because UpdateNowWeather touches
                                // controls.
                                Task.Run(async () =>
                                {
                                    await Task.Delay(GetWaitSecond() * 1000);
                                    this.Dispatcher.Invoke(new Action(() =>
                                    {
                                        UpdateNowWeather();
                                    }));
                                });

                                calendarNow = dtNow;
                            }
                        }
                        else
                        {
                            // Day changed within the same month: the stored date and both date
                            // texts move to today before the delayed full refresh or clear.
                            calendarNow = dtNow;
                            TbDate.Text = GetNowDateStr(calendarNow.Value);
                            TbSolarDate.Text = SolarToLunar(calendarNow.Value);

                            Task.Run(async () =>
                            {
                                await Task.Delay(GetWaitSecond() * 1000);
                                this.Dispatcher.Invoke(new Action(() =>
                                {
                                    if (CState.loginShare.mVipDays > 0)
                                    {
                                        new CMethod().RefreshWeather();
                                    }
                                    else
                                    {
                                        new CMethod().ClearWeatherAll();
                                    }
                                }));
                            });
                        }
                    }
                    else
                    {
                        // Month changed within the same year; handled the same way as a new day.
                        calendarNow = dtNow;
                        TbDate.Text = GetNowDateStr(calendarNow.Value);
                        TbSolarDate.Text = SolarToLunar(calendarNow.Value);

                        Task.Run(async () =>
                        {
                            await Task.Delay(GetWaitSecond() * 1000);
                            this.Dispatcher.Invoke(new Action(() =>
                            {
                                if (CState.loginShare.mVipDays > 0)
                                {
                                    new CMethod().RefreshWeather();
                                }
                                else
                                {
                                    new CMethod().ClearWeatherAll();
                                }
                            }));
                        });
                    }
                }
                else
                {
                    // Year changed; handled the same way as a new day.
                    calendarNow = dtNow;
                    TbDate.Text = GetNowDateStr(calendarNow.Value);
                    TbSolarDate.Text = SolarToLunar(calendarNow.Value);

                    Task.Run(async () =>
                    {
                        await Task.Delay(GetWaitSecond() * 1000);
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            if (CState.loginShare.mVipDays > 0)
                            {
                                new CMethod().RefreshWeather();
                            }
                            else
                            {
                                new CMethod().ClearWeatherAll();
                            }
                        }));
                    });
                }
            }
        }

        /// <summary>
        /// Random.Next(15) returns 0 to 14, so the delay used by the tick handler is 0 to 14
        /// seconds; for example 7 becomes Task.Delay(7000).
        /// </summary>
        private int GetWaitSecond()
        {
            return _waitRandom.Next(15);
        }

        /// <summary>
        /// Setting ShowInTaskbar to true and then false leaves the window out of the taskbar;
        /// User32Helper.HideWinTab is called right after this in Window_Loaded.
        /// </summary>
        private void RefreshTaskBar()
        {
            this.ShowInTaskbar = true;
            this.ShowInTaskbar = false;
        }

        /// <summary>
        /// PresentationSource.FromVisual returns null before the window has a native handle, so
        /// this must run from Loaded or later. SoftwareOnly makes WPF render this window without
        /// hardware acceleration.
        /// </summary>
        private void InitRenderingTier()
        {
            var source = PresentationSource.FromVisual(this) as HwndSource;
            source.CompositionTarget.RenderMode = RenderMode.SoftwareOnly;
        }
        #endregion

        #region 设置
        /// <summary>
        /// Gets or creates this board's setting, then builds the background brushes, font color and
        /// layout margins from modelPlugin. Last it rebuilds the forecast grid, which needs
        /// calendarNow to be set already.
        /// </summary>
        public void InitPageSetting()
        {
            try
            {
                // The default setting is created and cached in the shared dictionary only the
                // first time, so every window for this board id reads the same object.
                if (!CState.appData.dicBoardSetting.ContainsKey(boardId))
                {
                    boardSetting = CState.appData.appBoardData.GetDefaultModelBoardSetting(boardId);
                    CState.appData.dicBoardSetting.Add(boardId, boardSetting);
                }

                boardSetting = CState.appData.dicBoardSetting[boardId];

                //透明度
                if (modelPlugin.Opacity == 0)
                {
                    // Opacity 0 becomes 0.01 instead of fully invisible; UpdateBackground uses the
                    // same mapping for transparency 1.
                    solidBrushBg = new SolidColorBrush() { Color = modelPlugin.BkgColor, Opacity = 0.01 };
                }
                else
                {
                    solidBrushBg = new SolidColorBrush() { Color = modelPlugin.BkgColor, Opacity = modelPlugin.Opacity };
                }

                MainBd.Background = solidBrushBg;

                // 透明状态下鼠标移上去显示辅助近色层
                solidBrushChange = new SolidColorBrush() { Color = modelPlugin.BkgColor, Opacity = 0.05 };

                // 字体色
                MainGrid.mFontColor = new SolidColorBrush(modelPlugin.FontColor);

                // Layout
                if (modelPlugin.Layout == 0)
                {
                    // Layout 0 uses 32/24/32 margins and any other layout uses 20/20/20.
                    // GetContentWidth subtracts the same horizontal margins, so the two must be
                    // changed together.
                    MainGrid.mBoardMarginMain = new Thickness(32, 24, 32, 0);
                }
                else
                {
                    MainGrid.mBoardMarginMain = new Thickness(20, 20, 20, 0);
                }

                MainGrid.mBoardMainWidth = GetContentWidth();

                GenerateWeatherGrid();
            }
            catch (Exception ex)
            {
                WriteLog.Write("Weather Setting", ex);
            }
        }

        /// <summary>
        /// With isChangeLocation the cached weather is replaced by a fetch for users with VIP days,
        /// or cleared for the rest. Otherwise only the forecast list is redrawn from existing data.
        /// </summary>
        public void InitPageData(bool isChangeLocation = false)
        {
            try
            {
                if (isChangeLocation)
                {
                    if (CState.loginShare.mVipDays > 0)
                    {
                        new CMethod().RefreshWeather();
                    }
                    else
                    {
                        new CMethod().ClearWeatherAll();
                    }
                }
                else
                {                    
                    GenerateWeatherGrid();
                }
            }
            catch (Exception ex)
            {
                WriteLog.Write("Weather Setting", ex);
            }
        }

        /// <summary>
        /// Used for the six-hourly update. With VIP days it refreshes current conditions into the
        /// shared list and redraws only if the list has entries. Without them it clears the list
        /// and redraws the empty state. Both paths pass true so InitData does not also rebuild the
        /// forecast grid.
        /// </summary>
        private void UpdateNowWeather()
        {
            if (CState.loginShare.mVipDays > 0)
            {
                CState.appData.appWeatherData.RefreshNowWeather(CState.appData.weatherList);

                if (CState.appData.weatherList != null && CState.appData.weatherList.Count > 0)
                {
                    InitData(true);
                }
            }
            else
            {
                CState.appData.appWeatherData.ClearWeatherList();
                InitData(true);
            }
        }

        /// <summary>
        /// 更新背景色的透明度 Only for Transparency
        /// </summary>
        public void UpdateBackground(double transparency)
        {
            if (transparency == 1)
            {
                solidBrushBg.Opacity = 0.01;
            }
            else
            {
                solidBrushBg.Opacity = 1 - transparency;
            }

            MainBd.Background = solidBrushBg;
        }

        /// <summary>
        /// Width for alert text and the main content: ActualWidth minus the layout's two side
        /// margins and 10 for the resize border. Example: ActualWidth 300 gives 226 for layout 0
        /// (300-64-10) and 250 for other layouts (300-40-10).
        /// </summary>
        private double GetContentWidth()
        {
            double resizeBorder = 10;
            if (modelPlugin != null)
            {
                if (modelPlugin.Layout == 0)
                {
                    return this.ActualWidth - 32 - 32 - resizeBorder;
                }
                else
                {
                    return this.ActualWidth - 20 - 20 - resizeBorder;
                }
            }

            return this.ActualWidth - 20 - 20 - resizeBorder;
        }

        /// <summary>
        /// Applies a layout change the same way InitPageSetting does, but does not rebuild the
        /// forecast grid.
        /// </summary>
        public void UpdateLayout(int layout)
        {
            if (layout == 0)
            {
                MainGrid.mBoardMarginMain = new Thickness(32, 24, 32, 0);
            }
            else
            {
                MainGrid.mBoardMarginMain = new Thickness(20, 20, 20, 0);
            }

            MainGrid.mBoardMainWidth = GetContentWidth();
        }

        //设置控件显示
        private void SetControlVisiable(Visibility state)
        {
            BtnSetting.Visibility = state;
            BdExpand.Visibility = state;

            // BtnLock appears only while the board is locked, so hovering an unlocked board never
            // shows it.
            if (pageLock)
            {
                BtnLock.Visibility = state;
            }
        }

        /// <summary>
        /// async void, so callers do not wait for it, and it runs again on each call. It returns
        /// before calendarNow is set or while boardSetting is missing. It first awaits the device
        /// position, then fills date texts, current weather or placeholders, and the alert area.
        /// Unless isExpandUpdate is true, it rebuilds the forecast grid when expanded.
        /// </summary>
        public async void InitData(bool isExpandUpdate = false)
        {
            if (!calendarNow.HasValue)
            {
                return;
            }

            try
            {
                await DeviceLocationUtils.GetDeivicePositon();

                // 获取个性设置
                if (boardSetting == null)
                {
                    return;
                }

                FitterUi();
                if (CState.sysLanguage) // 中文
                {
                    TbDate.Text = GetNowDateStr(calendarNow.Value);
                    TbSolarDate.Text = SolarToLunar(calendarNow.Value);
                    TbSolarDate.Visibility = Visibility.Visible;
                }
                else
                {
                    TbDate.Text = GetNowDateStr(calendarNow.Value);
                    TbSolarDate.Visibility = Visibility.Collapsed;
                }

                TbWeatherAlert.Visibility = Visibility.Collapsed;
                RbWeatherAlert.Visibility = Visibility.Collapsed;

                // Only users with VIP days load stored weather into a new shared list; for others
                // the list stays empty and the placeholders below are shown.
                if (CState.appData.weatherList == null || CState.appData.weatherList.Count == 0)
                {
                    if (CState.loginShare.mVipDays > 0)
                    {
                        CState.appData.weatherList = new List<ModelWeather>();
                        CState.appData.appWeatherData.LoadWeatherData(CState.appData.weatherList);
                    }               
                }

                if (CState.appData.weatherList == null || CState.appData.weatherList.Count == 0)
                {
                    TbTemp.Text = "- -";
                    TbTemp.Cursor = Cursors.Arrow;

                    TbTempRange.Text = "- -";
                    GdWeather.Background = GlobalGdiResources.GetBrush("Nna");
                    TbWeather.Text = "- -";

                    SpSystemAlert.Visibility = Visibility.Visible;
                    // With no data, the alert line explains why. Offline shows the no-network text
                    // and detaches the location-settings click. No saved location either asks for
                    // a fetch or shows the denied text with a clickable link. A saved location
                    // with VIP days fetches current weather.
                    if (CState.isNetworkDisconnected)
                    {
                        this.isNetworkDisconnect = true;

                        TbAlert.Cursor = Cursors.Arrow;
                        TbAlert.MouseLeftButtonDown -= LocationSetting_MouseLeftButtonDown;

                        SpWeatherAlert.Visibility = Visibility.Visible;
                        ResourceUtils.SetDynamicResourceKey(TbAlert, TextBlock.TextProperty, "WeatherNoNetworkText");

                        GdLink.Visibility = Visibility.Collapsed;
                    }
                    else if (string.IsNullOrEmpty(boardSetting.WeatherLocation))
                    {
                        isNetworkDisconnect = false;

                        DeviceLocation deviceLocation = new DeviceLocation();
                        var accessPermission = await deviceLocation.GetAccessPermissionAsync();
                        // Permission code 0 leads to a refresh or clear, depending on VIP days.
                        // Code 1 shows the text keyed WeatherDeniedText and makes the alert
                        // clickable to open location settings. Any other code changes nothing
                        // here.
                        if (accessPermission == 0)
                        {
                            if (CState.loginShare.mVipDays > 0)
                            {
                                new CMethod().RefreshWeather();
                            }
                            else
                            {
                                new CMethod().ClearWeatherAll();
                            }
                        }
                        else if (accessPermission == 1)
                        {
                            TbAlert.Cursor = Cursors.Hand;
                            // Attached on every pass that reaches code 1, while the detach happens
                            // only on the offline and no-alert paths.
                            TbAlert.MouseLeftButtonDown += LocationSetting_MouseLeftButtonDown;

                            SpWeatherAlert.Visibility = Visibility.Visible;
                            ResourceUtils.SetDynamicResourceKey(TbAlert, TextBlock.TextProperty, "WeatherDeniedText");

                            GdLink.Visibility = Visibility.Visible;
                        }
                    }
                    else
                    {
                        if (CState.loginShare.mVipDays > 0)
                        {
                            UpdateNowWeather();
                        }
                    }

                    if (isExpand && !isExpandUpdate)
                    {
                        GenerateWeatherGrid();
                    }
                }
                else
                {
                    isNetworkDisconnect = false;

                    // Entry 0 of the shared list is today's weather; GenerateWeatherGrid uses
                    // entries 1 to 6 for the following days.
                    ModelWeather modelWeather = CState.appData.weatherList[0];
                    if (modelWeather != null)
                    {
                        TbTemp.Text = modelWeather.temperature;
                        TbTemp.Cursor = Cursors.Arrow;
                        TbTempRange.Text = modelWeather.dayTemperature;
                        // Passing true also sets the GdWeather icon for the current conditions.
                        TbWeather.Text = ChangeSkyconToWenzi(modelWeather.skycon, true);
                    }

                    TbAlert.Text = string.Empty;
                    TbAlert.Visibility = Visibility.Visible;
                    GdLink.Visibility = Visibility.Collapsed;
                    SpSystemAlert.Visibility = Visibility.Collapsed;

                    // With no keypoint, one alert goes into TbWeatherAlert with the alert in Tag,
                    // and several go to RbWeatherAlert. With a keypoint and alerts, RbWeatherAlert
                    // receives both. With a keypoint alone, TbWeatherAlert shows the keypoint as
                    // text and tooltip.
                    if (string.IsNullOrEmpty(modelWeather.keypoint))
                    {
                        if (modelWeather.alerts != null && modelWeather.alerts.Count > 0)
                        {
                            if (modelWeather.alerts.Count == 1)
                            {
                                TbWeatherAlert.Text = modelWeather.alerts[0].title;
                                TbWeatherAlert.Width = GetContentWidth();
                                // WeatherAlert_MouseLeftButtonDown reads the alert back from this
                                // Tag to fill the detail window.
                                TbWeatherAlert.Tag = modelWeather.alerts[0];
                                TbWeatherAlert.Visibility = Visibility.Visible;
                                SpWeatherAlert.Visibility = Visibility.Visible;
                            }
                            else
                            {
                                RbWeatherAlert.setData(modelWeather.keypoint, modelWeather.alerts);
                                RbWeatherAlert.Width = GetContentWidth();
                                RbWeatherAlert.Visibility = Visibility.Visible;
                                SpWeatherAlert.Visibility = Visibility.Visible;
                            }
                        }
                        else
                        {
                            SpWeatherAlert.Visibility = Visibility.Collapsed;
                            TbAlert.Cursor = Cursors.Arrow;
                            TbAlert.MouseLeftButtonDown -= LocationSetting_MouseLeftButtonDown;
                            GdLink.Visibility = Visibility.Collapsed;
                        }
                    }
                    else
                    {
                        if (modelWeather != null)
                        {
                            if (modelWeather.alerts != null && modelWeather.alerts.Count > 0)
                            {
                                RbWeatherAlert.setData(modelWeather.keypoint, modelWeather.alerts);
                                RbWeatherAlert.Width = GetContentWidth();
                                RbWeatherAlert.Visibility = Visibility.Visible;
                                SpWeatherAlert.Visibility = Visibility.Visible;
                            }
                            else
                            {
                                TbWeatherAlert.Text = modelWeather.keypoint;
                                TbWeatherAlert.Width = GetContentWidth();
                                // The keypoint-only text carries no alert object, so the alert
                                // click handler is removed from TbWeatherAlert here.
                                TbWeatherAlert.MouseLeftButtonDown -= WeatherAlert_MouseLeftButtonDown;
                                TbWeatherAlert.ToolTip = modelWeather.keypoint;
                                TbWeatherAlert.Visibility = Visibility.Visible;
                                SpWeatherAlert.Visibility = Visibility.Visible;
                            }
                        }
                    }

                    if (isExpand && !isExpandUpdate)
                    {
                        GenerateWeatherGrid();
                    }
                }
            }
            catch (Exception ex)
            {
                WriteLog.Write("Weather Data Init", ex);
            }
        }

        /// <summary>
        /// 获取当前日期的字符串
        /// </summary>
        /// <returns></returns>
        private string GetNowDateStr(DateTime dtNow)
        {
            string nowDateStr = string.Empty;
            if (CState.sysLanguage)
            {
                nowDateStr = dtNow.ToString("MM月dd日") + "  ";
            }
            else
            {
                nowDateStr = dtNow.ToString("MM-dd") + "  ";
            }

            DayOfWeek dayOfWeek = dtNow.DayOfWeek;
            switch (dayOfWeek)
            {
                case DayOfWeek.Monday:
                    nowDateStr = nowDateStr + ResourceUtils.GetResource("MondayFullText");
                    break;
                case DayOfWeek.Tuesday:
                    nowDateStr = nowDateStr + ResourceUtils.GetResource("TuesdayFullText");
                    break;
                case DayOfWeek.Wednesday:
                    nowDateStr = nowDateStr + ResourceUtils.GetResource("WednesdayFullText");
                    break;
                case DayOfWeek.Thursday:
                    nowDateStr = nowDateStr + ResourceUtils.GetResource("ThursdayFullText");
                    break;
                case DayOfWeek.Friday:
                    nowDateStr = nowDateStr + ResourceUtils.GetResource("FridayFullText");
                    break;
                case DayOfWeek.Saturday:
                    nowDateStr = nowDateStr + ResourceUtils.GetResource("SaturdayFullText");
                    break;
                case DayOfWeek.Sunday:
                    nowDateStr = nowDateStr + ResourceUtils.GetResource("SundayFullText");
                    break;
            }

            return nowDateStr;
        }

        /// <summary>
        /// ChineseLunisolarCalendar numbers months 1 to 13 in a leap year, with the leap month
        /// taking the number after the month it repeats. Example: leap month 5 means month 5 is the
        /// leap fourth month, so GetMonth values 5 and above drop by one and the leap month is
        /// shown with the name of the month it repeats.
        /// </summary>
        private string SolarToLunar(DateTime dt)
        {
            string strCalendar = "农历";
            ChineseLunisolarCalendar chineseCalendar = new ChineseLunisolarCalendar();
            int year = chineseCalendar.GetYear(dt);
            int leapMonth = chineseCalendar.GetLeapMonth(year);
            int month = chineseCalendar.GetMonth(dt);

            if (leapMonth > 0 && month >= leapMonth)
            {
                month--;
            }

            int day = chineseCalendar.GetDayOfMonth(dt);
            return strCalendar + GetChineseMonth(month) + GetChineseDay(day);
        }

        /// <summary>
        /// Maps lunar months 1 to 12 to their traditional names; any other value gives an empty
        /// string.
        /// </summary>
        private string GetChineseMonth(int month)
        {
            switch (month)
            {
                case 1:
                    return "正月";
                case 2:
                    return "二月";
                case 3:
                    return "三月";
                case 4:
                    return "四月";
                case 5:
                    return "五月";
                case 6:
                    return "六月";
                case 7:
                    return "七月";
                case 8:
                    return "八月";
                case 9:
                    return "九月";
                case 10:
                    return "十月";
                case 11:
                    return "冬月";
                case 12:
                    return "腊月";
            }

            return string.Empty;
        }

        private string GetChineseDay(int day)
        {
            // Indexed directly by the lunar day, 1 to 30 in practice; entry 0 only fills the index
            // so that day 1 maps to position 1.
            var cDayString = new String[] { "零", "初一", "初二", "初三", "初四", "初五", "初六", "初七", "初八", "初九", "初十", "十一", "十二", "十三", "十四", "十五", "十六", "十七", "十八", "十九", "二十", "廿一", "廿二", "廿三", "廿四", "廿五", "廿六", "廿七", "廿八", "廿九", "三十", "三十一" };
            return cDayString[day];
        }
        #endregion

        #region 窗口事件及自定义事件

        /// <summary>
        /// 鼠标进入窗体
        /// </summary>
        private void Window_MouseEnter(object sender, MouseEventArgs e)
        {
            // Only a board stored with opacity 0 swaps to the 0.05 hover brush; other boards keep
            // their background.
            if (modelPlugin != null && modelPlugin.Opacity == 0)
            {
                MainBd.Background = solidBrushChange;
            }

            SetControlVisiable(Visibility.Visible);
        }

        /// <summary>
        /// 鼠标离开窗体
        /// </summary>
        private void Window_MouseLeave(object sender, MouseEventArgs e)
        {
            // The stored background comes back only if the left button is up, so the hover brush
            // stays while a drag carries the pointer outside.
            if (e.LeftButton == MouseButtonState.Released)
            {
                if (modelPlugin != null && modelPlugin.Opacity == 0)
                {
                    MainBd.Background = solidBrushBg;
                }
            }

            SetControlVisiable(Visibility.Collapsed);
        }

        /// <summary>
        /// 当用户单击鼠标左键时发生的窗口事件
        /// </summary>
        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // DragMove blocks until the button is released, so AutoDock and SaveSetting see
                // the final position. DragMove throws InvalidOperationException when the left
                // button is not down, and the catch logs that. A locked board skips the move but
                // still collapses an open setting menu.
                if (e.ChangedButton == MouseButton.Left && e.ButtonState == MouseButtonState.Pressed)
                {
                    if (!pageLock)
                    {
                        DragMove();

                        DockingManager.AutoDock(boardId, this);

                        SaveSetting();
                    }

                    if (SettingMenu.Width > 0)
                    {
                        ((Storyboard)this.Resources["CollapseSetMenu"]).Begin();
                    }
                }
            }
            catch (Exception ex)
            {
                WriteLog.Write("WinWeather.Window_MouseLeftButtonDown", ex);
            }
        }

        /// <summary>
        /// 窗体失去活动事件
        /// </summary>
        private void Window_Deactivated(object sender, EventArgs e)
        {
            // Losing focus closes the setting menu if it is open, the same as clicking elsewhere
            // on the board.
            if (SettingMenu.Width > 0)
            {
                ((Storyboard)this.Resources["CollapseSetMenu"]).Begin();
            }
        }

        /// <summary>
        /// 窗体坐标改变事件
        /// </summary>
        private void Window_LocationChanged(object sender, EventArgs e)
        {
            // Keeps the mask window on top of the board when it moves, then updates docking and
            // saves the new position.
            if (winMask != null)
            {
                this.winMask.Top = this.Top;
                this.winMask.Left = this.Left;
            }

            DockingManager.Update(boardId, this);
            SaveSetting();
        }

        /// <summary>
        /// 窗体大小改变事件
        /// </summary>
        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // PreviousSize is empty on the first layout pass, so the initial sizing neither
            // resizes content nor saves a position.
            if (e.PreviousSize != new Size())
            {
                MainGrid.mBoardMainWidth = GetContentWidth();
                if (TbWeatherAlert.Visibility == Visibility.Visible)
                {
                    TbWeatherAlert.Width = GetContentWidth();
                }

                if (RbWeatherAlert.Visibility == Visibility.Visible)
                {
                    RbWeatherAlert.Width = GetContentWidth();
                }

                DockingManager.Update(boardId, this);
                SaveSetting();
            }
        }

        /// <summary>
        /// 窗体关闭事件
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            freshDateTimeTimer.Stop();
            // A new delegate for the same method on the same instance compares equal, so this
            // removes the handler added in Window_Loaded.
            freshDateTimeTimer.Tick -= new EventHandler(FreshDateTimeTimer_Tick);

            if (winMask != null)
            {
                winMask.Close();
                winMask = null;
            }

            solidBrushBg = null;
            solidBrushChange = null;
            modelPlugin = null;
            boardSetting = null;

            // Removes the board from docking before SaveSetting runs.
            DockingManager.Delete(boardId);
            SaveSetting();
        }
        #endregion

        #region Mask

        /// <summary>
        /// 显示非会员提示
        /// </summary>
        public void ShowUnMemberMask()
        {
            if (this.Dispatcher.CheckAccess())
            {
                if (CState.loginShare.IsValid() && CState.loginShare.mVipDays > 0)
                {
                    if (this.winMask != null)
                    {
                        RemoveMask();

                        new CMethod().RefreshWeather();
                    }
                }
                else
                {
                    if (winMask == null)
                    {
                        ShowMask(this);

                        new CMethod().ClearWeatherAll();
                    }
                }
            }
            else
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    if (CState.loginShare.IsValid() && CState.loginShare.mVipDays > 0)
                    {
                        if (this.winMask != null)
                        {
                            RemoveMask();

                            new CMethod().RefreshWeather();
                        }
                    }
                    else
                    {
                        if (winMask == null)
                        {
                            ShowMask(this);

                            new CMethod().ClearWeatherAll();
                        }
                    }
                }));
            }
        }

        /// <summary>
        /// Wraps the window's content in a new Grid with the original content at child index 0 and
        /// a half-opaque black overlay above it. Then it shows a separate WinWeatherMask window
        /// with the same bounds, owned by this window. RemoveMask depends on the content staying at
        /// index 0.
        /// </summary>
        private void ShowMask(object obj)
        {
            this.winMask = new WinWeatherMask();

            Window window = null;

            if (obj is Window)
            {
                window = obj as Window;
            }

            Grid gridR = new Grid() { Background = Brushes.Black, Opacity = 0.5 };
            // Clicks on the overlay still drag the board.
            gridR.MouseLeftButtonDown += ShowWindow_MouseLeftButtonDown;
            UIElement uielement = window.Content as UIElement;
            // An element can have only one parent, so the content is detached from the window
            // before being added to the wrapper grid.
            window.Content = null;
            Grid gridN = new Grid();
            gridN.Children.Add(uielement);
            gridN.Children.Add(gridR);
            window.Content = gridN;
            winMask.Left = window.Left;
            winMask.Top = window.Top;
            winMask.Height = window.Height;
            winMask.Width = window.Width;
            // Setting Owner keeps the mask above this window and lets RemoveMask find the window
            // again through winMask.Owner.
            winMask.Owner = window;
            winMask.CloseMaskClicked += new WinWeatherMask.CloseMaskEventHandler(ShowWindow_CloseMaskClicked);
            winMask.CloseVipMaskClicked += new WinWeatherMask.CloseVipMaskEventHandler(ShowWindow_CloseVipMaskClicked);
            winMask.Show();
        }

        /// <summary>
        /// Both close events of the mask simply remove it; weather data is not refetched here.
        /// </summary>
        private void ShowWindow_CloseMaskClicked(MaskEventArgs e)
        {
            RemoveMask();
        }

        private void ShowWindow_CloseVipMaskClicked(MaskEventArgs e)
        {
            RemoveMask();
        }

        private void ShowWindow_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                DragMove();
            }
            catch (Exception ex)
            {
                WriteLog.Write("WinWeather.ShowWindow_MouseLeftButtonDown", ex);
            }
        }

        /// <summary>
        /// Undoes ShowMask: unhooks both mask events, takes child 0 of the wrapper grid, removes it
        /// from the grid before giving it back as window content, and closes the mask window.
        /// Nulling winMask lets a later ShowUnMemberMask add a new mask.
        /// </summary>
        public void RemoveMask()
        {
            if (winMask != null)
            {
                winMask.CloseMaskClicked -= ShowWindow_CloseMaskClicked;
                winMask.CloseVipMaskClicked -= ShowWindow_CloseVipMaskClicked;
                Grid gridN = winMask.Owner.Content as Grid;
                UIElement uielement = VisualTreeHelper.GetChild(gridN, 0) as UIElement;
                gridN.Children.Remove(uielement);
                winMask.Owner.Content = uielement;
                winMask.Close();
                winMask = null;
            }
        }
        #endregion

        #region 按钮

        /// <summary>
        /// Shared handler for the lock and setting buttons, told apart by the sender. The lock
        /// button, shown only on a locked board, unlocks it and clears IsLockWinWeather. The
        /// setting button opens the menu.
        /// </summary>
        private void Button_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Grid grid = sender as Grid;
            if (grid != null)
            {
                if (grid.Equals(BtnLock))
                {
                    LockBoard();

                    CState.windowControl.IsLockWinWeather = false;
                }
                else if (grid.Equals(BtnSetting))
                {
                    ((Storyboard)this.Resources["ExpandSetMenu"]).Begin();
                    // Marking the event handled stops it from bubbling to ancestor handlers that
                    // ignore handled events, so the menu is not collapsed right after it opens.
                    e.Handled = true;
                }
            }
        }

        private void SettingMenu_CloseSetMenu(object sender, RoutedEventArgs e)
        {
            ((Storyboard)this.Resources["CollapseSetMenu"]).Begin();
        }

        /// <summary>
        /// Closes the setting menu and opens the widget panel together, so only one of them is
        /// open.
        /// </summary>
        private void SettingMenu_OpenWidgetSet(object sender, RoutedEventArgs e)
        {
            ((Storyboard)this.Resources["CollapseSetMenu"]).Begin();
            ((Storyboard)this.Resources["ExpandWidgetSet"]).Begin();
        }

        private void CloseWidgetSet_Event(object sender, RoutedEventArgs e)
        {
            ((Storyboard)this.Resources["CollapseWidgetSet"]).Begin();
        }

        /// <summary>
        /// 切换锁定状态
        /// </summary>
        public void LockBoard()
        {
            pageLock = !pageLock;
            modelPlugin.isLock = pageLock ? 1 : 0;
            CState.appData.appPluginData.UpdatePluginLock(modelPlugin);

            SettingMenu.UpdateLockStatus(pageLock);
            if (!pageLock)
            {
                BtnLock.Visibility = Visibility.Collapsed;
            }
        }

        #endregion

        /// <summary>
        /// Manual refresh follows the same VIP rule as every other refresh: fetch with VIP days,
        /// clear without.
        /// </summary>
        private void RefreshWeather_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (CState.loginShare.mVipDays > 0)
            {
                new CMethod().RefreshWeather();
            }
            else
            {
                new CMethod().ClearWeatherAll();
            }
        }

        private void LocationSetting_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The ms-settings URI opens the Windows location privacy page; UseShellExecute is
            // needed for the shell to resolve a URI.
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("ms-settings:privacy-location") { UseShellExecute = true });
        }

        private void WeatherAlert_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Expects the sender's Tag to hold the alert set by InitData for the single-alert
            // case. The detail window is modal, so the board waits until it is closed.
            ModelWeatherAlert modelWeatherAlert = (sender as TextBlock).Tag as ModelWeatherAlert;

            WinWeatherTip winWeatherTip = new WinWeatherTip();
            winWeatherTip.SetMessage(modelWeatherAlert.title, modelWeatherAlert.source, modelWeatherAlert.public_time.Value.ToString("yyyy-MM-dd HH:mm"), modelWeatherAlert.description);
            winWeatherTip.ShowDialog();
        }

        /// <summary>
        /// 展开隐藏未来几日天气信息
        /// </summary>
        private void GdExpand_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (isExpand)
            {
                SettingMenu.Height = 200;
                SettingMenu.UpdateScrollHeight(136);
                GdExpand.Background = GlobalGdiResources.GetBrush("arrow_down");
                SpWeatherList.Visibility = Visibility.Collapsed;
                isExpand = false;

                CState.appData.appSystemData.UpdateWeatherExpand(0);
            }
            else
            {
                SettingMenu.Height = 400;
                SettingMenu.UpdateScrollHeight(336);
                GdExpand.Background = GlobalGdiResources.GetBrush("arrow_upper");
                GenerateWeatherGrid();
                SpWeatherList.Visibility = Visibility.Visible;
                isExpand = true;

                CState.appData.appSystemData.UpdateWeatherExpand(1);
            }
        }

        /// <summary>
        /// 生成未来六天的天气列表
        /// </summary>
        private void GenerateWeatherGrid()
        {
            string strFormatDate = "MM月dd日";
            if (!CState.sysLanguage)
            {
                strFormatDate = "MM-dd";
            }

            bool isShowWeather = CState.appData.weatherList != null && CState.appData.weatherList.Count > 0;

            uWeatherItem[] items = new uWeatherItem[] { item1, item2, item3, item4, item5, item6 };
            for (int i = 0; i < items.Length; i++)
            {
                int j = i + 1;
                string strWeatherDate;
                strWeatherDate = calendarNow.Value.AddDays(j).ToString(strFormatDate);

                if (isShowWeather && j < CState.appData.weatherList.Count)
                {
                    ModelWeather model = CState.appData.weatherList[j];
                    items[i].UpdateData(strWeatherDate, ChangeSkyconToWenzi(model.skycon), model.dayTemperature, MainGrid.mFontColor);
                }
                else
                {
                    items[i].UpdateData(strWeatherDate, "- -", "- -", MainGrid.mFontColor);
                }
            }
        }

        /// <summary>
        /// 将Skycon转换成文字描述并设置状态图片
        /// 返回天气关键字
        /// </summary>
        private string ChangeSkyconToWenzi(string skycon, bool isNow = false)
        {
            switch (skycon)
            {
                case "CLEAR_DAY":
                case "CLEAR_NIGHT":
                    if (isNow) GdWeather.Background = GlobalGdiResources.GetBrush("weather_sunny");
                    return ResourceUtils.GetResource("ClearDayText");
                case "PARTLY_CLOUDY_DAY":
                case "PARTLY_CLOUDY_NIGHT":
                    if (isNow) GdWeather.Background = GlobalGdiResources.GetBrush("weather_cloudy");
                    return ResourceUtils.GetResource("PartlyCloudyText");
                case "CLOUDY":
                    if (isNow) GdWeather.Background = GlobalGdiResources.GetBrush("weather_yin");
                    return ResourceUtils.GetResource("CloudyText");
                case "LIGHT_HAZE":
                    if (isNow) GdWeather.Background = GlobalGdiResources.GetBrush("weather_lighthaze");
                    return ResourceUtils.GetResource("LightHazeText");
                case "MODERATE_HAZE":
                    if (isNow) GdWeather.Background = GlobalGdiResources.GetBrush("weather_midhaze");
                    return ResourceUtils.GetResource("ModerateHazeText");
                case "HEAVY_HAZE":
                    if (isNow) GdWeather.Background = GlobalGdiResources.GetBrush("weather_heavyhaze");
                    return ResourceUtils.GetResource("HeavyHazeText");
                case "LIGHT_RAIN":
                    if (isNow) GdWeather.Background = GlobalGdiResources.GetBrush("weather_lightrain");
                    return ResourceUtils.GetResource("LightRainText");
                case "MODERATE_RAIN":
                    if (isNow) GdWeather.Background = GlobalGdiResources.GetBrush("weather_midrain");
                    return ResourceUtils.GetResource("ModerateRainText");
                case "HEAVY_RAIN":
                    if (isNow) GdWeather.Background = GlobalGdiResources.GetBrush("weather_heavyrain");
                    return ResourceUtils.GetResource("HeavyRainText");
                case "STORM_RAIN":
                    if (isNow) GdWeather.Background = GlobalGdiResources.GetBrush("weather_stormrain");
                    return ResourceUtils.GetResource("StormRainText");
                case "FOG":
                    if (isNow) GdWeather.Background = GlobalGdiResources.GetBrush("weather_fog");
                    return ResourceUtils.GetResource("FogText");
                case "LIGHT_SNOW":
                    if (isNow) GdWeather.Background = GlobalGdiResources.GetBrush("weather_lightsnow");
                    return ResourceUtils.GetResource("LightSnowText");
                case "MODERATE_SNOW":
                    if (isNow) GdWeather.Background = GlobalGdiResources.GetBrush("weather_midsnow");
                    return ResourceUtils.GetResource("ModerateSnowText");
                case "HEAVY_SNOW":
                    if (isNow) GdWeather.Background = GlobalGdiResources.GetBrush("weather_heavysnow");
                    return ResourceUtils.GetResource("HeavySnowText");
                case "STORM_SNOW":
                    if (isNow) GdWeather.Background = GlobalGdiResources.GetBrush("weather_stormsnow");
                    return ResourceUtils.GetResource("StormSnowText");
                case "DUST":
                    if (isNow) GdWeather.Background = GlobalGdiResources.GetBrush("weather_dust");
                    return ResourceUtils.GetResource("DustText");
                case "SAND":
                    if (isNow) GdWeather.Background = GlobalGdiResources.GetBrush("weather_sand");
                    return ResourceUtils.GetResource("SandText");
                case "WIND":
                    if (isNow) GdWeather.Background = GlobalGdiResources.GetBrush("weather_wind");
                    return ResourceUtils.GetResource("WindText");
                default:
                    return string.Empty;
            }
        }

        #region 保存设置
        /// <summary>
        /// Writes Width_Height_Left_Top with each value cut to an integer (a Width of 320.6 becomes
        /// 320), the format InitPageUI parses. Nothing is saved after modelPlugin is nulled or when
        /// it was never found.
        /// </summary>
        private void SaveSetting()
        {
            if (modelPlugin != null)
            {
                modelPlugin.Position = string.Format("{0}_{1}_{2}_{3}", new object[]
                {
                    (int)this.Width,
                    (int)this.Height,
                    (int)this.Left,
                    (int)this.Top
                });
                CState.appData.appPluginData.UpdatePluginPosition(modelPlugin);
            }
        }
        #endregion
    }
}
