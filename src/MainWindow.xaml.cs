/*
 * Hosts the application's hidden main window, which drives startup and owns the tray. The
 * constructor stores the window, the first-start flag and the Set.ini helper in shared CState.
 * Window_Loaded then creates the local database, clears the web-view cache, reports activation
 * once, and either loads the stored user or shows login. After that it starts timers, hot keys,
 * the scheduler and a notification poller. Language selection merges one of two resource
 * dictionaries into the application resources and removes the other. When display settings change,
 * visible plugin, calendar and weather windows are tested against every screen, and the user may
 * move them back into view.
 */
using Ical.Net.Collections;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using LorroRix.Api;
using LorroRix.Common;
using LorroRix.Local;
using LorroRix.Login;
using LorroRix.Module;
using LorroRix.Utils;
using LorroRix.View;


namespace LorroRix
{
    using LorroRix.Module;

    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Created with the window but only set up by InitTray, which isInitTray keeps from running
        /// twice.
        /// </summary>
        public Tray tray = new Tray();

        private const string EnLangPath = "/Resources/LanguageResource.xaml";

        private const string CnLangPath = "/Resources/LanguageResource.zh-CN.xaml";

        private bool isInitTray;
        /// <summary>
        /// Holds HasDocumentPath's result, while CState.isInitStart stores its negation.
        /// </summary>
        private bool isInitStart;

        // Syncfusion 라이선스 키
        private string syncfusionLicense = "YOUR_SYNCFUSION_LICENSE_KEY";

        public MainWindow()
        {
            InitializeComponent();
            // Starting minimized and out of the taskbar, and hidden again in Window_Loaded, keeps
            // this window from appearing; the tray is the visible entry point.
            ShowInTaskbar = false;
            WindowState = WindowState.Minimized;
            isInitTray = false;
            CState.windowControl.mainWindow = this;
            isInitStart = CMethod.HasDocumentPath();
            CState.isInitStart = !isInitStart;
            // Settings live in Set.ini under the document path, and the helper is set up before
            // Window_Loaded so every later step can read it.
            CState.ini = new HelperLib.IniFileHelper(Path.Combine(CMethod.GetDocumentPath(), "Set.ini"));
        }

        private async void Window_Loaded(object sender, EventArgs e)
        {
            try
            {
                Visibility = Visibility.Hidden;
                Syncfusion.Licensing.SyncfusionLicenseProvider.RegisterLicense(syncfusionLicense);
                // CreateLocalDB's result is kept as the new-database flag, and the table changes
                // run only after the database exists.
                CState.isNewDb = LocalDbBase.CreateLocalDB();
                LocalDb localDb = new LocalDb();
                localDb.ChangeDataAndCreateTable();
                RemoveWebViewCache();
                // 익명 활성 1회 집계(첫 로그인/무로그인 불문)
                ReportFirstActivate();
                // Awaited so that user data, language and tray are ready before the view model,
                // timers, hot keys and scheduler below are started.
                await InitAppData();


                CState.frmViewModelEntity.Title = "小黄条便签";
                CState.frmViewModelEntity.Describe = "跨平台todolist工具";
                CState.frmViewModelEntity.Version = "V26.07.12";
                CState.frmViewModelEntity.Url = "www.notes.example";

                TimerTask timerTask = new TimerTask();
                timerTask.InitTimerTask();

                // 모니터 구성 변경 감지
                Microsoft.Win32.SystemEvents.DisplaySettingsChanged += SystemEvents_DisplaySettingsChanged;

                // 윈도우 렌더 타겟을 SW 모드로 강제
                (PresentationSource.FromVisual(this) as System.Windows.Interop.HwndSource).CompositionTarget.RenderMode = System.Windows.Interop.RenderMode.SoftwareOnly;

                // Hot keys registered here are released in Window_Closing.
                CState.hotKeyTask.InitHotKey();

                // 스케줄 시스템 시작
                Scheduler.SchedulerCenter.Instance.StartSchedule();
                // Quartz keeps no jobs across runs; the stored reminders are queued again.
                Scheduler.SchedulerCenter.Instance.AddStoredScheduleJobs(CState.appData.dicModelListAll.Values.ToList());

                // 제3자 알림 폴러 시작
                ThirdNotificationTask thirdNotificationTask = new ThirdNotificationTask();
                thirdNotificationTask.InitTimerTask();
            }
            catch (Exception ex)
            {
                // A failure at any step is only logged, and the remaining steps of this handler do
                // not run.
                LorroRix.Module.WriteLog.Write("Window_Loaded", ex);
            }
        }

        private async Task InitAppData()
        {
            try
            {
                CState.syncServerData.SyncData();
                //无用户信息，读取默认信息并登录界面;
                if (!CState.appData.appUserInfo.GetUserInfoLocal())
                {
                    // With no stored user, the language follows the OS culture alone and the login
                    // window is shown.
                    LoadLanguageResourceEx();
                    CState.windowControl.ShowLogin();
                }
                else
                {
                    // Local settings load first because LoadLanguageResource reads
                    // systemSetting.language from them.
                    CState.appData.appSystemData.LoadLocalData();
                    LoadLanguageResource();
                    CState.appDataInit.Init(false);
                }
            }
            catch (Exception ex)
            {
                LorroRix.Module.WriteLog.Write("InitAppData", ex);
            }
            // Placed outside the try, so the tray is still set up when loading fails.
            InitTray();
        }

        /// <summary>
        /// 시작 시 웹뷰 캐시 폴더(문서 경로\WebView)를 정리한다.
        /// 오류가 나면 정리를 중단하고 예외를 무시한다.
        /// </summary>
        private void RemoveWebViewCache()
        {
            try
            {
                // Only the contents are deleted and the WebView folder itself stays. The first
                // delete that fails ends the cleanup and leaves later entries in place.
                string webviewPath = CMethod.GetDocumentPath() + "\\WebView";
                if (System.IO.Directory.Exists(webviewPath))
                {
                    foreach (string file in Directory.GetFiles(webviewPath))
                    {
                        File.Delete(file);
                    }

                    foreach (string directory in Directory.GetDirectories(webviewPath))
                    {
                        Directory.Delete(directory, true);
                    }
                }
            }
            catch
            {
                // 무시.
            }
        }

        // 로그인/미로그인 무관 앱 최초 활성화 시 1회 익명 리포트
        private void ReportFirstActivate()
        {
            try
            {
                // 마커: 이미 보고했으면 재보고하지 않음
                string markerPath = Path.Combine(CMethod.GetDocumentPath(), "activate_reported");
                // The marker's presence alone stops reporting; its timestamp content is never read
                // here.
                if (File.Exists(markerPath)) return;
                // 성공한 경우에만 마커 기록, 실패 시 다음 실행에서 재시도.
                // 백그라운드 스레드에서 실행하며 오류는 조용히 무시.
                System.Threading.Tasks.Task.Run(() =>
                {
                    try
                    {
                        ApiV5 api = new ApiV5();
                        // The marker is written only when ReportActivate returns true. A false or
                        // thrown result leaves no marker, so the next launch tries again. The task
                        // is not awaited, so loading carries on at once.
                        if (api.ApiOther.ReportActivate())
                            File.WriteAllText(markerPath, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                    }
                    catch { }
                });
            }
            catch { }
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            CState.hotKeyTask.LogoutHotKey();
        }

        /// <summary>
        /// Dictionaries are matched by Source string. The new one is added only if absent and the
        /// old one removed only if present, so repeated calls leave a single copy. Adding before
        /// removing keeps a language dictionary merged throughout.
        /// </summary>
        private void SwitchLanguageResource(string addLangPath, string removeLangPath)
        {
            var sss = Application.Current.Resources.MergedDictionaries;
            var languageResource = sss.FirstOrDefault(d => d.Source != null && d.Source.OriginalString.Equals(addLangPath));
            var oldResource = sss.FirstOrDefault(d => d.Source != null && d.Source.OriginalString.Equals(removeLangPath));
            if (languageResource == null)
            {
                sss.Add(new ResourceDictionary() { Source = new Uri(addLangPath, UriKind.Relative) });
            }
            if (oldResource != null)
            {
                sss.Remove(oldResource);
            }
        }
        private void LoadLanguageResourceEx()
        {
            var currentCultureName = Thread.CurrentThread.CurrentCulture.Name;
            // Only the exact name zh-CN counts as Chinese; zh-TW and other cultures take the
            // English branch.
            if (currentCultureName == "zh-CN")
            {
                CState.sysArea = true;
                InitNoteFile();
                CState.sysLanguage = true;
                // Pairs 1 with the Chinese dictionary and 9 with the English one, the same codes
                // LoadLanguageResource saves through UpdateLanguage.
                CState.appData.appSystemData.NotLoginLanguage = 1;
                SwitchLanguageResource(CnLangPath, EnLangPath);
            }//英文
            else
            {
                CState.sysArea = false;
                InitNoteEngFile();
                CState.sysLanguage = false;
                CState.appData.appSystemData.NotLoginLanguage = 9;
                SwitchLanguageResource(EnLangPath, CnLangPath);
            }
        }

        private void LoadLanguageResource()
        {
            var currentCultureName = Thread.CurrentThread.CurrentCulture.Name;
            // A stored 0 is replaced by 1 or 9 from the OS culture and saved; any value other than
            // 0 or 1 is treated as English.
            var nLanguage = CState.appData.appSystemData.systemSetting.language;
            if (currentCultureName == "zh-CN")
            {
                CState.sysArea = true;
                InitNoteFile();
                if (nLanguage == 0)
                {
                    CState.appData.appSystemData.UpdateLanguage(1);
                    CState.sysLanguage = true;
                    SwitchLanguageResource(CnLangPath, EnLangPath);
                }
                else if (nLanguage == 1)
                {
                    CState.sysLanguage = true;
                    SwitchLanguageResource(CnLangPath, EnLangPath);
                }
                else
                {
                    CState.sysLanguage = false;
                    SwitchLanguageResource(EnLangPath, CnLangPath);
                    // On a zh-CN system the UI culture changes only for English; choosing Chinese
                    // leaves it as it is.
                    System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo("en");
                }
            }
            else
            {
                CState.sysArea = false;
                InitNoteEngFile();
                if (nLanguage == 0)
                {
                    CState.appData.appSystemData.UpdateLanguage(9);
                    CState.sysLanguage = false;
                    SwitchLanguageResource(EnLangPath, CnLangPath);
                    System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo("en");
                }
                else if (nLanguage == 1)
                {
                    CState.sysLanguage = true;
                    SwitchLanguageResource(CnLangPath, EnLangPath);
                    // For example, an en-US system with language 1 gets the Chinese dictionary and
                    // a zh-CN UI culture.
                    System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo("zh-CN");
                }
                else
                {
                    CState.sysLanguage = false;
                    SwitchLanguageResource(EnLangPath, CnLangPath);
                    System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo("en");
                }
            }
        }

        public void InitTray()
        {
            //初始化托盘显示
            if (isInitTray)
            {
                return;
            }
            else
            {
                // Guarded by isInitTray, so a later call to this public method does not build a
                // second tray.
                tray.InitTray();
                isInitTray = true;
            }
        }

        //刷新界面
        public void RefreshTray()
        {
            tray.RefreshTray();
        }

        //关闭托盘
        public void CloseTray()
        {
            tray.CloseTray();
        }

        /// <summary>
        /// 设置是否有新版标识
        /// </summary>
        /// <param name="isNewVersion"></param>
        public void SetNewVersionOrNot(bool isNewVersion)
        {
            this.tray.SetNewVersion(isNewVersion);
        }

        /// <summary>
        /// 设置是否有正在同步的标识
        /// </summary>
        /// <param name="isDataSync"></param>
        public void SetDataSyncOrNot(bool isDataSync)
        {
            this.tray.SetDataSync(isDataSync);
        }

        public void SetIsOpenSetting()
        {
            this.tray.SetIsOpenSetting();
        }

        private void InitNoteFile()
        {
            try
            {
                string basePath = Path.Combine(CMethod.GetDocumentPath(), "小黄条文件说明.txt");
                if (!File.Exists(basePath))
                {
                    // The empty append creates the file, then WriteAllText replaces its contents
                    // in UTF-16 (Encoding.Unicode). Both branches end with a freshly written copy
                    // of the resource, so edits to the file are overwritten each time the language
                    // loads; any error is swallowed.
                    File.AppendAllText(basePath, "");
                    File.WriteAllText(basePath, LorroRix.Properties.Resources.小黄条文件说明,
                       Encoding.Unicode);
                }
                else
                {
                    File.Delete(basePath);
                    File.AppendAllText(basePath, "");
                    File.WriteAllText(basePath, LorroRix.Properties.Resources.小黄条文件说明,
                        Encoding.Unicode);
                }
            }
            catch
            {
            }
        }

        private void InitNoteEngFile()
        {
            try
            {
                // Same steps as InitNoteFile, with the English file name and text.
                string basePath = Path.Combine(CMethod.GetDocumentPath(), "Description of LorroRix Files.txt");
                if (!File.Exists(basePath))
                {
                    File.AppendAllText(basePath, "");
                    File.WriteAllText(basePath, LorroRix.Properties.Resources.Description_of_LorroRix_Files,
                       Encoding.Unicode);
                }
                else
                {
                    File.Delete(basePath);
                    File.AppendAllText(basePath, "");
                    File.WriteAllText(basePath, LorroRix.Properties.Resources.Description_of_LorroRix_Files,
                        Encoding.Unicode);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// 디스플레이 해상도, 배율 변경등으로 화면이 잘못된 경우 복귀할 수 있는 경우 제공함
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SystemEvents_DisplaySettingsChanged(object sender, EventArgs e)
        {
            try
            {
                bool isOutArea = false;

                // A window counts only when it is visible and lies fully off every screen; a
                // single such window is enough to show the prompt.
                foreach (var vWindow in CState.windowControl.dicPlugin)
                {
                    if (vWindow.Value != null && vWindow.Value.IsVisible && this.IsOutsideOfScreen(vWindow.Value))
                    {
                        isOutArea = true;
                    }
                }
                if (CState.windowControl.winCanlendar != null && CState.windowControl.winCanlendar.IsVisible && this.IsOutsideOfScreen(CState.windowControl.winCanlendar))
                {
                    isOutArea = true;
                }
                if (CState.windowControl.winWeather != null && CState.windowControl.winWeather.IsVisible && this.IsOutsideOfScreen(CState.windowControl.winWeather))
                {
                    isOutArea = true;
                }

                // IsMonitorDisplayChange gates the prompt. A true dialog result moves the windows,
                // and any other result, including closing the dialog, calls
                // UpdateDisplayChange(1).
                if (isOutArea && CState.appData.appSystemData.IsMonitorDisplayChange())
                {

                    WinMessage winMessage = new WinMessage();
                    winMessage.ShowMessage(ResourceUtils.GetResource("ScreenChangeTip"), ResourceUtils.GetResource("ScreenChangeMsg"), ResourceUtils.GetResource("ButtonNotRemindText"), ResourceUtils.GetResource("ButtonResetText"));
                    bool? dlgResult = winMessage.ShowDialog();

                    if (dlgResult != null && dlgResult.Value)
                    {
                        foreach (var vWindow in CState.windowControl.dicPlugin)
                        {
                            // Every plugin window moves to (10,10), hidden ones included, not only
                            // those found outside the screens.
                            vWindow.Value.Left = 10;
                            vWindow.Value.Top = 10;
                        }
                        CState.windowControl.ResetLoacationWinWeather();
                        CState.windowControl.ResetLoacationWinCalenderBoard();
                    }
                    else
                    {
                        CState.appData.appSystemData.UpdateDisplayChange(1);
                    }


                }
            }
            catch (Exception ex)
            {
                WriteLog.Write("DisplaySettingsChanged", ex);
            }
        }

        private bool IsOutsideOfScreen(FrameworkElement target)
        {
            // A target with no presentation source, such as one never shown, is reported as
            // outside.
            var win32Window = (System.Windows.Interop.HwndSource)PresentationSource.FromVisual(target);

            if (win32Window == null)
            {
                return true;
            }

            IntPtr hWnd = win32Window.Handle;

            // Unions the four screen-mapped corners so the box still covers the element under a
            // transform. PointToScreen returns device pixels, the same units as Screen.Bounds, and
            // the int casts truncate, so an X of 10.7 becomes 10.
            System.Drawing.Rectangle GetPixelBoundsToScreen(FrameworkElement visual)
            {
                var area = Rect.Empty; // 윈도우의 Bounding Area가 Logical Coordinate라 계산도 그걸로 해줌
                area.Union(visual.PointToScreen(new Point(0, 0)));
                area.Union(visual.PointToScreen(new Point(visual.ActualWidth, 0)));
                area.Union(visual.PointToScreen(new Point(0, visual.ActualHeight)));
                area.Union(visual.PointToScreen(new Point(visual.ActualWidth, visual.ActualHeight)));
                return new System.Drawing.Rectangle((int)area.X, (int)area.Y, (int)area.Width, (int)area.Height); // Physical Coordinate로 변경
            }

            var targetBounds = GetPixelBoundsToScreen(target);

            // For example, a 200x100 box at (-300,50) on one screen spanning x 0 to 1920 ends at
            // x=-100. It meets no screen, so the method returns true.
            return !System.Windows.Forms.Screen.AllScreens.Any(x => x.Bounds.IntersectsWith(targetBounds));
        }
    }
}
