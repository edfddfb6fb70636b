/*
 * Hosts one desktop widget window that shows a single board (list, memo, schedule or countdown
 * content control) or an archive view, and keeps that choice, its lock state, colors and geometry
 * in a plugin model shared through CState.appData. The constructor restores the size and position
 * from the model's Position string. Window_Loaded then reloads settings and builds the content
 * through InitData and InitOrRefreshContent, which replace ListItem.Content according to boardType
 * and stateModify. Mouse enter and leave show or hide the header buttons, start a one-second data
 * sync, and may attach the window to a screen edge through HideShow and a WinSorption window.
 * Moves and resizes go through DockingManager and SaveSetting, which writes
 * "width_height_left_top" back so the next start can restore it.
 */
namespace LorroRix.View
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    
    using System.Windows;
    
    using System.Windows.Input;
    
    using System.Windows.Media;
    using System.Windows.Media.Animation;
    
    using System.Windows.Controls;
    
    public partial class WinPlugin : LorroRix.Base.BaseWindow
    {
        /// <summary>
        /// Settings record for this widget. InitPageSetting replaces it with the instance held in
        /// CState.appData.listPlugin under pluginId, so later writes to board_id, board_type,
        /// isLock and Position change that shared object before the appPluginData update calls
        /// persist it.
        /// </summary>
        private LorroRix.Model.ModelPlugin modelPlugin;

        /// <summary>
        /// Mirrors modelPlugin.isLock == 1. While true, dragging the window is ignored, the drag
        /// flag and add button stay hidden, and the current content control receives the value
        /// through UpdatePageLock.
        /// </summary>
        public bool pageLock = false;

        /// <summary>
        /// Id of the board being shown. Together with boardType it selects the dictionary entry
        /// used for the title and the argument passed to the memo and list controls.
        /// </summary>
        public string boardId { get; set; }

        public string pluginId { get; set; }

        /// <summary>
        /// 2 selects ListWidget and listBingObsBoard, 3 selects MemoWidget and listBingObsNote, 4
        /// selects ScheduleWidget, and 5 selects CountdownWidget. Any other value leaves ListItem
        /// empty after InitOrRefreshContent.
        /// </summary>
        public int boardType { get; set; }

        /// <summary>
        /// 0 shows the board content and 1 shows ArchiveWidget instead. Every refresh path tests
        /// this first, so in state 1 the board-type branches are skipped even though boardType
        /// keeps its value.
        /// </summary>
        private int stateModify = 0;

        /// <summary>
        /// One-shot thread-pool timer that is replaced on every mouse enter, so only the last enter
        /// within one second triggers a sync. Window_Closed disposes it.
        /// </summary>
        private System.Threading.Timer _mouseEnterDebounceTimer;

        /// <summary>
        /// Background brush built from BkgColor and Opacity. An Opacity of 0 is stored as 0.01, and
        /// UpdateBackground later changes this same instance in place.
        /// </summary>
        private System.Windows.Media.SolidColorBrush solidBrushBg = null;

        /// <summary>
        /// Brush at 0.05 opacity that replaces the background while the pointer is over a widget
        /// whose model Opacity is 0.
        /// </summary>
        private System.Windows.Media.SolidColorBrush solidBrushChange = null;

        /// <summary>
        /// Brush at 0.01 opacity used to fill the eight resize rectangles when the model Opacity is
        /// 0.
        /// </summary>
        private System.Windows.Media.SolidColorBrush solidBrush100 = null;

        /// <summary>
        /// UI-thread timer that runs only while the schedule board (type 4) is shown. It ticks
        /// every second so the date title can change when the day changes.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer scheduleTimeTimer = new System.Windows.Threading.DispatcherTimer();

        /// <summary>
        /// Copy of modelPlugin.Sorption taken in InitPageSetting. When true, every mouse leave
        /// calls HideShow.
        /// </summary>
        private bool sorption = false;

        /// <summary>
        /// Companion window created by HideShow when the widget lies within 5 units of a work-area
        /// edge. It is closed and set to null when the setting is turned off, when no edge matches,
        /// or when the widget closes.
        /// </summary>
        public LorroRix.View.WinSorption winSorption = null;

        /// <summary>
        /// Owned overlay window created by ShowMask. It is non-null only while this window's
        /// content is wrapped in the mask grid, and RemoveMask depends on that.
        /// </summary>
        private LorroRix.View.WinMask winMask = null;

        /// <summary>
        /// Date that the schedule title currently shows. Null means the title must be rebuilt, and
        /// it is reset to null whenever InitData runs for a type other than 4.
        /// </summary>
        private DateTime? scheduleTime = null;

        /// <summary>
        /// The single add-item window opened from BtnAdd. Its Closed handler sets this field back
        /// to null.
        /// </summary>
        private LorroRix.View.WinMainItem winMainItem = null;
        
        /// <summary>
        /// The three ids are copied from the model before InitPageUI runs, because that method
        /// registers the window with DockingManager under pluginId.
        /// </summary>
        public WinPlugin(LorroRix.Model.ModelPlugin param)
        {
            this.InitializeComponent();
            this.modelPlugin = param;
            this.pluginId = param.pluginId;
            this.boardId = param.board_id;
            this.boardType = param.board_type;
            // Passes the eight edge rectangles in the order top-left, top, top-right, left, right,
            // bottom-left, bottom, bottom-right. SetBorderVisiable recolors the same eight
            // rectangles in the same order.
            new LorroRix.Helper.ResizeWinHelper2(this, new System.Windows.Shapes.Rectangle[] {
                this.ResizeTopLeft,
                this.ResizeTop,
                this.ResizeTopRight,
                this.ResizeLeft,
                this.ResizeRight,
                this.ResizeBottomLeft,
                this.ResizeBottom,
                this.ResizeBottomRight
            });
            // Must run after InitializeComponent because it assigns brushes and resource keys to
            // named elements.
            this.InitPageUI();
            // While the left button is held, ResizeMode is switched to NoResize. The button-up
            // handler below switches it back to CanResize, but only from NoResize, so any other
            // mode is left as it is.
            this.PreviewMouseLeftButtonDown += delegate (object sender, MouseButtonEventArgs e)
            {
                if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
                {
                    base.ResizeMode = System.Windows.ResizeMode.NoResize;
                }
            };
            this.PreviewMouseLeftButtonUp += delegate (object sender, MouseButtonEventArgs e)
            {
                if (base.ResizeMode == System.Windows.ResizeMode.NoResize)
                {
                    base.ResizeMode = System.Windows.ResizeMode.CanResize;
                }
            };
        }

        /// <summary>
        /// Applies icon brushes and localized text keys, then restores the geometry from the
        /// Position string that SaveSetting writes.
        /// </summary>
        private void InitPageUI()
        {
            this.GdViewListMenu.Background = LorroRix.Module.GlobalGdiResources.GetBrush("NExpand");
            this.GridDragFlag.Background = LorroRix.Module.GlobalGdiResources.GetBrush("NDrag");
            this.BtnNetwork.Background = LorroRix.Module.GlobalGdiResources.GetBrush("Ndisconnection");
            this.BtnLock.Background = LorroRix.Module.GlobalGdiResources.GetBrush("_lock");
            this.BtnSetting.Background = LorroRix.Module.GlobalGdiResources.GetBrush("Nsetting");
            this.BtnAdd.Background = LorroRix.Module.GlobalGdiResources.GetBrush("NAddWhite");                

            LorroRix.Utils.ResourceUtils.SetDynamicResourceKey(this.TbArchive, TextBlock.TextProperty, "EaasyArchiveTitleText");
            LorroRix.Utils.ResourceUtils.SetDynamicResourceKey(this.GdViewListMenu, FrameworkElement.ToolTipProperty, "SwitchListText");
            LorroRix.Utils.ResourceUtils.SetDynamicResourceKey(this.BtnNetwork, FrameworkElement.ToolTipProperty, "ButtonNetworkTip");
            LorroRix.Utils.ResourceUtils.SetDynamicResourceKey(this.BtnLock, FrameworkElement.ToolTipProperty, "ButtonLockTip");
            LorroRix.Utils.ResourceUtils.SetDynamicResourceKey(this.BtnSetting, FrameworkElement.ToolTipProperty, "ButtonSettingTip");

            // These defaults, 400 high and 300 wide, also become the minimum size further down.
            double heightDefault = 400;
            double widthDefault = 300;
            string position = this.modelPlugin.Position;
            // With no saved position the window goes to 10,10, and Width is also assigned
            // heightDefault, so the first window is 400 by 400.
            if (string.IsNullOrEmpty(position))
            {
                this.Top = 10;
                this.Left = 10;
                this.Height = heightDefault;
                this.Width = heightDefault;
            }
            else
            {
                // The expected format is "W_H_L_T". For example, "320_450_100_80" gives Width 320,
                // Height 450, Left 100 and Top 80. RemoveEmptyEntries lets "320__450_100_80" still
                // yield four parts, and a negative part such as "-40" is kept because only
                // underscores split the string.
                string[] positionArr = position.Split(new string[] { "_" }, StringSplitOptions.RemoveEmptyEntries);
                if (positionArr.Length == 4)
                {
                    var number = new int[4];
                    var isNumOk = new bool[4];
                    for (int i = 0; i < 4; i++)
                    {
                        isNumOk[i] = int.TryParse(positionArr[i], out number[i]);
                    }
                    // If any of the four parts fails to parse, nothing is applied and the window
                    // keeps the size and position it already had.
                    if (isNumOk[0] && isNumOk[1] && isNumOk[2] && isNumOk[3])
                    {
                        // A saved width below 300 is ignored. For example, "250_450_100_80" keeps
                        // the current Width, and the MinWidth set below then enforces 300.
                        if (number[0] > 0 && number[0] >= widthDefault)
                        {
                            this.Width = number[0];
                        }
                        if (number[1] > 0 && number[1] >= heightDefault)
                        {
                            this.Height = number[1];
                        }
                        // Left and Top are taken without range checks, so negative values are
                        // kept, such as a window placed on a monitor to the left of the primary
                        // one.
                        this.Left = number[2];
                        this.Top = number[3];                            
                    }
                }
                else
                {
                    // Any part count other than four falls back to the same defaults used for an
                    // empty Position.
                    this.Top = 10;
                    this.Left = 10;
                    this.Height = heightDefault;
                    this.Width = heightDefault;
                }
            }

            // The minimums are set only after the restore, so they apply on top of the restored
            // size.
            this.MinHeight = heightDefault;
            this.MinWidth = widthDefault;

            // Registers the restored bounds with DockingManager. stateModify is reset so the
            // window starts on the board content rather than the archive.
            LorroRix.Module.DockingManager.Update(this.pluginId, this);
            this.stateModify = 0;
        }
        /// <summary>
        /// InitPageSetting must run first: it reloads modelPlugin and pageLock from app data, so
        /// the lock value and board passed to the menus and content afterwards are current. An
        /// exception is logged and swallowed, and the remaining steps are then skipped.
        /// </summary>
        private void Window_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                this.InitPageSetting();
                this.SetNetworkVisiable();
                // The header buttons start hidden, and Window_MouseEnter shows them.
                this.SetControlVisiable(System.Windows.Visibility.Hidden);
                this.SettingMenu.UpdateLockStatus(this.pageLock);
                // The menus and the style panel act on this widget and its current board.
                this.SettingMenu.PluginId = this.pluginId;
                this.WidgetSet.PluginId = this.pluginId;
                // The menus are synced to the stored board before InitData. If that board no
                // longer exists, ChangeContentList updates them again with the replacement board.
                this.ListMenu.UpdateChooseData(this.boardId, this.boardType);
                this.SettingMenu.UpdateBoardId(this.boardId);
                this.SettingMenu.UpdateBoardType(this.boardType);
                this.WidgetSet.UpdateSource(this.boardType);
                // InitMenu sizes the side menus from Height. FitterUi sets the expanded widths of
                // the menu animations for the current language.
                this.InitMenu();
                this.FitterUi();
                this.InitData(false);
                this.RefreshTaskBar();

                // Hides the window from the task switcher through User32Helper. This runs last,
                // after RefreshTaskBar has toggled ShowInTaskbar.
                LorroRix.Helper.User32Helper.HideWinTab(this);
            }
            catch (Exception ex)
            {
                LorroRix.Module.WriteLog.Write("Widget Load", ex);
            }
        }

        /// <summary>
        /// Rebuilds brushes, font colors, margins and the edge-attach state from the shared model,
        /// then pushes the model into the existing content control without recreating it.
        /// </summary>
        public void InitPageSetting()
        {
            this.modelPlugin = LorroRix.CState.appData.listPlugin[this.pluginId];

            // Any isLock value other than 1 counts as unlocked.
            this.pageLock = this.modelPlugin.isLock == 1 ? true : false;

            // A model Opacity of exactly 0 becomes 0.01. Every other value is used as it is.
            if (this.modelPlugin.Opacity == 0)
            {
                this.solidBrushBg = new System.Windows.Media.SolidColorBrush
                {
                    Color = this.modelPlugin.BkgColor,
                    Opacity = 0.01
                };
            }
            else
            {
                this.solidBrushBg = new System.Windows.Media.SolidColorBrush
                {
                    Color = this.modelPlugin.BkgColor,
                    Opacity = this.modelPlugin.Opacity
                };
            }
            this.MainBd.Background = this.solidBrushBg;

            this.solidBrushChange = new System.Windows.Media.SolidColorBrush
            {
                Color = this.modelPlugin.BkgColor,
                Opacity = 0.05
            };

            this.solidBrush100 = new System.Windows.Media.SolidColorBrush
            {
                Color = this.modelPlugin.BkgColor,
                Opacity = 0.01
            };

            // With Opacity 0 the resize rectangles are hidden and filled with the 0.01 brush.
            // Otherwise they are visible and share the background brush.
            if (this.modelPlugin.Opacity == 0)
            {
                this.SetBorderVisiable(System.Windows.Visibility.Hidden, solidBrush100);
            }
            else
            {
                this.SetBorderVisiable(System.Windows.Visibility.Visible, solidBrushBg);
            }

            // The main font color is fully opaque and the secondary color is the same color at 30%
            // opacity. These are handed to MainGrid for the content to use.
            this.MainGrid.mFontColor = new SolidColorBrush(this.modelPlugin.FontColor);
            this.MainGrid.mFontColorSub = new SolidColorBrush { Color = this.modelPlugin.FontColor, Opacity = 0.3 };
            // Recolors the title and archive tabs so the active one uses the full font color.
            this.ChangeListAndAchive();

            // Layout 0 uses 19-unit margins and any other value uses 15. UpdateLayout applies 24
            // and 20 for the same two choices, so the margins depend on which of the two ran last.
            if (this.modelPlugin.Layout == 0)
            {
                this.MainGrid.mBoardMarginMain = new System.Windows.Thickness(19, 19, 19, 0);
                this.MainGrid.mBoardMarginSub = new System.Windows.Thickness(19, 0, 19, 0);
            }
            else
            {
                this.MainGrid.mBoardMarginMain = new System.Windows.Thickness(15, 15, 15, 0);
                this.MainGrid.mBoardMarginSub = new System.Windows.Thickness(15, 0, 15, 0);
            }

            // When the setting is off, an existing companion is closed. When it is on, HideShow is
            // tried only if no companion exists yet.
            this.sorption = this.modelPlugin.Sorption;
            if (!this.sorption)
            {
                if (this.winSorption != null)
                {
                    // The widget is made visible before the companion closes, because while a
                    // companion exists the widget can be hidden, as the guard in HideShow allows.
                    this.Visibility = System.Windows.Visibility.Visible;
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

            this.RefreshContentPageSetting();
        }

        /// <summary>
        /// Sends the current model to whichever control ListItem holds. If the control's type does
        /// not match stateModify and boardType, for example during a swap, nothing is done.
        /// </summary>
        private void RefreshContentPageSetting()
        {
            // 刷新内容 
            if (this.stateModify == 1)
            {
                if (this.ListItem.Content is LorroRix.View.Plugin.ArchiveWidget)
                {
                    (this.ListItem.Content as LorroRix.View.Plugin.ArchiveWidget).InitOrRefreshPageSetting(this.modelPlugin);
                    return;
                }
            }
            else if (this.boardType == 5)
            {
                if (this.ListItem.Content is LorroRix.View.Plugin.CountdownWidget)
                {
                    (this.ListItem.Content as LorroRix.View.Plugin.CountdownWidget).InitOrRefreshPageSetting(this.modelPlugin);
                    return;
                }
            }
            else if (this.boardType == 4)
            {
                if (this.ListItem.Content is LorroRix.View.Plugin.ScheduleWidget)
                {
                    (this.ListItem.Content as LorroRix.View.Plugin.ScheduleWidget).InitOrRefreshPageSetting(this.modelPlugin);
                    return;
                }
            }
            else if (this.boardType == 3)
            {
                if (this.ListItem.Content is LorroRix.View.Plugin.MemoWidget)
                {
                    (this.ListItem.Content as LorroRix.View.Plugin.MemoWidget).InitOrRefreshPageSetting(this.modelPlugin);
                    return;
                }
            }
            else if (this.boardType == 2)
            {
                if (this.ListItem.Content is LorroRix.View.Plugin.ListWidget)
                {
                    (this.ListItem.Content as LorroRix.View.Plugin.ListWidget).InitOrRefreshPageSetting(this.modelPlugin);
                }
            }
        }

        /// <summary>
        /// 设置外边框可视性
        /// </summary>
        /// <param name="state">是否可视</param>
        private void SetBorderVisiable(System.Windows.Visibility state, System.Windows.Media.Brush brush)
        {
            // The same eight rectangles, in the same order, that the constructor hands to
            // ResizeWinHelper2.
            System.Windows.Shapes.Rectangle[] shapes = new System.Windows.Shapes.Rectangle[8]
             {
                    this.ResizeTopLeft, this.ResizeTop, this.ResizeTopRight, this.ResizeLeft,
                    this.ResizeRight, this.ResizeBottomLeft, this.ResizeBottom, this.ResizeBottomRight
             };

            for (int i = 0; i < shapes.Length; i++)
            {
                shapes[i].Visibility = state;
                shapes[i].Fill = brush;
            }
        }


        /// <summary>
        /// 初始化面板大小
        /// </summary>
        private void InitMenu()
        {
            // Both side menus span the full window height, and their scroll areas get Height minus
            // 64. For example, a height of 400 gives a scroll height of 336.
            this.ListMenu.Height = this.Height;
            this.ListMenu.UpdateScrollHeight(this.Height - 64);

            this.SettingMenu.Height = this.Height;
            this.SettingMenu.UpdateScrollHeight(this.Height - 64);
        }

        /// <summary>
        /// 计算标题最大宽度，避免被右侧按钮遮挡
        /// </summary>
        private void UpdateTitleMaxWidth()
        {
            // 右侧预留各按钮宽度（36px按钮 / 20px网络图标）
            double rightReserved = 20; // padding + 基础间距
            // Reserved space starts at 20. Lock and add each add 36 when visible and the network
            // icon adds 20. For example, width 300 with lock, network and archive visible gives
            // 20+36+20=76 reserved and 300-32-76-12-52=128.
            if (this.BtnLock.Visibility == Visibility.Visible) rightReserved += 36;
            if (this.BtnAdd.Visibility == Visibility.Visible) rightReserved += 36;
            if (this.BtnNetwork.Visibility == Visibility.Visible) rightReserved += 20;
            // 归档标题可见时留出固定边距
            double archiveReserved = this.TbArchive.Visibility == Visibility.Visible ? 52 : 0;
            // The result never goes below 80. For example, width 200 with every button and the
            // archive tab visible gives 200-32-112-12-52=-8, which is raised to 80.
            double maxW = Math.Max(80, this.ActualWidth - 32 - rightReserved - 12 - archiveReserved);
            this.TbTitle.MaxWidth = maxW;
        }

        /// <summary>
        /// 初始化数据
        /// </summary>
        /// <param name="IsChange"></param>
        private void InitData(bool IsChange = false)
        {
            // Types 2, 3 and 5 stop the schedule timer, clear scheduleTime and recompute the title
            // width, because type 4 fixes the title width at 120.
            if (this.boardType == 2)
            {
                this.scheduleTimeTimer.Stop();
                this.scheduleTime = null;
                this.UpdateTitleMaxWidth(); // 清除时间标题对最大宽度的影响
                if (LorroRix.CState.appData.listBingObsBoard.ContainsKey(this.boardId))
                {
                    LorroRix.Model.ModelBoard modelBoard = LorroRix.CState.appData.listBingObsBoard[this.boardId];
                    this.TbTitle.Text = modelBoard.board_name;
                }
                else
                {
                    // If the stored board is gone, ChangeContentList picks a replacement and calls
                    // InitData again, which builds the content. The InitOrRefreshContent at the
                    // end of this call then runs once more for the new board.
                    this.ChangeContentList();
                }
            }
            else if (this.boardType == 3)
            {
                this.scheduleTimeTimer.Stop();
                this.scheduleTime = null;
                this.UpdateTitleMaxWidth(); // 清除时间标题对最大宽度的影响
                if (LorroRix.CState.appData.listBingObsNote.ContainsKey(this.boardId))
                {
                    LorroRix.Model.ModelNote modelNote = LorroRix.CState.appData.listBingObsNote[this.boardId];
                    this.TbTitle.Text = modelNote.board_name;
                }
                else
                {
                    this.ChangeContentList();
                }
            }
            else if (this.boardType == 4)
            {
                // The title and timer are set up only on the first entry into the schedule board.
                // A later call while scheduleTime is still set leaves the title and timer as they
                // are.
                if (this.scheduleTime == null)
                {
                    this.scheduleTime = LorroRix.Common.CMethod.GetDateTimeNow();
                    // DayOfWeek.ToString("d") gives the numeric value from 0 (Sunday) to 6
                    // (Saturday), so the weekday arrays are indexed Sunday-first. Wednesday, for
                    // example, reads entry 3.
                    string temp = this.GetWeekDays()[Convert.ToInt32(this.scheduleTime.Value.DayOfWeek.ToString("d"))];
                    this.TbTitle.Text = temp + " " + this.scheduleTime.Value.ToString("MM-dd");
                    // The width is fixed because UpdateTitleMaxWidth is bypassed for this board.
                    // The other board types call it again to undo this.
                    this.TbTitle.MaxWidth = 120; // 日程板块：固定标题最大宽度
                    this.scheduleTimeTimer.Interval = TimeSpan.FromSeconds(1);
                    // Removing the handler before adding it keeps exactly one subscription even
                    // when this branch runs again after the timer was stopped.
                    this.scheduleTimeTimer.Tick -= new EventHandler(this.ScheduleTimeTimer_Tick);
                    this.scheduleTimeTimer.Tick += new EventHandler(this.ScheduleTimeTimer_Tick);
                    this.scheduleTimeTimer.Start();
                }
            }
            else if (this.boardType == 5)
            {
                this.scheduleTimeTimer.Stop();
                this.scheduleTime = null;
                this.UpdateTitleMaxWidth(); // 清除时间标题对最大宽度的影响
                // The countdown title comes from the CountDownText resource instead of a board
                // name.
                LorroRix.Utils.ResourceUtils.SetDynamicResourceKey(this.TbTitle, TextBlock.TextProperty, "CountDownText");
            }
            this.InitOrRefreshContent(IsChange);
        }

        /// <summary>
        /// 日程标题定时更新
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ScheduleTimeTimer_Tick(object sender, EventArgs e)
        {
            // Called every second. In the usual case nothing changes unless the calendar day
            // differs from scheduleTime.
            this.RefreshScheduleTitle();
        }

        /// <summary>
        /// 刷新日程标题
        /// </summary>
        private void RefreshScheduleTitle(bool IsChangeLanguage = false)
        {
            if (this.boardType == 4)
            {
                DateTime tempNow = LorroRix.Common.CMethod.GetDateTimeNow();
                if (this.scheduleTime == null)
                {
                    this.scheduleTime = tempNow;
                    string temp = this.GetWeekDays()[Convert.ToInt32(this.scheduleTime.Value.DayOfWeek.ToString("d"))];
                    this.TbTitle.Text = temp + " " + this.scheduleTime.Value.ToString("MM-dd");
                    return;
                }
                else
                {
                    if (this.scheduleTime != null && this.scheduleTime != null)
                    {
                        // 日程标题跨天更新
                        if (this.scheduleTime.Value.Year != tempNow.Year || this.scheduleTime.Value.Month != tempNow.Month
                           || this.scheduleTime.Value.Day != tempNow.Day)
                        {
                            this.scheduleTime = tempNow;
                            string temp = this.GetWeekDays()[Convert.ToInt32(this.scheduleTime.Value.DayOfWeek.ToString("d"))];
                            this.TbTitle.Text = temp + " " + this.scheduleTime.Value.ToString("MM-dd");
                            // When the day changes, the schedule content reloads so it matches the
                            // new date shown in the title.
                            this.RefreshListData();
                            return;
                        }
                        else
                        {
                            if (IsChangeLanguage)
                            {
                                string temp = this.GetWeekDays()[Convert.ToInt32(this.scheduleTime.Value.DayOfWeek.ToString("d"))];
                                this.TbTitle.Text = temp + " " + this.scheduleTime.Value.ToString("MM-dd");
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 获取星期名称
        /// </summary>
        /// <returns></returns>
        private string[] GetWeekDays()
        {
            // sysLanguage true selects the simplified Chinese names and false selects the English
            // names. Each array must hold entries for indexes 0 to 6, since callers index it by
            // DayOfWeek.
            if (LorroRix.CState.sysLanguage)
            {
                //中简
                return LorroRix.CState.weekdaysZhSim;
            }
            else
            {
                //英文
                return LorroRix.CState.weekdayEnSim;
            }
        }

        /// <summary>
        /// 初始化或者刷新面板数据
        /// </summary>
        /// <param name="IsChange"></param>
        private void InitOrRefreshContent(bool IsChange = false)
        {
            // Content, DataContext and Tag are cleared before the new control is created, so the
            // previous control's data context does not carry over. Archive mode is checked first
            // and takes precedence over boardType.
            this.ListItem.Content = null;
            this.ListItem.ClearValue(System.Windows.FrameworkElement.DataContextProperty);
            this.ListItem.ClearValue(System.Windows.FrameworkElement.TagProperty);
            if (this.stateModify == 1)
            {
                // Each branch creates a new control, hands it the lock state and then places it in
                // ListItem, so the control is locked from its first display.
                LorroRix.View.Plugin.ArchiveWidget item_01 = new LorroRix.View.Plugin.ArchiveWidget(this.modelPlugin);
                item_01.UpdatePageLock(this.pageLock);
                this.ListItem.Content = item_01;
                return;
            }
            if (this.boardType == 5)
            {
                LorroRix.View.Plugin.CountdownWidget item_02 = new LorroRix.View.Plugin.CountdownWidget(this.modelPlugin);
                item_02.UpdatePageLock(this.pageLock);
                this.ListItem.Content = item_02;
                return;
            }
            if (this.boardType == 4)
            {
                LorroRix.View.Plugin.ScheduleWidget item_03 = new LorroRix.View.Plugin.ScheduleWidget(this.modelPlugin);
                item_03.UpdatePageLock(this.pageLock);
                this.ListItem.Content = item_03;
                return;
            }
            if (this.boardType == 3)
            {
                // The memo and list controls also receive boardId. The countdown, schedule and
                // archive controls are built from the model alone.
                LorroRix.View.Plugin.MemoWidget item_04 = new LorroRix.View.Plugin.MemoWidget(this.modelPlugin, this.boardId);
                item_04.UpdatePageLock(this.pageLock);
                this.ListItem.Content = item_04;
                return;
            }
            if (this.boardType == 2)
            {
                LorroRix.View.Plugin.ListWidget item_05 = new LorroRix.View.Plugin.ListWidget(this.modelPlugin, this.boardId);
                item_05.UpdatePageLock(this.pageLock);
                this.ListItem.Content = item_05;
                return;
            }
        }

        /// <summary>
        /// 设置网络状态可视性
        /// </summary>
        public void SetNetworkVisiable()
        {
            // May be called from any thread. Off the UI thread the same check runs through a
            // synchronous Dispatcher.Invoke. The icon is Visible while disconnected and Collapsed
            // otherwise, so it takes no space when hidden.
            if (this.Dispatcher.CheckAccess())
            {
                if (LorroRix.CState.isNetworkDisconnected)
                {
                    this.BtnNetwork.Visibility = System.Windows.Visibility.Visible;
                    return;
                }

                this.BtnNetwork.Visibility = System.Windows.Visibility.Collapsed;
            }
            else
            {
                this.Dispatcher.Invoke(
                    new Action(
                        delegate
                        {
                            if (LorroRix.CState.isNetworkDisconnected)
                            {
                                this.BtnNetwork.Visibility = System.Windows.Visibility.Visible;
                                return;
                            }

                            this.BtnNetwork.Visibility = System.Windows.Visibility.Collapsed;
                        }
                    )
                );
            }
        }

        /// <summary>
        /// 设置控件可视性
        /// </summary>
        /// <param name="state">是否可视</param>
        private void SetControlVisiable(System.Windows.Visibility state)
        {
            // The lock button follows state only while the widget is locked. When unlocked it
            // keeps the Hidden value that LockBoard gave it.
            this.BtnSetting.Visibility = state;
            if (this.pageLock)
            {
                this.BtnLock.Visibility = state;
            }

            this.GridDragFlag.Visibility = state;
            // When the widget is locked, the drag flag stays hidden even while the rest of the
            // header is shown.
            if (state == System.Windows.Visibility.Visible && this.pageLock)
            {
                this.GridDragFlag.Visibility = System.Windows.Visibility.Hidden;
            }

            // Runs last because the network margin and the title width both depend on the
            // visibilities set above.
            this.SetNetworkDisplayVisible();
            this.UpdateTitleMaxWidth();
        }

        /// <summary>
        /// 计算设置网络状态按钮的边缘间隔
        /// </summary>
        private void SetNetworkDisplayVisible()
        {
            // The right margin is 16 when either the settings or the lock button is visible, and 0
            // when both are hidden.
            double num = 0;
            if (this.BtnSetting.Visibility == System.Windows.Visibility.Visible)
            {
                num = 16;
            }
            if (this.BtnLock.Visibility == System.Windows.Visibility.Visible)
            {
                num = 16;
            }
            this.BtnNetwork.Margin = new System.Windows.Thickness(0, 0, num, 0);
        }

        /// <summary>
        /// 调整面板背景透明度
        /// </summary>
        /// <param name="transparency">透明度</param>
        public void UpdateBackground(double transparency)
        {
            // The argument is transparency, so opacity is 1 minus it. For example, 0.3 gives 0.7,
            // and 1 gives 0.01 instead of 0. modelPlugin.Opacity is not changed here, so the hover
            // logic still reads the model's value.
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
        /// 调整面板布局
        /// </summary>
        /// <param name="layout">布局</param>
        public void UpdateLayout(int layout)
        {
            // Layout 0 uses 24-unit margins and any other value uses 20. The new margins are then
            // pushed to the current content.
            if (layout == 0)
            {
                this.MainGrid.mBoardMarginMain = new System.Windows.Thickness(24, 24, 24, 0);
                this.MainGrid.mBoardMarginSub = new System.Windows.Thickness(24, 0, 24, 0);
            }
            else
            {
                this.MainGrid.mBoardMarginMain = new System.Windows.Thickness(20, 20, 20, 0);
                this.MainGrid.mBoardMarginSub = new System.Windows.Thickness(20, 0, 20, 0);
            }

            // 刷新内容 
            this.RefreshContentPageSetting();
        }

        /// <summary>
        /// 刷新语言
        /// </summary>
        public void RefreshLanguage()
        {
            // FitterUi also collapses open menus so they reopen at the new language's width.
            this.FitterUi();
            this.RefreshScheduleTitle(true);
            this.RefreshContentControlLanguage();
        }

        private void RefreshContentControlLanguage()
        {
            // 刷新内容 
            if (this.stateModify == 1)
            {
                if (this.ListItem.Content is LorroRix.View.Plugin.ArchiveWidget)
                {
                    (this.ListItem.Content as LorroRix.View.Plugin.ArchiveWidget).RefreshLanguage();
                    return;
                }
            }
            else
            {
                // In board mode only the countdown control has its language refreshed. The other
                // content types are left unchanged.
                if (this.ListItem.Content is LorroRix.View.Plugin.CountdownWidget)
                {
                    (this.ListItem.Content as LorroRix.View.Plugin.CountdownWidget).RefreshLanguage();
                }
            }
        }

        /// <summary>
        /// In archive mode the archive reloads with no filter. In board mode only the schedule
        /// board reacts, and only when the fixed schedule board setting has Sorption or
        /// DoneSorption set.
        /// </summary>
        public void RefreshArchiveData()
        {
            if (this.stateModify == 1)
            {
                if (this.ListItem.Content is LorroRix.View.Plugin.ArchiveWidget)
                {
                    (this.ListItem.Content as LorroRix.View.Plugin.ArchiveWidget).InitOrRefreshData(null);
                    return;
                }
            }
            else
            {
                if (this.boardType == 4)
                {
                    LorroRix.Model.ModelBoardSetting scheduleBoardSetting = LorroRix.CState.appData.appFixBoard.GetBoardSetting(LorroRix.CString.schedule);
                    if (scheduleBoardSetting.Sorption || scheduleBoardSetting.DoneSorption)
                    {
                        this.RefreshScheduleData();
                    }
                }
            }
        }

        public void RefreshScheduleData()
        {
            if (this.boardType == 4)
            {
                if (this.ListItem.Content is LorroRix.View.Plugin.ScheduleWidget)
                {
                    (this.ListItem.Content as LorroRix.View.Plugin.ScheduleWidget).InitOrRefreshData();
                }
            }
        }

        public void RefreshCountDownData()
        {
            if (this.boardType == 5)
            {
                if (this.ListItem.Content is LorroRix.View.Plugin.CountdownWidget)
                {
                    (this.ListItem.Content as LorroRix.View.Plugin.CountdownWidget).InitOrRefreshData();
                }
            }
        }

        /// <summary>
        /// Works only in board mode. Schedule and countdown reload with no argument and the list
        /// reloads with a null argument. Memo content is refreshed through RefreshMemoData instead.
        /// </summary>
        public void RefreshListData()
        {
            if (this.stateModify == 0)
            {
                if (this.boardType == 4)
                {
                    this.RefreshScheduleData();
                    return;
                }

                if (this.boardType == 5)
                {
                    if (this.ListItem.Content is LorroRix.View.Plugin.CountdownWidget)
                    {
                        (this.ListItem.Content as LorroRix.View.Plugin.CountdownWidget).InitOrRefreshData();
                    }
                    return;
                }

                if (this.boardType == 2)
                {
                    if (this.ListItem.Content is LorroRix.View.Plugin.ListWidget)
                    {
                        (this.ListItem.Content as LorroRix.View.Plugin.ListWidget).InitOrRefreshData(null);
                    }
                    return;
                }
            }
        }

        /// <summary>
        /// Reloads memo content for the current boardId, only in board mode and only when a
        /// MemoWidget is shown.
        /// </summary>
        public void RefreshMemoData()
        {
            if (this.stateModify == 0)
            {
                if (this.boardType == 3)
                {
                    if (this.ListItem.Content is LorroRix.View.Plugin.MemoWidget)
                    {
                        (this.ListItem.Content as LorroRix.View.Plugin.MemoWidget).InitOrRefreshData(boardId);
                    }
                }
            }
        }

        /// <summary>
        /// 刷新界面文本
        /// </summary>
        private void FitterUi()
        {
            // The ExpandListMenu resource must exist, and its first child must be a
            // DoubleAnimation whose To is the expanded width. That width is 148 for simplified
            // Chinese and 175 otherwise.
            var daListMenu = (this.Resources["ExpandListMenu"] as System.Windows.Media.Animation.Storyboard).Children[0] as System.Windows.Media.Animation.DoubleAnimation;
            if (daListMenu != null)
            {
                if (LorroRix.CState.sysLanguage)//中简
                {
                    daListMenu.To = 148;
                    if (this.ListMenu.Width > 0)
                    {
                        // An open menu is collapsed so it does not stay at the old language's
                        // width.
                        this.ListMenu_CloseListMenu(null, null);
                    }
                }
                else
                {
                    daListMenu.To = 175;
                    if (this.ListMenu.Width > 0)
                    {
                        this.ListMenu_CloseListMenu(null, null);
                    }
                }
            }

            // The same rule applies to the settings menu, with widths of 122 and 175.
            var daSetMenu = (this.Resources["ExpandSetMenu"] as System.Windows.Media.Animation.Storyboard).Children[0] as System.Windows.Media.Animation.DoubleAnimation;
            if (daSetMenu != null)
            {
                if (LorroRix.CState.sysLanguage)//中简
                {
                    daSetMenu.To = 122;
                    if (this.SettingMenu.Width > 0)
                    {
                        this.SettingMenu_CloseSetMenu(null, null);
                    }
                }
                else
                {
                    daSetMenu.To = 175;
                    if (this.SettingMenu.Width > 0)
                    {
                        this.SettingMenu_CloseSetMenu(null, null);
                    }
                }
            }
        }

        /// <summary>
        /// 打开内容切换
        /// </summary>
        private void OpenListMenu_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // The settings menu and widget style panel are collapsed first, so only one side panel
            // is open at a time. The press is marked handled so it stops bubbling to ancestor
            // handlers.
            this.SettingMenu_CloseSetMenu(null, null);
            this.CloseWidgetSet_Event(null, null);
            (this.Resources["ExpandListMenu"] as System.Windows.Media.Animation.Storyboard).Begin();
            e.Handled = true;
        }

        /// <summary>
        /// 关闭内容切换
        /// </summary>
        private void ListMenu_CloseListMenu(object sender, System.Windows.RoutedEventArgs e)
        {
            (this.Resources["CollapseListMenu"] as System.Windows.Media.Animation.Storyboard).Begin();
        }

        /// <summary>
        /// 选择内容切换
        /// </summary>
        private void ListMenu_ChooseListMenu(object sender, System.Windows.RoutedEventArgs e)
        {
            // Order matters: the countdown input and any child item window of the old content are
            // closed while boardType still holds the old value, and only then do the menus, fields
            // and stored model take the new board.
            LorroRix.EventArg.ListMenuRoutedEventArgs listMenuRoutedEventArgs = e as LorroRix.EventArg.ListMenuRoutedEventArgs;
            this.CloseBottomInputByChange(listMenuRoutedEventArgs.boardType);
            // The child item window is closed only when the board actually changes. Choosing the
            // same board keeps it open.
            if (this.boardType != listMenuRoutedEventArgs.boardType || this.boardId != listMenuRoutedEventArgs.boardId)
            {
                this.ClosePluginWindow();
            }

            this.SettingMenu.UpdateBoardId(listMenuRoutedEventArgs.boardId);
            this.SettingMenu.UpdateBoardType(listMenuRoutedEventArgs.boardType);
            this.WidgetSet.UpdateSource(listMenuRoutedEventArgs.boardType);

            this.boardId = listMenuRoutedEventArgs.boardId;
            this.boardType = listMenuRoutedEventArgs.boardType;
            this.modelPlugin.board_id = listMenuRoutedEventArgs.boardId;
            this.modelPlugin.board_type = listMenuRoutedEventArgs.boardType;
            // Persists the new board choice before the content is rebuilt, so a restart shows the
            // same board.
            LorroRix.CState.appData.appPluginData.UpdatePluginBoard(this.modelPlugin);

            // IsChange is passed as true here. The menu collapses only after the new content has
            // been built.
            this.InitData(true);
            (this.Resources["CollapseListMenu"] as System.Windows.Media.Animation.Storyboard).Begin();
        }

        /// <summary>
        /// A CountdownInput height above 0 is taken to mean the input is open. It is closed only
        /// when the board type changes.
        /// </summary>
        private void CloseBottomInputByChange(int newBoardType)
        {
            if (newBoardType != this.boardType)
            {
                if (this.CountdownInput.Height > 0)
                {
                    this.uCountdownInput_CloseCountdownInpput(null, null);
                }
            }
        }

        /// <summary>
        /// Picks the content by the current boardType and closes its winMainItem, for the countdown
        /// and list controls only. Other content types have nothing closed here.
        /// </summary>
        private void ClosePluginWindow()
        {
            if (this.boardType == 5)
            {
                if (ListItem.Content is LorroRix.View.Plugin.CountdownWidget)
                {
                    var countdownWidget = ListItem.Content as LorroRix.View.Plugin.CountdownWidget;
                    if (countdownWidget.winMainItem != null)
                    {
                        countdownWidget.winMainItem.Close();
                        countdownWidget.winMainItem = null;
                    }
                }
            }
            else if (this.boardType == 2)
            {
                if (ListItem.Content is LorroRix.View.Plugin.ListWidget)
                {
                    var listWidget = ListItem.Content as LorroRix.View.Plugin.ListWidget;
                    if (listWidget.winMainItem != null)
                    {
                        listWidget.winMainItem.Close();
                        listWidget.winMainItem = null;
                    }
                }
            }
        }

        /// <summary>
        /// 关闭设置界面
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SettingMenu_CloseSetMenu(object sender, System.Windows.RoutedEventArgs e)
        {
            (this.Resources["CollapseSetMenu"] as System.Windows.Media.Animation.Storyboard).Begin();
        }

        /// <summary>
        /// 打开插件设置界面
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SettingMenu_OpenWidgetSet(object sender, System.Windows.RoutedEventArgs e)
        {
            (this.Resources["CollapseSetMenu"] as System.Windows.Media.Animation.Storyboard).Begin();
            (this.Resources["ExpandWidgetSet"] as System.Windows.Media.Animation.Storyboard).Begin();
        }

        /// <summary>
        /// 打开内容切换
        /// </summary>
        private void SettingMenu_ChangeListSetMenu(object sender, System.Windows.RoutedEventArgs e)
        {
            // Does not open a chooser. ChangeContentList switches straight to the first available
            // board, using the fallback order described there.
            this.ChangeContentList();
            (this.Resources["CollapseSetMenu"] as System.Windows.Media.Animation.Storyboard).Begin();
        }

        public void CloseWidgetSet_Event(object sender, System.Windows.RoutedEventArgs e)
        {
            (this.Resources["CollapseWidgetSet"] as System.Windows.Media.Animation.Storyboard).Begin();

        }

        /// <summary>
        /// 关闭日历
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void uCountdownInput_CloseCalendar(object sender, System.Windows.RoutedEventArgs e)
        {
            (this.Resources["CollapseCountdownInputWidthCalendar"] as System.Windows.Media.Animation.Storyboard).Begin();

        }

        /// <summary>
        /// 打开日历
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void uCountdownInput_OpenCalendar(object sender, System.Windows.RoutedEventArgs e)
        {
            (this.Resources["ExpandCountdownInputWidthCalendar"] as System.Windows.Media.Animation.Storyboard).Begin();
        }

        /// <summary>
        /// 关闭底部输入框
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void uCountdownInput_CloseCountdownInpput(object sender, System.Windows.RoutedEventArgs e)
        {
            (this.Resources["CollapseCountdownInput"] as System.Windows.Media.Animation.Storyboard).Begin();
        }

        /// <summary>
        /// 打开过滤器
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ArchiveBar_OpenFilter(object sender, System.Windows.RoutedEventArgs e)
        {
            (this.Resources["ExpandArchiveFilter"] as System.Windows.Media.Animation.Storyboard).Begin();
        }

        /// <summary>
        /// The routed args are cast to ArchiveFilterEventArgs and sent to the archive control when
        /// one is shown.
        /// </summary>
        private void ArchiveFilter_Handle(object sender, System.Windows.RoutedEventArgs e)
        {
            LorroRix.EventArg.ArchiveFilterEventArgs filterEventArgs = e as LorroRix.EventArg.ArchiveFilterEventArgs;
            if (this.ListItem.Content is LorroRix.View.Plugin.ArchiveWidget)
            {
                (this.ListItem.Content as LorroRix.View.Plugin.ArchiveWidget).InitOrRefreshData(filterEventArgs);
            }
        }

        /// <summary>
        /// Collapses the filter panel and then applies the filter carried by the event.
        /// ArchiveFilter_Closed below only collapses the panel.
        /// </summary>
        private void ArchiveFilter_Close(object sender, System.Windows.RoutedEventArgs e)
        {
            (this.Resources["CollapseArchiveFilter"] as System.Windows.Media.Animation.Storyboard).Begin();
            LorroRix.EventArg.ArchiveFilterEventArgs filterEventArgs = e as LorroRix.EventArg.ArchiveFilterEventArgs;
            if (this.ListItem.Content is LorroRix.View.Plugin.ArchiveWidget)
            {

                (this.ListItem.Content as LorroRix.View.Plugin.ArchiveWidget).InitOrRefreshData(filterEventArgs);
            }
        }

        private void ArchiveFilter_Closed(object sender, System.Windows.RoutedEventArgs e)
        {
            (this.Resources["CollapseArchiveFilter"] as System.Windows.Media.Animation.Storyboard).Begin();
        }

        /// <summary>
        /// Acts only on list boards. A board that is missing or has state 2 is treated as gone and
        /// replaced through ChangeContentList. State 2 is the same value ChangeContentList filters
        /// out.
        /// </summary>
        public void RefreshTodoList()
        {
            if (this.boardType != 2)
            {
                return;
            }

            if (LorroRix.CState.appData.listBingObsBoard.ContainsKey(this.boardId))
            {
                LorroRix.Model.ModelBoard modelBoard = LorroRix.CState.appData.listBingObsBoard[this.boardId];
                if (modelBoard.state == 2)
                {
                    this.ChangeContentList();
                    return;
                }
            }
            else
            {
                this.ChangeContentList();
            }
        }

        /// <summary>
        /// Same rule as RefreshTodoList, applied to memo boards and listBingObsNote.
        /// </summary>
        public void RefreshNoteList()
        {
            if (this.boardType != 3)
            {
                return;
            }

            if (LorroRix.CState.appData.listBingObsNote.ContainsKey(this.boardId))
            {
                LorroRix.Model.ModelNote modelNote = LorroRix.CState.appData.listBingObsNote[this.boardId];
                if (modelNote.state == 2)
                {
                    this.ChangeContentList();
                    return;
                }
            }
            else
            {
                this.ChangeContentList();
            }
            return;
        }

        /// <summary>
        /// Fallback order: the board with the earliest create_timeEx whose state is not 2 (type 2),
        /// then the earliest such note (type 3), and otherwise the fixed schedule board (type 4).
        /// For example, boards A (create 5, state 2) and B (create 9, state 0) lead to B.
        /// </summary>
        private void ChangeContentList()
        {
            LorroRix.Base.SortableObservableCollection<LorroRix.Model.ModelBoard> listModelBoard1 = new
            LorroRix.Base.SortableObservableCollection<LorroRix.Model.ModelBoard>(
                    LorroRix.CState.appData.listBingObsBoard
                    .Where<KeyValuePair<string, LorroRix.Model.ModelBoard>>(item => item.Value.state
                            != 2)
                    .OrderBy(item => item.Value.create_timeEx)
                    .Select(item => item.Value)
            );
            LorroRix.Base.SortableObservableCollection<LorroRix.Model.ModelNote> listModelNote1 = new
            LorroRix.Base.SortableObservableCollection<LorroRix.Model.ModelNote>(
                    LorroRix.CState.appData.listBingObsNote
                    .Where<KeyValuePair<string, LorroRix.Model.ModelNote>>(item => item.Value.state
                            != 2)
                    .OrderBy(item => item.Value.create_timeEx)
                    .Select(item => item.Value)
            );

            if (listModelBoard1 != null && listModelBoard1.Count > 0)
            {
                // For each choice, the menus, the local fields and the stored model all receive
                // the same id and type, and the choice is persisted before the content is rebuilt.
                LorroRix.Model.ModelBoard modelBoard1 = listModelBoard1[0];
                this.ListMenu.UpdateChooseData(modelBoard1.board_id, 2);
                this.SettingMenu.UpdateBoardId(modelBoard1.board_id);
                this.SettingMenu.UpdateBoardType(2);
                this.WidgetSet.UpdateSource(2);
                this.boardId = modelBoard1.board_id;
                this.boardType = 2;
                this.modelPlugin.board_id = modelBoard1.board_id;
                this.modelPlugin.board_type = 2;
                LorroRix.CState.appData.appPluginData.UpdatePluginBoard(this.modelPlugin);

                this.InitData(false);
            }
            else if (listModelNote1 != null && listModelNote1.Count > 0)
            {
                LorroRix.Model.ModelNote modelNote1 = listModelNote1[0];
                this.ListMenu.UpdateChooseData(modelNote1.board_id, 3);
                this.SettingMenu.UpdateBoardId(modelNote1.board_id);
                this.SettingMenu.UpdateBoardType(3);
                this.WidgetSet.UpdateSource(3);
                this.boardId = modelNote1.board_id;
                this.boardType = 3;
                this.modelPlugin.board_id = modelNote1.board_id;
                this.modelPlugin.board_type = 3;
                LorroRix.CState.appData.appPluginData.UpdatePluginBoard(this.modelPlugin);

                this.InitData(false);
            }
            else
            {
                // The fixed schedule board id is looked up under the CString.schedule key. This
                // branch calls InitData with true, while the two branches above pass false.
                string boardId = LorroRix.CState.FixBoard[LorroRix.CString.schedule];

                this.ListMenu.UpdateChooseData(boardId, 4);
                this.SettingMenu.UpdateBoardId(boardId);
                this.SettingMenu.UpdateBoardType(4);
                this.WidgetSet.UpdateSource(4);

                this.boardId = boardId;
                this.boardType = 4;
                this.modelPlugin.board_id = boardId;
                this.modelPlugin.board_type = 4;
                LorroRix.CState.appData.appPluginData.UpdatePluginBoard(this.modelPlugin);

                this.InitData(true);
            }
        }

        /// <summary>
        /// A valid login with mVipDays above 0 removes an existing mask. Otherwise a mask is shown
        /// only if none exists and this window is visible. Calls from other threads go through a
        /// synchronous Dispatcher.Invoke.
        /// </summary>
        public void ShowUnMemberMask()
        {
            if (this.Dispatcher.CheckAccess())
            {
                if (LorroRix.CState.loginShare.IsValid() && LorroRix.CState.loginShare.mVipDays > 0)
                {
                    if (this.winMask != null)
                    {
                        this.RemoveMask();
                    }
                }
                else
                {
                    if (this.winMask == null)
                    {
                        if (this.Visibility == System.Windows.Visibility.Visible)
                        {
                            this.ShowMask(this);
                        }
                    }
                }
            }
            else
            {
                this.Dispatcher.Invoke(
                    new Action(
                        delegate
                        {
                            if (LorroRix.CState.loginShare.IsValid() && LorroRix.CState.loginShare.mVipDays > 0)
                            {
                                if (this.winMask != null)
                                {
                                    this.RemoveMask();
                                }
                            }
                            else
                            {
                                if (this.winMask == null)
                                {
                                    if (this.Visibility == System.Windows.Visibility.Visible)
                                    {
                                        this.ShowMask(this);
                                    }
                                }
                            }
                        }
                    )
                );
            }
        }

        /// <summary>
        /// Wraps the window's content: a new grid holds the original content as child 0 and a 50%
        /// black overlay as child 1. RemoveMask relies on this child order. The mask window gets
        /// the same bounds and is owned by this window.
        /// </summary>
        private void ShowMask(object obj)
        {
            this.winMask = new LorroRix.View.WinMask();
            System.Windows.Window window = null;
            if (obj is System.Windows.Window)
            {
                window = obj as System.Windows.Window;
            }

            System.Windows.Controls.Grid grid = new System.Windows.Controls.Grid()
            {
                Background = System.Windows.Media.Brushes.Black,
                Opacity = 0.5
            };
            // Pressing on the overlay still drags the window, through
            // ShowWindow_MouseLeftButtonDown.
            grid.MouseLeftButtonDown += this.ShowWindow_MouseLeftButtonDown;

            // Called with this, so window is the widget itself. Content is cleared before the old
            // element goes into the new grid, because a WPF element can have only one logical
            // parent.
            System.Windows.UIElement ui = window.Content as System.Windows.UIElement;
            window.Content = null;

            System.Windows.Controls.Grid grid1 = new Grid();
            grid1.Children.Add(ui);
            grid1.Children.Add(grid);
            window.Content = grid1;

            this.winMask.Left = window.Left;
            this.winMask.Top = window.Top;
            this.winMask.Height = window.Height;
            this.winMask.Width = window.Width;
            this.winMask.Owner = window;
            this.winMask.CloseMaskClicked += new WinMask.CloseMaskEventHandler(this.ShowWindow_CloseMaskClicked);
            this.winMask.CloseVipMaskClicked += new WinMask.CloseVipMaskEventHandler(this.ShowWindow_CloseVipMaskClicked);
            this.winMask.Show();
        }

        /// <summary>
        /// Drags the masked window and then saves its position. Exceptions from DragMove, such as
        /// the one WPF raises when the left button is no longer pressed, are ignored.
        /// </summary>
        private void ShowWindow_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                this.DragMove();
                this.SaveSetting();
            }
            catch (Exception)
            {
            }
        }

        private void ShowWindow_CloseMaskClicked(LorroRix.EventArg.MaskEventArgs e)
        {
            this.RemoveMask();
        }

        private void ShowWindow_CloseVipMaskClicked(LorroRix.EventArg.MaskEventArgs e)
        {
            this.RemoveMask();
        }
        /// <summary>
        /// Reaches the wrapped window through winMask.Owner. Child 0 is the original content and is
        /// removed from the grid before being set back as Content, so it has a single parent again.
        /// </summary>
        public void RemoveMask()
        {
            if (this.winMask != null)
            {
                System.Windows.Controls.Grid grid = this.winMask.Owner.Content as System.Windows.Controls.Grid;

                System.Windows.UIElement ui = System.Windows.Media.VisualTreeHelper.GetChild(grid, 0) as System.Windows.UIElement;
                grid.Children.Remove(ui);
                this.winMask.Owner.Content = ui;

                this.winMask.Close();
                this.winMask = null;
            }
        }

        /// <summary>
        /// 窗口关闭
        /// </summary>
        private void Window_Closed(object sender, System.EventArgs e)
        {
            // Stops the schedule timer and detaches its handler, then disposes the sync timer. The
            // companion and mask windows are closed and the content is dropped. The DockingManager
            // entry is removed, and the final position is saved last.
            this.scheduleTimeTimer.Stop();
            this.scheduleTimeTimer.Tick -= new EventHandler(this.ScheduleTimeTimer_Tick);
            _mouseEnterDebounceTimer?.Dispose();
            _mouseEnterDebounceTimer = null;
            if (this.winSorption != null)
            {
                this.winSorption.Close();
                this.winSorption = null;
            }

            if (this.winMask != null)
            {
                this.winMask.Close();
                this.winMask = null;
            }

            this.ListItem.Content = null;

            LorroRix.Module.DockingManager.Delete(this.pluginId);
            this.SaveSetting();
        }

        /// <summary>
        /// 窗口鼠标左键点击
        /// </summary>
        private void Window_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // A width above 0 is taken to mean the menu is open, and any press on the window
            // collapses open menus.
            if (this.ListMenu.Width > 0)
            {
                this.ListMenu_CloseListMenu(null, null);
            }
            if (this.SettingMenu.Width > 0)
            {
                this.SettingMenu_CloseSetMenu(null, null);
            }

        }

        /// <summary>
        /// 窗口鼠标左键拖动
        /// </summary>
        private void Window_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                // A locked widget cannot be dragged. DragMove returns when the button is released,
                // so AutoDock and SaveSetting see the final position. The press is then marked
                // handled.
                if (!this.pageLock)
                {
                    this.DragMove();
                    LorroRix.Module.DockingManager.AutoDock(this.pluginId, this);
                    this.SaveSetting();
                    e.Handled = true;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 窗口失去焦点
        /// </summary>
        private void Window_Deactivated(object sender, System.EventArgs e)
        {
            if (this.ListMenu.Width > 0)
            {
                this.ListMenu_CloseListMenu(null, null);
            }
            if (this.SettingMenu.Width > 0)
            {
                this.SettingMenu_CloseSetMenu(null, null);
            }

            // On losing focus the countdown input is collapsed only when its text is empty or
            // whitespace, so text already typed keeps it open.
            if (this.CountdownInput.Height > 0
                && string.IsNullOrEmpty(this.CountdownInput.TxtContent.Text.Trim()))
            {
                (this.Resources["CollapseCountdownInput"] as System.Windows.Media.Animation.Storyboard).Begin();
            }
        }

        /// <summary>
        /// 窗口鼠标进入
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // The archive tab is shown first and the title width recomputed, because that tab
            // reserves 52 units.
            this.TbArchive.Visibility = System.Windows.Visibility.Visible;
            this.UpdateTitleMaxWidth();

            // A widget with model Opacity 0 becomes faintly visible, with its resize rectangles
            // shown, while hovered. Window_MouseLeave restores it.
            if (this.modelPlugin.Opacity == 0)
            {
                this.MainBd.Background = this.solidBrushChange;
                this.SetBorderVisiable(System.Windows.Visibility.Visible, this.solidBrushChange);
            }

            this.SetControlVisiable(System.Windows.Visibility.Visible);
            this.MainBorder.BorderBrush = System.Windows.Media.Brushes.Transparent;
            // The add button is offered only for schedule (4) and countdown (5) boards, and only
            // when unlocked.
            if (this.boardType == 4 || this.boardType == 5)
            {
                if (!pageLock)
                {
                    this.BtnAdd.Visibility = System.Windows.Visibility.Visible;
                }
            }

            this.GdViewListMenu.Margin = new System.Windows.Thickness(0, 0, 12, 0);

            (this.Resources["ExpandGdBtn"] as Storyboard).Begin();
            if (!pageLock)
            {
                this.ContentToolBarEnter();
            }
            // 延时1秒后同步当前面板数据
            try
            {
                // Debounce: the previous timer is disposed and a new one fires once after 1000 ms,
                // because its period is Infinite. The callback runs on a thread-pool thread, not
                // the UI thread.
                _mouseEnterDebounceTimer?.Dispose();
                _mouseEnterDebounceTimer = new System.Threading.Timer(
                    _ => SyncDataByMouseEnter(),
                    null, 1000, System.Threading.Timeout.Infinite);
            }
            catch (Exception ex)
            {
                LorroRix.Module.WriteLog.Write("WinPlugin.Window_MouseEnter", ex);
            }
        }

        /// <summary>
        /// 内容工具条响应鼠标进入
        /// </summary>
        private void ContentToolBarEnter()
        {
            if (this.stateModify == 1)
            {
                (this.Resources["ExpandArchiveBar"] as Storyboard).Begin();
            }
        }

        /// <summary>
        /// 鼠标进入后按板块类型同步数据
        /// </summary>
        private void SyncDataByMouseEnter()
        {
            // Boards 2 and 5 share the list sync, 3 uses the note sync and 4 uses the schedule
            // sync. Any other type triggers no sync.
            switch (this.boardType)
            {
                case 2: // 清单
                case 5: // 倒数日
                    LorroRix.Module.SyncServerDataForPage.GetInstance().SyncDataByList();
                    break;
                case 3: // 笔记
                    LorroRix.Module.SyncServerDataForPage.GetInstance().SyncDataByNote();
                    break;
                case 4: // 日程
                    LorroRix.Module.SyncServerDataForPage.GetInstance().SyncDataBySchedule();
                    break;
            }
        }

        /// <summary>
        /// 窗口鼠标离开
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // The base background is restored only when the left button is not pressed, so the
            // hover look stays while the pointer leaves during a drag or resize.
            this.TbArchive.Visibility = System.Windows.Visibility.Collapsed;
            this.UpdateTitleMaxWidth();
            if (e.LeftButton != System.Windows.Input.MouseButtonState.Pressed && this.modelPlugin.Opacity == 0)
            {
                this.MainBd.Background = this.solidBrushBg;
                this.SetBorderVisiable(System.Windows.Visibility.Hidden, this.solidBrushBg);
            }

            this.SetControlVisiable(System.Windows.Visibility.Hidden);
            // The add button is collapsed on every leave, whatever the board type or lock state.
            this.BtnAdd.Visibility = System.Windows.Visibility.Collapsed;

            this.GdViewListMenu.Margin = new System.Windows.Thickness(0);

            (this.Resources["CollapseGdBtn"] as Storyboard).Begin();
            // With the setting on, each leave checks again whether the widget sits at a screen
            // edge.
            if (this.sorption)
            {
                this.HideShow();
            }

            // Toggles ShowInTaskbar while a companion window exists.
            if (this.winSorption != null)
            {
                this.RefreshTaskBar();
            }

            this.MainBorder.BorderBrush = System.Windows.Media.Brushes.Transparent;

            this.ContentToolBarLeave();
        }

        /// <summary>
        /// 内容工具条响应鼠标离开
        /// </summary>
        private void ContentToolBarLeave()
        {
            if (this.stateModify == 1)
            {
                if (this.ArchiveBar.Height > 0)
                {
                    (this.Resources["CollapseArchiveBar"] as Storyboard).Begin();
                }
            }
        }

        /// <summary>
        /// Returns early when a companion exists and the widget is hidden. Otherwise any existing
        /// companion is replaced by a new one, and the widget is tested against the work-area edges
        /// of its current screen.
        /// </summary>
        private void HideShow()
        {
            if (this.winSorption != null && this.Visibility == System.Windows.Visibility.Hidden)
            {
                return;
            }

            if (this.winSorption == null)
            {
                this.winSorption = new LorroRix.View.WinSorption(this);
            }
            else
            {
                this.winSorption.Close();
                this.winSorption = new LorroRix.View.WinSorption(this);
            }
            LorroRix.ETypeLayer typeLayer = LorroRix.ETypeLayer.normal;
            // WinMode 0 maps to embed, 1 to normal and 2 to topmost. Any other value keeps the
            // normal default.
            switch (this.modelPlugin.WinMode)
            {
                case 0:
                    typeLayer = LorroRix.ETypeLayer.embed;
                    break;
                case 1:
                    typeLayer = LorroRix.ETypeLayer.normal;
                    break;
                case 2:
                    typeLayer = LorroRix.ETypeLayer.topmost;
                    break;
            }
            // The screen is found from this window's handle through Windows Forms, and its
            // WorkingArea is in device pixels.
            System.Windows.Forms.Screen desktopwin = System.Windows.Forms.Screen.FromHandle(new System.Windows.Interop.WindowInteropHelper(this).Handle);

            // 获取 DPI 缩放比例
            double dpiScale = 1;
            PresentationSource source = PresentationSource.FromVisual(this);
            if (source != null)
            {
                // M11 is the horizontal device scale, and the bounds are divided by it to get WPF
                // units. For example, at 150% scaling (M11 1.5) a right edge at 2880 pixels
                // becomes 1920.
                dpiScale = source.CompositionTarget.TransformToDevice.M11;
            }

            // 修正工作区边界
            double left = desktopwin.WorkingArea.Left / dpiScale;
            double top = desktopwin.WorkingArea.Top / dpiScale;
            double right = desktopwin.WorkingArea.Right / dpiScale;
            double bottom = desktopwin.WorkingArea.Bottom / dpiScale;

            string title = string.Empty;
            // The companion receives at most the first four characters of the title. For example,
            // "Shopping" becomes "Shop", while "Memo" is passed unchanged.
            if (this.TbTitle.Text.Length > 4)
            {
                title = this.TbTitle.Text.Substring(0, 4);
            }
            else
            {
                title = this.TbTitle.Text;
            }

            // Edges are tested in the order left, top, right, bottom, each with a 5-unit
            // tolerance, and the first match wins. A widget at Left 3 and Top 2 attaches to the
            // left edge. The edge index 0 to 3 passed to SetSorptionLocation follows that order.
            if (this.Left <= left + 5)
            {
                // An attached widget is removed from DockingManager, and the window is snapped
                // flush to the matched edge before the companion is placed.
                LorroRix.Module.DockingManager.Delete(this.pluginId);
                this.Left = left;
                this.winSorption.SetSorptionLocation(0, this.Left, this.Top, title);
                LorroRix.Common.CMethodWin.SetFormStyle(this.winSorption, typeLayer);
                this.winSorption.Topmost = true;
            }
            else if (this.Top <= top + 5)
            {
                LorroRix.Module.DockingManager.Delete(this.pluginId);
                this.Top = top;
                this.winSorption.SetSorptionLocation(1, this.Left, this.Top, title);
                LorroRix.Common.CMethodWin.SetFormStyle(this.winSorption, typeLayer);
                this.winSorption.Topmost = true;
            }
            else if (this.Left + this.Width >= right - 5)
            {
                LorroRix.Module.DockingManager.Delete(this.pluginId);
                this.Left = right - this.Width;
                this.winSorption.SetSorptionLocation(2, this.Left, this.Top, title);
                LorroRix.Common.CMethodWin.SetFormStyle(this.winSorption, typeLayer);
                this.winSorption.Topmost = true;
            }
            else if (this.Top + this.Height >= bottom - 5)
            {
                LorroRix.Module.DockingManager.Delete(this.pluginId);
                this.Top = bottom - this.Height;
                this.winSorption.SetSorptionLocation(3, this.Left, this.Top, title);
                LorroRix.Common.CMethodWin.SetFormStyle(this.winSorption, typeLayer);
                this.winSorption.Topmost = true;
            }
            else
            {
                // If no edge matches, the companion is dropped and the layer style is applied to
                // the widget itself.
                this.winSorption.Close();
                this.winSorption = null;
                LorroRix.Common.CMethodWin.SetFormStyle(this, typeLayer);
            }
        }

        /// <summary>
        /// Sets ShowInTaskbar true and then false, so the window ends without a taskbar button
        /// after the toggle.
        /// </summary>
        private void RefreshTaskBar()
        {
            this.ShowInTaskbar = true;
            this.ShowInTaskbar = false;
        }

        private void Window_LocationChanged(object sender, System.EventArgs e)
        {
            // The mask window is moved along with the widget. The docking bounds are updated and
            // the position is saved on every location change.
            if (this.winMask != null)
            {
                this.winMask.Top = this.Top;
                this.winMask.Left = this.Left;
            }

            LorroRix.Module.DockingManager.Update(this.pluginId, this);
            this.SaveSetting();
        }

        private void Window_SizeChanged(object sender, System.Windows.SizeChangedEventArgs e)
        {
            // The first SizeChanged has an empty PreviousSize during initial layout. Skipping it
            // keeps that initial sizing from being pushed to DockingManager or saved.
            if (e.PreviousSize != default(System.Windows.Size))
            {
                this.UpdateTitleMaxWidth();
                this.InitMenu();
                LorroRix.Module.DockingManager.Update(this.pluginId, this);
                this.SaveSetting();
            }
        }

        private void Window_StateChanged(object sender, System.EventArgs e)
        {
            // Maximizing is undone at once, so the widget stays in the normal state.
            if (this.WindowState == System.Windows.WindowState.Maximized)
            {
                this.WindowState = System.Windows.WindowState.Normal;
            }
        }

        /// <summary>
        /// Returns to board mode. stateModify is set before CloseArchiveBar, so its
        /// ContentToolBarEnter finds state 0 and does not expand the archive bar again.
        /// </summary>
        private void TbTitle_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this.stateModify = 0;
            this.CloseArchiveBar();
            this.ChangeListAndAchive();
            this.InitOrRefreshContent();
            e.Handled = true;
        }

        /// <summary>
        /// Switches to archive mode. stateModify is set before CloseBottomInput, so its
        /// ContentToolBarEnter expands the archive bar when the widget is unlocked.
        /// </summary>
        private void TbArchive_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this.stateModify = 1;
            this.CloseBottomInput();
            this.ChangeListAndAchive();
            this.InitOrRefreshContent();
           
            e.Handled = true;
        }

        /// <summary>
        /// Height above 0 is taken to mean the panel is open, and only open panels are collapsed.
        /// </summary>
        private void CloseArchiveBar()
        {
            if (this.ArchiveBar.Height > 0)
            {
                (this.Resources["CollapseArchiveBar"] as Storyboard).Begin();
            }
            if (this.ArchiveFilter.Height > 0)
            {
                (this.Resources["CollapseArchiveFilter"] as Storyboard).Begin();
            }
            if (!pageLock)
            {
                this.ContentToolBarEnter();
            }
        }

        private void CloseBottomInput()
        {
            if (this.CountdownInput.Height > 0)
            {
                this.uCountdownInput_CloseCountdownInpput(null, null);
            }
            if (!pageLock)
            {
                this.ContentToolBarEnter();
            }
        }

        /// <summary>
        /// The active tab gets the full font color and the other gets 30% opacity. State 0
        /// highlights the title and state 1 highlights the archive tab.
        /// </summary>
        private void ChangeListAndAchive()
        {
            if (this.stateModify == 0)
            {
                this.TbTitle.Foreground = new System.Windows.Media.SolidColorBrush(this.modelPlugin.FontColor);
                this.TbArchive.Foreground = new System.Windows.Media.SolidColorBrush { Color = this.modelPlugin.FontColor, Opacity = 0.3 };
            }
            else
            {
                this.TbTitle.Foreground = new System.Windows.Media.SolidColorBrush { Color = this.modelPlugin.FontColor, Opacity = 0.3 };
                this.TbArchive.Foreground = new System.Windows.Media.SolidColorBrush(this.modelPlugin.FontColor);
            }
        }

        /// <summary>
        /// BtnAdd opens the countdown item window for type 5 and the schedule item window for any
        /// other type. It is shown only for types 4 and 5. Settings closes the list menu before
        /// expanding.
        /// </summary>
        private void ControlBtn_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (sender == this.BtnLock)
            {
                this.LockBoard();
            }
            else if (sender == this.BtnAdd)
            {
                if (this.boardType == 5)
                {
                    this.OpenAddCountdownItem();
                }
                else
                {
                    this.OpenAddScheduleItem();
                }
            }
            else if (sender == this.BtnSetting)
            {
                this.ListMenu_CloseListMenu(null, null);
                (this.Resources["ExpandSetMenu"] as System.Windows.Media.Animation.Storyboard).Begin();
            }
            e.Handled = true;
        }

        /// <summary>
        /// At most one item window is kept. An existing one is closed before a new one is created.
        /// </summary>
        internal void OpenAddScheduleItem()
        {
            try
            {
                if (this.winMainItem != null)
                {
                    this.winMainItem.Close();
                    this.winMainItem = null;
                    this.winMainItem = new WinMainItem();
                }
                else
                {
                    this.winMainItem = new WinMainItem();
                }

                this.winMainItem.Topmost = true;
                this.winMainItem.Closed += (o1, e1) =>
                {
                    this.winMainItem = null;
                };

                // The window is centered over the widget assuming a width of 375, 50 units below
                // its top, and then clamped to the screen. For example, Left 100 and ActualWidth
                // 300 give 100+(300-375)/2=62.5.
                double left = this.Left + (this.ActualWidth - 375) / 2;
                double top = this.Top + 50;
                LorroRix.Helper.MonitorHelper.ClampToScreen(this, ref left, ref top, 375, 0);
                this.winMainItem.Left = left;
                this.winMainItem.Top = top;
                this.winMainItem.InitInitialValue(null, false);
                this.winMainItem.Show();
                this.winMainItem.Activate();
            }
            catch (Exception ex)
            {
                LorroRix.Module.WriteLog.Write("OpenAddScheduleItem", ex);
            }
        }

        /// <summary>
        /// Same placement and single-window rule as OpenAddScheduleItem, but the window is
        /// initialized through InitDayInitialValue.
        /// </summary>
        internal void OpenAddCountdownItem()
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
                this.winMainItem.Closed += (o1, e1) =>
                {
                    this.winMainItem = null;
                };

                double left = this.Left + (this.ActualWidth - 375) / 2;
                double top = this.Top + 50;
                LorroRix.Helper.MonitorHelper.ClampToScreen(this, ref left, ref top, 375, 0);
                this.winMainItem.Left = left;
                this.winMainItem.Top = top;
                this.winMainItem.InitDayInitialValue(null, false, true);
                this.winMainItem.Show();
                this.winMainItem.Activate();
            }
            catch (Exception ex)
            {
                LorroRix.Module.WriteLog.Write("OpenAddCountdownItem", ex);
            }

        }

        /// <summary>
        /// Toggles the lock, stores it as 1 or 0, persists it and passes it to the settings menu
        /// and the content. Unlocking hides the lock button, the drag flag shows only when
        /// unlocked, and keyboard focus moves to TbForHideFocus.
        /// </summary>
        public void LockBoard()
        {
            this.pageLock = !this.pageLock;
            this.modelPlugin.isLock = this.pageLock == true ? 1 : 0;

            LorroRix.CState.appData.appPluginData.UpdatePluginLock(this.modelPlugin);
            this.SettingMenu.UpdateLockStatus(this.pageLock);
            this.RefreshContentControlPageLock();
            if (!this.pageLock)
            {
                this.BtnLock.Visibility = System.Windows.Visibility.Hidden;
            }
            this.GridDragFlag.Visibility = this.pageLock ? System.Windows.Visibility.Hidden : System.Windows.Visibility.Visible;
            this.SetNetworkDisplayVisible();
            this.TbForHideFocus.Focus();
        }

        /// <summary>
        /// Follows the same dispatch as RefreshContentPageSetting. The value reaches the control
        /// only when its type matches stateModify and boardType.
        /// </summary>
        private void RefreshContentControlPageLock()
        {
            if (this.stateModify == 1)
            {
                if (this.ListItem.Content is LorroRix.View.Plugin.ArchiveWidget)
                {
                    (this.ListItem.Content as LorroRix.View.Plugin.ArchiveWidget).UpdatePageLock(this.pageLock);
                    return;
                }
            }
            else if (this.boardType == 5)
            {
                if (this.ListItem.Content is LorroRix.View.Plugin.CountdownWidget)
                {
                    (this.ListItem.Content as LorroRix.View.Plugin.CountdownWidget).UpdatePageLock(this.pageLock);
                    return;
                }
            }
            else if (this.boardType == 4)
            {
                if (this.ListItem.Content is LorroRix.View.Plugin.ScheduleWidget)
                {
                    (this.ListItem.Content as LorroRix.View.Plugin.ScheduleWidget).UpdatePageLock(this.pageLock);
                    return;
                }
            }
            else if (this.boardType == 3)
            {
                if (this.ListItem.Content is LorroRix.View.Plugin.MemoWidget)
                {
                    (this.ListItem.Content as LorroRix.View.Plugin.MemoWidget).UpdatePageLock(this.pageLock);
                    return;
                }
            }
            else if (this.boardType == 2)
            {
                if (this.ListItem.Content is LorroRix.View.Plugin.ListWidget)
                {
                    (this.ListItem.Content as LorroRix.View.Plugin.ListWidget).UpdatePageLock(this.pageLock);
                }
            }
        }

        /// <summary>
        /// Writes "W_H_L_T", the format InitPageUI parses. The int casts truncate toward zero, so
        /// Width 320.7 becomes 320 and Left -4.6 becomes -4.
        /// </summary>
        private void SaveSetting()
        {
            if (this.modelPlugin != null)
            {
                this.modelPlugin.Position = string.Format(
                    "{0}_{1}_{2}_{3}",
                    (int)this.Width,
                    (int)this.Height,
                    (int)this.Left,
                    (int)this.Top
                );

                // Persists the position string through appPluginData on every call, including each
                // location change.
                LorroRix.CState.appData.appPluginData.UpdatePluginPosition(this.modelPlugin);
            }
        }
    }
}
