/*
 * Backs a settings panel that reads stored app and plugin settings into its switches and
 * checkboxes, writes user changes back through CState.appData, and applies them to the calendar,
 * weather and other plugin windows through CState.windowControl. On Loaded, a thread-pool task
 * calls InitSetting and then InitHotKey, and each of them marshals onto the UI thread to fill the
 * controls. The isInit flag stops the two switch handlers from writing the loaded values back
 * while they are being set. Hot key editing is two steps: PreviewKeyDown captures the held
 * combination into listKeySys and listKeyUser, and LostFocus applies it only for boxes marked in
 * _changedHotKeyBoxes.
 */
using HotKey;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Panuon.WPF.UI;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using LorroRix.Api;
using LorroRix.Base;
using LorroRix.Common;
using LorroRix.Helper;
using LorroRix.Model;
using LorroRix.Module;
using LorroRix.Utils;
using LorroRix.ViewCtrl;
using Keys = System.Windows.Forms.Keys;
using Switch = Panuon.WPF.UI.Switch;

namespace LorroRix.View.Controls
{
    /// <summary>
    /// AppSettingView.xaml 的交互逻辑
    /// </summary>
    public partial class AppSettingView : BaseControl
    {
        /// <summary>
        /// True only while InitPageContent sets control states from stored data, so
        /// Switch_SwitchChecked and ModuleSwitch_SwitchChecked return early instead of writing the
        /// same values back.
        /// </summary>
        bool isInit = false;
        /// <summary>
        /// Set after the first mouse enter, so the member status refresh runs at most once per
        /// instance of this view.
        /// </summary>
        bool IsRefreshVip = false;
        ApiV5 apiV5 =new ApiV5();
        private string viewModeChk = "";
        private string transparency = "";
        /// <summary>
        /// Modifier flags held during the last key press in a hot key box. HotKey_PreviewKeyDown
        /// fills this list, CheckHotKey may empty it, and HotKey_LostFocus registers it and then
        /// clears it.
        /// </summary>
        private List<KeyFlags> listKeySys = new List<KeyFlags>();

        // 记录本次获得焦点之后被修改过的热键输入框；失去焦点时跳过未修改的框
        private readonly HashSet<TextBox> _changedHotKeyBoxes = new HashSet<TextBox>();
        /// <summary>
        /// The non-modifier key of the captured combination. It holds at most one key, because the
        /// capture loop stops at the first match.
        /// </summary>
        private List<Keys> listKeyUser = new List<Keys>();
        public AppSettingView()
        {
            // Must run first, because every later line touches elements that the XAML creates.
            InitializeComponent();

            // Each call links a control property to a resource key instead of a fixed string, so
            // these labels come from the resources of the current language.
            ResourceUtils.SetDynamicResourceKey(TbAppSetting, TextBlock.TextProperty, "AppSettings");
            ResourceUtils.SetDynamicResourceKey(TbWidgetNum, TextBlock.TextProperty, "WidgetCountText");
            ResourceUtils.SetDynamicResourceKey(CalendarText, TextBlock.TextProperty, "OpenCalendar");
            ResourceUtils.SetDynamicResourceKey(TbDesktopWeather, TextBlock.TextProperty, "OpenWeather");
            ResourceUtils.SetDynamicResourceKey(AutoDockText, TextBlock.TextProperty, "AutoDock");
            ResourceUtils.SetDynamicResourceKey(UpdateWallpaperText, TextBlock.TextProperty, "UpdateWallpaper");
            ResourceUtils.SetDynamicResourceKey(AutoRunText, TextBlock.TextProperty, "AutoRun");
            ResourceUtils.SetDynamicResourceKey(SwitchLanguageText, TextBlock.TextProperty, "InterfaceLanguage");
            // Option two of TextSwitch is the Chinese entry and option one the English entry.
            // InitPageContent selects option two when the stored language is 1, and
            // Language_IsChecked treats item 2 as the switch to Chinese.
            ResourceUtils.SetDynamicResourceKey(TextSwitch, uTextSwitch.TextContentTwoProperty, "ChineseLanguageText");
            ResourceUtils.SetDynamicResourceKey(TextSwitch, uTextSwitch.TextContentOneProperty, "EnglishLanguageText");
            ResourceUtils.SetDynamicResourceKey(WinModeText, TextBlock.TextProperty, "BoardModeText");
            ResourceUtils.SetDynamicResourceKey(EmbedChk, uCheckBox.TextProperty, "EmbedDesktop");
            ResourceUtils.SetDynamicResourceKey(NormalChk, uCheckBox.TextProperty, "NormalDesktop");
            ResourceUtils.SetDynamicResourceKey(TopMostChk, uCheckBox.TextProperty, "TopMostDesktop");
            ResourceUtils.SetDynamicResourceKey(BkgOpacityText, TextBlock.TextProperty, "BkgOpacityText");
            ResourceUtils.SetDynamicResourceKey(AllLayoutText, TextBlock.TextProperty, "AllLayoutText");
            ResourceUtils.SetDynamicResourceKey(ComfortableChk, uCheckBox.TextProperty, "ComfortableText");
            ResourceUtils.SetDynamicResourceKey(CompactChk, uCheckBox.TextProperty, "CompactText"); 
            ResourceUtils.SetDynamicResourceKey(DeleteConfirm, TextBlock.TextProperty, "DeleteConfirmText");

  
            ResourceUtils.SetDynamicResourceKey(TbNewHotKey, TextBlock.TextProperty, "HotKeyNewText");
            ResourceUtils.SetDynamicResourceKey(TbSyncHotKey, TextBlock.TextProperty, "HotKeySyncText");
            ResourceUtils.SetDynamicResourceKey(TbHideHotKey, TextBlock.TextProperty, "HotKeyHideText");
            ResourceUtils.SetDynamicResourceKey(TbLockHotKey, TextBlock.TextProperty, "HotKeyLockText");


            // All hot key labels and input boxes share the single tooltip key "TextHotKeyTip".
            ResourceUtils.SetDynamicResourceKey(UpdateWallpaperText, TextBlock.ToolTipProperty, "TextUpdateWallpapeTip");
            ResourceUtils.SetDynamicResourceKey(UpdateWallpaperSwitch, Switch.ToolTipProperty, "TextUpdateWallpapeTip");
            ResourceUtils.SetDynamicResourceKey(TbNewHotKey, TextBlock.ToolTipProperty, "TextHotKeyTip");
            ResourceUtils.SetDynamicResourceKey(TbHideHotKey, TextBlock.ToolTipProperty, "TextHotKeyTip");
            ResourceUtils.SetDynamicResourceKey(TbLockHotKey, TextBlock.ToolTipProperty, "TextHotKeyTip");
            ResourceUtils.SetDynamicResourceKey(TbSyncHotKey, TextBlock.ToolTipProperty, "TextHotKeyTip");
            ResourceUtils.SetDynamicResourceKey(TextNewBox, TextBlock.ToolTipProperty, "TextHotKeyTip");
            ResourceUtils.SetDynamicResourceKey(TextSyncBox, TextBlock.ToolTipProperty, "TextHotKeyTip");
            ResourceUtils.SetDynamicResourceKey(TextHideBox, TextBlock.ToolTipProperty, "TextHotKeyTip");
            ResourceUtils.SetDynamicResourceKey(TextLockBox, TextBlock.ToolTipProperty, "TextHotKeyTip");

            GridDownAppLink.Background = GlobalGdiResources.GetBrush("DownApp");
            ResourceUtils.SetDynamicResourceKey(CodeDownAppTb, TextBlock.TextProperty, "DownloadApp");

            // The help icon appears only when CState.sysArea is set. Hidden, unlike Collapsed,
            // keeps its layout space, so the neighbouring controls do not move.
            if (CState.sysArea)
            {
                GridHelp.Visibility = Visibility.Visible;
                GridHelp.Background = GlobalGdiResources.GetBrush("help");
            }
            else
            {
                GridHelp.Visibility = Visibility.Hidden;
            }
            FitterUi(); 
            // The app-download panel is hidden when the client_type config value for this
            // executable matches the literal tested here.
            if(ConfigHelper.GetAppConfig("client_type",System.Windows.Forms.Application.ExecutablePath)== "microsoft")
            {
                SpApp.Visibility=Visibility.Hidden;
            }
        }

        /// <summary>
        /// Can be called from any thread. Dispatcher.Invoke is synchronous, so the loading task
        /// waits until the controls are filled before it goes on to InitHotKey.
        /// </summary>
        public void InitSetting()
        {
            if (!Dispatcher.CheckAccess())
            {
                this.Dispatcher.Invoke(() =>
                {
                    InitPageContent();
                });
            }
            else
            {
                InitPageContent();
            }
        }

        /// <summary>
        /// Must run on the UI thread. It sets isInit around all the control assignments, so the
        /// switch handlers ignore the change events these assignments raise.
        /// </summary>
        private void InitPageContent()
        {
            isInit = true;
            CalendarSwitch.IsChecked = (CState.appData.appFixBoard.GetFixBoardState(CString.calender) == 1);
            // On Windows 10 or below, the weather option is hidden and its stored board state is
            // forced to 0, so the weather board stays off there whatever was saved.
            if (CMethod.IsWindows10OrBelow())
            {
                GdWeather.Visibility = Visibility.Hidden;
                CState.appData.appFixBoard.UpdateFixBoardState(CString.weather, 0);
                WeatherSwitch.IsChecked = false;
            }
            else
            {
                WeatherSwitch.IsChecked = (CState.appData.appFixBoard.GetFixBoardState(CString.weather) == 1);
            }
            // An autoDock value of 255 is treated as never set: the switch is turned on, 1 is
            // stored and docking is enabled. For example, a fresh 255 becomes 1, and later loads
            // take the else branch.
            if (CState.appData.appSystemData.systemSetting.autoDock == 255)
            {
                AutoDockSwitch.IsChecked = true;
                CState.appData.appSystemData.UpdateAutoDock(1);
                DockingManager.EnableAutoDock(true);
            }
            else
            {
                AutoDockSwitch.IsChecked = CState.appData.appSystemData.systemSetting.autoDock == 1;
            }
            UpdateWallpaperSwitch.IsChecked = (CState.appData.appSystemData.systemSetting.changeWallpaper == 1);
            AutoRunSwitch.IsChecked = (CState.appData.appSystemData.systemSetting.autoRun == 1);
            if (CState.appData.appSystemData.systemSetting.language == 1)
            {
                TextSwitch.IsCheckedTwo();
            }
            else
            {
                TextSwitch.IsCheckedOne();
            }
            // The switch shows the negation of IsDeleteConfirm.
            DeleteConfirmSwitch.IsChecked = !CState.appData.appSystemData.IsDeleteConfirm();
            InitPluginWinModeAndOpacity();
            isInit = false;
        }

        /// <summary>
        /// Uses the first normal plugin as the representative of all of them. With no plugins, the
        /// defaults are embed mode (0), 50% opacity and the comfortable layout (0).
        /// </summary>
        void InitPluginWinModeAndOpacity()
        {
            var plugins = CState.appData.appPluginData.GetNormalPlugin();
            int winMode = 0;
            double opacity = 0.5;
            int layout = 0;
            if (plugins.Count > 0)
            {
                winMode = plugins[0].WinMode;
                // Plugins store transparency, not opacity, so the displayed opacity is 1 minus the
                // stored value. For example, a stored 0.25 gives 0.75, which selects Opacity75.
                opacity = 1 - plugins[0].Opacity;
                layout = plugins[0].Layout;
            }
            var checkBoxes = new[] { EmbedChk, NormalChk, TopMostChk };

            // 先全部取消选中（binding 的第一次赋值在有些场景不会触发 Unchecked）
            foreach (var chk in checkBoxes)
            {
                chk.IsChecked = false;
            }

            // 再选中对应的那个
            if (winMode >= 0 && winMode < checkBoxes.Length)
            {
                checkBoxes[winMode].IsChecked = true;
            }

            // The thresholds 0.9 and 0.7 absorb rounding in the stored value. Anything below 0.7
            // falls back to the 50% box.
            if (opacity >=0.9)
            {
                Opacity100.IsChecked = true;
            }
            else if (opacity >= 0.7)
            {
                Opacity75.IsChecked = true;
            }
            else
            {
                Opacity50.IsChecked = true;
            }

            // Layout 0 means comfortable and 1 means compact. Any other value leaves both boxes
            // unchecked.
            ComfortableChk.IsChecked = layout == 0;
            CompactChk.IsChecked = layout == 1;
        }

        /// <summary>
        /// The label widths differ between languages, so these margins depend on
        /// CState.sysLanguage. Language_IsChecked calls this method again after each language
        /// change.
        /// </summary>
        void FitterUi()
        {
            if (CState.sysLanguage)
            {
                Opacity75.Margin = new Thickness(49, 0, 0, 0);
                Opacity100.Margin = new Thickness(22, 0, 0, 0);
                CompactChk.Margin = new Thickness(50, 0, 0, 0);
            }
            else
            {
                Opacity75.Margin = new Thickness(40, 0, 0, 0);
                Opacity100.Margin= new Thickness(43, 0, 0, 0);
                CompactChk.Margin = new Thickness(84, 0, 0, 0);
            }
        }

        /// <summary>
        /// The loading runs on a thread-pool task. InitSetting and InitHotKey each marshal back to
        /// the UI thread themselves, and they run in this order.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                Task.Run(() =>
                {
                    InitSetting();
                    InitHotKey();
                });
            }
            catch (Exception ex)
            {
                WriteLog.Write("AppSettingView.Window_Loaded", ex);
            }
        } 

        /// <summary>
        /// Picks the help page by CState.sysLanguage. UseShellExecute lets the shell open the
        /// address in the default browser.
        /// </summary>
        private void Help_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        { 
            if (CState.sysLanguage)
            {
                Process.Start(new ProcessStartInfo("https://www.notes-help.example/help-center/")
                {
                    UseShellExecute = true
                });
            }
            else
            {
                Process.Start(new ProcessStartInfo("https://www.notes-help.example/en/guides/")
                {
                    UseShellExecute = true
                });
            }
        }

        /// <summary>
        /// The member status refresh runs on a background task, so the UI does not wait for the API
        /// call.
        /// </summary>
        private void Window_MouseEnter(object sender, MouseEventArgs e)
        {
            try
            {
                if (!IsRefreshVip)
                {
                    Task.Run(() =>
                    {
                        apiV5.ApiMember.RefreshMemberStatus();
                    });
                    IsRefreshVip = true;
                }
            }
            catch (Exception ex)
            {
                WriteLog.Write("AppSettingView.Window_MouseEnter", ex);
            }
        }

        /// <summary>
        /// Shows the four stored combinations from CState: the new box uses the *New lists, the
        /// hide box the unsuffixed lists, the lock box the *Lock lists and the sync box the *Sync
        /// lists. The method also runs after a language change.
        /// </summary>
        private void InitHotKey()
        {
            if (!Dispatcher.CheckAccess())
            {
                this.Dispatcher.Invoke(() =>
                {
                    TextNewBox.Text = CState.hotKeyTask.GetHotKeyText(CState.listKeySysNew, CState.listKeyUserNew);
                    TextHideBox.Text = CState.hotKeyTask.GetHotKeyText(CState.listKeySys, CState.listKeyUser);
                    TextLockBox.Text = CState.hotKeyTask.GetHotKeyText(CState.listKeySysLock, CState.listKeyUserLock);
                    TextSyncBox.Text = CState.hotKeyTask.GetHotKeyText(CState.listKeySysSync, CState.listKeyUserSync);
                });
            }
            else
            {
                TextNewBox.Text = CState.hotKeyTask.GetHotKeyText(CState.listKeySysNew, CState.listKeyUserNew);
                TextHideBox.Text = CState.hotKeyTask.GetHotKeyText(CState.listKeySys, CState.listKeyUser);
                TextLockBox.Text = CState.hotKeyTask.GetHotKeyText(CState.listKeySysLock, CState.listKeyUserLock);
                TextSyncBox.Text = CState.hotKeyTask.GetHotKeyText(CState.listKeySysSync, CState.listKeyUserSync);
            }
        }

        /// <summary>
        /// Clears bindings, drops references and detaches its own Loaded and Unloaded handlers, so
        /// a later reload of this instance does not run Window_Loaded again.
        /// </summary>
        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            // 清理数据绑定
            BindingOperations.ClearAllBindings(this);

            // 释放资源
            ReleaseResources();

            // 取消事件订阅
            this.Loaded -= Window_Loaded;
            this.Unloaded -= Window_Unloaded;

            System.GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Sets the capture lists to null. The hot key handlers call Clear and Add on these lists,
        /// so they must not run after this method.
        /// </summary>
        private void ReleaseResources()
        {
            // 释放图片资源
            GridHelp.Background = null;
            listKeySys = null;
            listKeyUser = null;

        }

        /// <summary>
        /// Lets outside callers reload the embedded widget control's data.
        /// </summary>
        public void RefreshWidgetControl()
        {
            WidgetControl.InitData();
        }

        /// <summary>
        /// Clicking empty space moves keyboard focus to the hidden element TextNewBoxHide, so a hot
        /// key box loses focus and HotKey_LostFocus applies its capture. Background priority runs
        /// the move after the current click has been processed. Any errors are ignored.
        /// </summary>
        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            /*取消光标在文本框*/
            try
            {
                // 尝试将焦点设置到某个非-textbox元素（如窗口本身）
                Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
                {
                    Keyboard.Focus(TextNewBoxHide);
                }));
               
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Handles the calendar and weather switches. A null or false IsChecked counts as off,
        /// which closes the board and stores state 0.
        /// </summary>
        private async void Switch_SwitchChecked(object sender, RoutedEventArgs e)
        {
            if (isInit)
            {
                return;
            }
            if (sender == CalendarSwitch)
            {
                if (CalendarSwitch.IsChecked.HasValue && CalendarSwitch.IsChecked.HasValue &&
                    CalendarSwitch.IsChecked.Value)
                {
                    CState.windowControl.ShowWinCalenderBoard();
                    CState.appData.appFixBoard.UpdateFixBoardState(CString.calender, 1);
                }
                else
                {
                    CState.windowControl.CloseWinCalenderBoard();
                    CState.appData.appFixBoard.UpdateFixBoardState(CString.calender, 0);
                }
            }
            else if (sender == WeatherSwitch)
            {
                if (WeatherSwitch.IsChecked.HasValue && WeatherSwitch.IsChecked.HasValue && WeatherSwitch.IsChecked.Value)
                {
                    DeviceLocation deviceLocation = new DeviceLocation();
                    // A result of -1 means location access was refused. The switch is then turned
                    // back off at background priority, after the current toggle finishes, and
                    // neither the board nor the stored state changes.
                    var x = await deviceLocation.CheckAccessPermissionAsync();
                    if (x == -1)
                    {
                        Dispatcher.CurrentDispatcher.BeginInvoke(new Action(() =>
                        {
                            ((Switch)sender).IsChecked = false;
                        }), DispatcherPriority.Background);
                        return;
                    }
                    CState.windowControl.ShowWinWeather();
                    CState.appData.appFixBoard.UpdateFixBoardState(CString.weather, 1);
                }
                else
                {
                    CState.windowControl.CloseWinWeather();
                    CState.appData.appFixBoard.UpdateFixBoardState(CString.weather, 0);
                }
            }
        }

        /// <summary>
        /// Each switch stores its state as 1 or 0 and then applies the side effect that matches it.
        /// </summary>
        private void ModuleSwitch_SwitchChecked(object sender, RoutedEventArgs e)
        {
            if (isInit)
            {
                return;
            }
            if (sender == AutoDockSwitch)
            {
                if (AutoDockSwitch.IsChecked.HasValue && AutoDockSwitch.IsChecked.HasValue)
                {
                    CState.appData.appSystemData.UpdateAutoDock(AutoDockSwitch.IsChecked.Value ? 1 : 0);
                    DockingManager.EnableAutoDock(AutoDockSwitch.IsChecked.Value);
                }
            }
            else if (sender == UpdateWallpaperSwitch)
            {
                if (UpdateWallpaperSwitch.IsChecked.HasValue && UpdateWallpaperSwitch.IsChecked.HasValue)
                {
                    CState.appData.appSystemData.UpdateChangeWallpaper(UpdateWallpaperSwitch.IsChecked.Value ? 1 : 0);
                    //更新壁纸
                    if (UpdateWallpaperSwitch.IsChecked.Value)
                    {
                        CState.syncServerData.SetBingBk();
                    }
                }
            }
            else if (sender == AutoRunSwitch)
            {
                if (AutoRunSwitch.IsChecked.HasValue && AutoRunSwitch.IsChecked.HasValue)
                {
                    CState.appData.appSystemData.UpdateAutoRun(AutoRunSwitch.IsChecked.Value ? 1 : 0);
                    // The stored flag and the startup registration change together, so the two
                    // stay consistent.
                    CState.autoRunTask.SetMeAutoStart(AutoRunSwitch.IsChecked.Value);
                }
            }
            else if (sender == DeleteConfirmSwitch)
            {
                if (DeleteConfirmSwitch.IsChecked.HasValue && DeleteConfirmSwitch.IsChecked.HasValue)
                {
                    CState.appData.appSystemData.UpdateDeleteConfirm(DeleteConfirmSwitch.IsChecked.Value ? 1 : 0);
                }
            }
        }

        /// <summary>
        /// A right click opens the Image folder under the document path. The folder is created
        /// first, so the shell never gets a missing path.
        /// </summary>
        private void UpdateWallpaper_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            string bingCacheDir = CMethod.GetDocumentPath() + "\\Image";
            if (!Directory.Exists(bingCacheDir))
            {
                Directory.CreateDirectory(bingCacheDir);
            }

            Process.Start(new ProcessStartInfo(bingCacheDir) { UseShellExecute = true });
        }

        /// <summary>
        /// Unlike the switch handlers, this method has no isInit guard. After switching the
        /// language, it redraws the hot key text and refits the margins.
        /// </summary>
        private void Language_IsChecked(object sender, RoutedEventArgs e)
        {
            ChangeLanguage changeLanguage = new ChangeLanguage();
            if (TextSwitch.GetCurrentCheckedItem() == 2)
            {
                changeLanguage.ChangeUILanguage(true);
                InitHotKey();
            }
            else
            {
                changeLanguage.ChangeUILanguage(false);
                InitHotKey();
            }
            FitterUi();
        }

        /// <summary>
        /// The three boxes act as a radio group. Clicks on the box that is already checked, or from
        /// any other sender, are ignored.
        /// </summary>
        private void ChangeMode_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            //"EMBED,NORMAL,TOPMOST"
            var checkboxes = new[] { EmbedChk, NormalChk, TopMostChk };  

            if (sender is not uCheckBox clickedCheckBox || !checkboxes.Contains(clickedCheckBox) || clickedCheckBox.IsChecked)
                return;

            clickedCheckBox.IsChecked = true;
            int winMode = -1;
            foreach (var checkbox in checkboxes)
            {
                if (clickedCheckBox != checkbox)
                    checkbox.IsChecked = false;
            }

            // The mode numbers are 0 for embed, 1 for normal and 2 for top-most, the same indices
            // that InitPluginWinModeAndOpacity reads back.
            if (clickedCheckBox == EmbedChk)
            {
                winMode = 0;
            }
            else if (clickedCheckBox == NormalChk)
            {
                winMode = 1;
            }
            else if (clickedCheckBox == TopMostChk)
            {
                winMode = 2; 
            }

            //日历
            CState.windowControl.ChangeWinCalendarWinModeByValue(winMode); 
            var calendarPlugin = CState.appData.appPluginData.GetFixPluginByBoardId(CState.FixBoard[CString.calender]);
            if (calendarPlugin != null)
            {
                calendarPlugin.WinMode = winMode; 
                CState.appData.appPluginData.UpdatePlugin(calendarPlugin);
            }
            
            //天气
            CState.windowControl.ChangeWeatherWinModeByValue(winMode);
            var weatherPlugin = CState.appData.appPluginData.GetFixPluginByBoardId(CState.FixBoard[CString.weather]);
            if (weatherPlugin != null)
            {
                weatherPlugin.WinMode = winMode;
                CState.appData.appPluginData.UpdatePlugin(weatherPlugin);
            }
            
            CState.windowControl.ChangePluginWinModeByValue(winMode);
            // ToList iterates over a copy, so the loop is not affected if UpdatePlugin changes
            // listPlugin.
            foreach (var plugin in CState.appData.listPlugin.ToList())
            {
                if (plugin.Value.board_id != CState.FixBoard[CString.calender] &&
                    plugin.Value.board_id != CState.FixBoard[CString.weather])
                {
                    plugin.Value.WinMode = winMode;
                    CState.appData.appPluginData.UpdatePlugin(plugin.Value);
                }
            }
        }

        /// <summary>
        /// Follows the same radio-group pattern as the mode boxes, then applies the chosen opacity.
        /// </summary>
        private void BkgOpacity_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var checkboxes = new[] { Opacity100, Opacity75, Opacity50 };

            if (sender is not uCheckBox clickedCheckBox || !checkboxes.Contains(clickedCheckBox) || clickedCheckBox.IsChecked)
                return;

            clickedCheckBox.IsChecked = true;
            foreach (var checkbox in checkboxes)
            {
                if (clickedCheckBox != checkbox)
                    checkbox.IsChecked = false;
            }

            ChangeBoardOpacity(clickedCheckBox);
        }

        /// <summary>
        /// Maps the box to an opacity and stores 1 minus it as each plugin's Opacity. For example,
        /// Opacity75 stores 0.25, which InitPluginWinModeAndOpacity turns back into 0.75. The
        /// transparency field keeps the label "100", "75" or "50".
        /// </summary>
        private void ChangeBoardOpacity(uCheckBox chk)
        {
            double opacity = 0;
            if (chk == Opacity100)
            {
                transparency = "100";
                opacity = 1;
            }
            else if (chk == Opacity75)
            {
                transparency = "75";
                opacity = 0.75;
            }
            else if (chk == Opacity50)
            {
                transparency = "50";
                opacity = 0.5;
            }

            ModelPlugin plugin = CState.appData.appPluginData.GetFixPluginByBoardId(CState.FixBoard[CString.calender]);
            if (plugin != null)
            {
                plugin.Opacity = 1 - opacity;
                CState.appData.appPluginData.UpdatePlugin(plugin);
            }
            plugin = CState.appData.appPluginData.GetFixPluginByBoardId(CState.FixBoard[CString.weather]);
            if (plugin != null)
            {
                plugin.Opacity = 1 - opacity;
                CState.appData.appPluginData.UpdatePlugin(plugin);
            }
            // ChangePluginTransparency receives the transparency (1 - opacity), while
            // UpdateTransparency receives the opacity itself.
            CState.windowControl.ChangePluginTransparency(1 - opacity);
            //插件日历天气 
            CState.windowControl.UpdateTransparency(opacity);
            foreach (var plugin1 in CState.appData.listPlugin.ToList())
            {
                if (plugin1.Value.board_id != CState.FixBoard[CString.calender] &&
                    plugin1.Value.board_id != CState.FixBoard[CString.weather])
                {
                    plugin1.Value.Opacity = 1 - opacity ;
                    CState.appData.appPluginData.UpdatePlugin(plugin1.Value);
                }
            }
        }

        /// <summary>
        /// Follows the same radio-group pattern for the two layout boxes.
        /// </summary>
        private void ChangeLayout_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var checkboxes = new[] { ComfortableChk,CompactChk };

            if (sender is not uCheckBox clickedCheckBox || !checkboxes.Contains(clickedCheckBox) || clickedCheckBox.IsChecked)
                return;

            clickedCheckBox.IsChecked = true;
            foreach (var checkbox in checkboxes)
            {
                if (clickedCheckBox != checkbox)
                    checkbox.IsChecked = false;
            }

            ChangePluginLayout(clickedCheckBox);
        }
        /// <summary>
        /// Layout 0 is comfortable and 1 is compact. Unlike the mode and opacity code, the loop
        /// below also includes the calendar and weather plugins, so their records are updated twice
        /// with the same value.
        /// </summary>
        private void ChangePluginLayout(uCheckBox chk)
        {
            int layout = 0;
            if (chk == ComfortableChk)
            {
                layout = 0;
            }
            else if (chk == CompactChk)
            {
                layout = 1;
            }

            ModelPlugin plugin = CState.appData.appPluginData.GetFixPluginByBoardId(CState.FixBoard[CString.calender]);
            if (plugin != null)
            {
                plugin.Layout = layout;
                CState.appData.appPluginData.UpdatePlugin(plugin);
            }
            plugin = CState.appData.appPluginData.GetFixPluginByBoardId(CState.FixBoard[CString.weather]);
            if (plugin != null)
            {
                plugin.Layout = layout;
                CState.appData.appPluginData.UpdatePlugin(plugin);
            }
            CState.windowControl.ChangePluginLayout(layout);

            foreach (var plugin1 in CState.appData.listPlugin.Values.ToList())
            { 
                plugin1.Layout = layout;
                CState.appData.appPluginData.UpdatePlugin(plugin1); 
            }
            CState.windowControl.UpdateLayout(layout);
        }

        /// <summary>
        /// Reads the live keyboard state instead of e.Key, so the whole held combination is
        /// captured, not only the key that raised the event. Both lists are rebuilt from scratch on
        /// every press.
        /// </summary>
        private void HotKey_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            listKeySys.Clear();
            listKeyUser.Clear();
            var keysChecked = new List<int>();
            foreach (KeyValuePair<Key, KeyFlags> kv in CMethod.DicSysKey)
            {
                if (Keyboard.IsKeyDown(kv.Key))
                {
                    listKeySys.Add(kv.Value);
                }
            }
            // Several Key names share one numeric value, so keysChecked skips repeats.
            // Enum.GetValues returns values in ascending order, so the lowest-valued held
            // non-modifier key with a non-blank name is kept, and the loop stops there.
            var list = Enum.GetValues(typeof(Key));
            foreach (Key keyNow in list)
            {
                var key = (int)keyNow;
                if (keysChecked.Contains(key))
                {
                    continue;
                }
                keysChecked.Add(key); 
                // Modifiers, which are the keys in DicSysKey, and Key.None are skipped here
                // because the loop above has already collected the modifiers. For example,
                // Ctrl+Shift+K gives two modifier flags and K.
                if (!CMethod.DicSysKey.ContainsKey(keyNow) && (int)keyNow != 0 && Keyboard.IsKeyDown(keyNow))
                {
                    var keyCode = (Keys)KeyInterop.VirtualKeyFromKey(keyNow);
                    var keyStr = User32Helper.KeyCodeToStr(keyCode);
                    if (!string.IsNullOrWhiteSpace(keyStr))
                    {
                        listKeyUser.Add(keyCode);
                        break;
                    }
                }
            }
            // CheckHotKey may empty both lists, so a rejected combination shows as empty text in
            // the box.
            CheckHotKey();
            var tb = sender as TextBox;
            if (tb == TextNewBox)
            {
                // Backspace unregisters the current hot key for that box. CheckHotKey has already
                // cleared the lists because Back is rejected, so the box shows an empty
                // combination.
                if (e.Key == Key.Back)
                {
                    CState.hotKeyTask.LogoutHotKeyNew();
                }

                TextNewBox.Text = CState.hotKeyTask.GetHotKeyText(listKeySys, listKeyUser);
                // Marking the event handled stops the TextBox from inserting the typed character.
                e.Handled = true;
            }
            else if (tb == TextHideBox)
            {
                if (e.Key == Key.Back)
                {
                    CState.hotKeyTask.LogoutHotKeyAdd();
                }

                TextHideBox.Text = CState.hotKeyTask.GetHotKeyText(listKeySys, listKeyUser);
                e.Handled = true;
            }
            else if (tb == TextLockBox)
            {
                if (e.Key == Key.Back)
                {
                    CState.hotKeyTask.LogoutHotKeyLock();
                }

                TextLockBox.Text = CState.hotKeyTask.GetHotKeyText(listKeySys, listKeyUser);
                e.Handled = true;
            }
            else if (tb == TextSyncBox)
            {
                if (e.Key == Key.Back)
                {
                    CState.hotKeyTask.LogoutHotKeySync();
                }

                TextSyncBox.Text = CState.hotKeyTask.GetHotKeyText(listKeySys, listKeyUser);
                e.Handled = true;
            }

            // 标记该热键输入框已被本次会话修改，LostFocus 时再去处理
            _changedHotKeyBoxes.Add(sender as TextBox);
        }


        /// <summary>
        /// Applies a captured combination only if this box received a key press since it last
        /// gained focus. Remove both tests the mark and clears it.
        /// </summary>
        private void HotKey_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox tb = sender as TextBox;
            // 没有被修改过（即只是获得又失去焦点）则不处理，避免误报"按键冲突"
            if (!_changedHotKeyBoxes.Remove(tb))
            {
                return;
            }
            try
            {
                if (tb == TextNewBox)
                {
                    // 尝试将焦点设置到某个非-textbox元素（如窗口本身）
                    Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
                    {
                        Keyboard.Focus(TextNewBoxHide);
                    }));
                    // JudgeHotKeyChange compares the capture with the stored combination. When the
                    // capture is new, it is shown, registered through SwitchHotKey_NewTodo and
                    // then cleared.
                    if (CState.hotKeyTask.JudgeHotKeyChange(CState.listKeySysNew, CState.listKeyUserNew, listKeySys,
                            listKeyUser))
                    {
                        TextNewBox.Text = CState.hotKeyTask.GetHotKeyText(listKeySys, listKeyUser);
                        CState.hotKeyTask.SwitchHotKey_NewTodo(listKeySys, listKeyUser);
                        // Entries in dicError after the switch mean registration failed. The user
                        // is told, and the error table, the capture lists and the box text are all
                        // reset to empty.
                        if (CState.hotKeyTask.hotKey != null && CState.hotKeyTask.hotKey.dicError.Count > 0)
                        {
                            MessageBox.Show(ResourceUtils.GetResource("HotKeyErrorMsg"));
                            CState.hotKeyTask.hotKey.dicError.Clear();
                            listKeySys.Clear();
                            listKeyUser.Clear();
                            TextNewBox.Text = CState.hotKeyTask.GetHotKeyText(listKeySys, listKeyUser);
                        }
                        else
                        {
                            listKeySys.Clear();
                            listKeyUser.Clear();
                        }
                    }
                }
                else if (tb == TextHideBox)
                {
                    // 尝试将焦点设置到某个非-textbox元素（如窗口本身）
                    Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
                    {
                        Keyboard.Focus(TextHideBoxHide);
                    }));
                    if (CState.hotKeyTask.JudgeHotKeyChange(CState.listKeySys, CState.listKeyUser, listKeySys,
                            listKeyUser))
                    {
                        TextHideBox.Text = CState.hotKeyTask.GetHotKeyText(listKeySys, listKeyUser);
                        // The hide box registers through SwitchHotKey_Board and compares against
                        // the unsuffixed CState lists.
                        CState.hotKeyTask.SwitchHotKey_Board(listKeySys, listKeyUser);
                        if (CState.hotKeyTask.hotKey != null && CState.hotKeyTask.hotKey.dicError.Count > 0)
                        {
                            MessageBox.Show(ResourceUtils.GetResource("HotKeyErrorMsg"));
                            CState.hotKeyTask.hotKey.dicError.Clear();
                            listKeySys.Clear();
                            listKeyUser.Clear();
                            TextHideBox.Text = CState.hotKeyTask.GetHotKeyText(listKeySys, listKeyUser);
                        }
                        else
                        {
                            listKeySys.Clear();
                            listKeyUser.Clear();
                        }
                    }
                }
                else if (tb == TextLockBox)
                {
                    // 尝试将焦点设置到某个非-textbox元素（如窗口本身）
                    Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
                    {
                        Keyboard.Focus(TextLockBoxHide); 
                    }));
                    if (CState.hotKeyTask.JudgeHotKeyChange(CState.listKeySysLock, CState.listKeyUserLock, listKeySys,
                            listKeyUser))
                    {
                        TextLockBox.Text = CState.hotKeyTask.GetHotKeyText(listKeySys, listKeyUser);
                        // The lock box follows the same flow through SwitchHotKey_Lock and the
                        // *Lock lists.
                        CState.hotKeyTask.SwitchHotKey_Lock(listKeySys, listKeyUser);
                        if (CState.hotKeyTask.hotKey != null && CState.hotKeyTask.hotKey.dicError.Count > 0)
                        {
                            MessageBox.Show(ResourceUtils.GetResource("HotKeyErrorMsg"));
                            CState.hotKeyTask.hotKey.dicError.Clear();
                            listKeySys.Clear();
                            listKeyUser.Clear();
                            TextLockBox.Text = CState.hotKeyTask.GetHotKeyText(listKeySys, listKeyUser);
                        }
                        else
                        {
                            listKeySys.Clear();
                            listKeyUser.Clear();
                        }
                    }
                }
                else if (tb == TextSyncBox)
                {
                    // 尝试将焦点设置到某个非-textbox元素（如窗口本身）
                    Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
                    {
                        Keyboard.Focus(TextSyncBoxHide);
                    }));
                    if (CState.hotKeyTask.JudgeHotKeyChange(CState.listKeySysSync, CState.listKeyUserSync, listKeySys,
                            listKeyUser))
                    {
                        TextSyncBox.Text = CState.hotKeyTask.GetHotKeyText(listKeySys, listKeyUser);
                        // The sync box follows the same flow through SwitchHotKey_Sync and the
                        // *Sync lists.
                        CState.hotKeyTask.SwitchHotKey_Sync(listKeySys, listKeyUser);
                        if (CState.hotKeyTask.hotKey != null && CState.hotKeyTask.hotKey.dicError.Count > 0)
                        {
                            MessageBox.Show(ResourceUtils.GetResource("HotKeyErrorMsg"));
                            CState.hotKeyTask.hotKey.dicError.Clear();
                            listKeySys.Clear();
                            listKeyUser.Clear();
                            TextSyncBox.Text = CState.hotKeyTask.GetHotKeyText(listKeySys, listKeyUser);
                        }
                        else
                        {
                            listKeySys.Clear();
                            listKeyUser.Clear();
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Rejects unusable combinations by clearing both lists: a lone key other than F1–F12 with
        /// no modifier, a modifier alone, Ctrl+C, Ctrl+V, and anything with Delete or Back. Empty
        /// lists pass unchanged.
        /// </summary>
        private void CheckHotKey()
        {
            bool isHK = true;
            // F1 through F12 are contiguous in Keys, so this range test allows a lone function
            // key. For example, F5 alone passes, while A alone is cleared.
            if (listKeyUser.Count == 1 && listKeySys.Count == 0 &&
                (listKeyUser[0] < Keys.F1 || listKeyUser[0] > Keys.F12))
            {
                isHK = false;
            }
            else if (listKeyUser.Count == 0 && listKeySys.Count == 1)
            {
                isHK = false;
            }
            else if (listKeySys.Count == 1 && listKeySys.Contains(KeyFlags.Ctrl) && listKeyUser.Count == 1 &&
                     (listKeyUser.Contains(Keys.C) || listKeyUser.Contains(Keys.V)))
            {
                isHK = false;
            }
            else if (listKeyUser.Contains(Keys.Delete) || listKeyUser.Contains(Keys.Back))
            {
                isHK = false; 
            }
            else
            {
                isHK = true;
            }

            if (!isHK)
            {
                listKeySys.Clear();
                listKeyUser.Clear();
            }
        }

    }
}
