/*
 * Pulls server data into the local store on a BackgroundWorker and runs the version-upgrade flow
 * around it. StartSyncData limits automatic runs to one per 15 minutes and starts the worker.
 * backWork_DoWork checks the login token, pings the server, fetches upgrade info on manual runs,
 * then runs a full or incremental sync; on the first sync it also creates the local notifications.
 * Progress stage 2 may refresh the wallpaper, and the completion handler runs page init after the
 * sync and then the upgrade prompt. The upgrade path downloads and silently runs an installer, or
 * opens a fixed update page; UI work goes through the WPF dispatcher because most steps run off
 * the UI thread.
 */
using System;
using System.Threading;
using System.ComponentModel;
using LorroRix.Common;
using LorroRix.Local;
using System.Windows;
using LorroRix.Api;
using Microsoft.Win32;
using System.Windows.Interop;
using LorroRix.Model;
using LorroRix.Utils;
using LorroRix.View;

namespace LorroRix.Module
{
    ///<summary>
    /// App版本，只从服务器同步数据到本地
    ///</summary>
    public class SyncServerData
    {
        /// <summary>
        /// Set on each StartSyncData call and read later by backWork_DoWork and
        /// backWork_RunWorkerCompleted. When true, DoWork runs the full AysncAll sync instead of
        /// the incremental one and also creates the notifications.
        /// </summary>
        private bool IsFirstSync = false; //首次登录进来的同步
        /// <summary>
        /// When true, the 15-minute throttle applies, and the version check and upgrade prompt are
        /// skipped.
        /// </summary>
        private bool IsAutoSync = false; //自动同步
        /// <summary>
        /// Time of the last run, used by the automatic-sync throttle. It stays null until the first
        /// run finishes, so the first automatic call is never throttled.
        /// </summary>
        DateTime? lastSyncTimeEx = null; //自动同步的时间

        /// <summary>
        /// Used only by VerifyToken, to store the new VIP expiration date.
        /// </summary>
        private LocalDb localDb = new LocalDb();
        private readonly ApiV5 apiV5 = new ApiV5();
        //数据同步
        internal BackgroundWorker backWork = new BackgroundWorker();
        /// <summary>
        /// Guards the IsBusy check together with RunWorkerAsync, so that two callers cannot both
        /// start the worker. A second RunWorkerAsync on a busy worker would throw.
        /// </summary>
        private readonly object _syncLock = new object();

        //设置背景
        DateTime dateSetBkg = DateTime.Now;

        //第2次同步的间隔时间，这里是15分钟
        private int syncIntervalTime = 15;

        /// <summary>
        /// Wires the three worker events once. Progress reporting must be on because DoWork calls
        /// ReportProgress, which throws when WorkerReportsProgress is false.
        /// </summary>
        public SyncServerData()
        {
            backWork.DoWork += new DoWorkEventHandler(backWork_DoWork);
            backWork.ProgressChanged += new ProgressChangedEventHandler(backWork_ProgressChanged);
            backWork.RunWorkerCompleted += new RunWorkerCompletedEventHandler(backWork_RunWorkerCompleted);
            backWork.WorkerReportsProgress = true;
            backWork.WorkerSupportsCancellation = true;// 指示应用程序是否可以取消后台操作
        }

        #region 云→本；离线采集
        /// <summary>
        /// 开始同步数据。
        /// </summary>
        /// <param name="IsAutoSync">是否为自动同步</param>
        /// <param name="IsFirstSync">自动同步：直接回调控制台不需要登录；非自动同步，显示的是个人中心或首页等</param>
        public void StartSyncData(bool IsAutoSync,bool IsFirstSync)
        {
            // Only automatic calls are throttled. For example, with a last run at 10:00 and a
            // 15-minute interval, an automatic call at 10:10 returns at once, while a call at
            // 10:16 moves the stamp and goes on. Manual calls always go on.
            if (IsAutoSync && lastSyncTimeEx != null && lastSyncTimeEx.HasValue)
            {
                if ((CMethod.GetDateTimeNow() - lastSyncTimeEx.Value).TotalMinutes < syncIntervalTime)
                    return;
                lastSyncTimeEx = CMethod.GetDateTimeNow();
            }
            try
            {
                this.IsFirstSync = IsFirstSync;
                this.IsAutoSync = IsAutoSync;

                // The busy check sits inside the lock, so a call that arrives while a sync is
                // running returns without starting a second one.
                lock (_syncLock) //线程安全，只允许一台机器同步一次
                {
                    if (backWork.IsBusy) return;
                    try
                    {
                        SyncData();
                        backWork.RunWorkerAsync();    //开始异步调用
                    }
                    catch(Exception ex)
                    {
                        WriteLog.Write("updateDataStart", ex);
                    }
                }
            }
            catch (Exception ex)
            {
                WriteLog.Write("updateDataStart", ex);
            }
        }

        /// <summary>
        /// 同步数据获取数据内容。每次同步时调用该方法
        /// </summary>
        public void SyncData()
        {
        }
        #endregion

        #region 数据同步（启动时进行同步）：从云端获取最新数据，并且提示升级信息

        /// <summary>
        /// 数据同步开始
        /// </summary>
        /// <param name="sender"> BackgroundWorker对象有DoWork事件</param>
        /// <param name="e"></param>
        public void backWork_DoWork(object sender, DoWorkEventArgs e)
        {
            // The tray sync indicator goes on here and is turned off on both exits of the
            // completion handler.
            SetTrayDataSync(true);
            Thread.Sleep(3000);
            // Progress values 1 to 4 mark the stages. backWork_ProgressChanged acts only on 2.
            backWork.ReportProgress(1);
            try
            {
                //验证Token，如果登录Token无效，则自动登录
                VerifyToken();
                // Cancellation is checked only once, after the token check. A cancel request that
                // comes later does not stop the remaining steps.
                if (backWork.CancellationPending) //若用户取消该操作，则返回
                {
                    e.Cancel = true;
                    return;
                }

                //如果登录失败，则返回。
                if (CState.loginShare.myUid == CState.UidNull)
                {
                    //如果本地和服务端的UID都是空，则此时无法同步数据
                    e.Cancel = true;
                    return;
                }

                // The flag gets whatever PingServer returns.
                CState.isNetworkDisconnected = apiV5.PingServer();

                //获取升级信息
                if (!IsAutoSync)
                {
                    // The upgrade info is stored in CState.upgradeEntity, and CheckStartTask in
                    // the completion handler reads it.
                    GetVersionUpgradeInfo();
                }

                // A first sync pulls everything; later syncs pull only the changes.
                if (IsFirstSync)
                {
                    CState.asyncApp.AysncAll();
                }
                else
                {
                    CState.asyncApp.AysncIncrement();
                }
                backWork.ReportProgress(2);

            }
            catch (Exception ex)
            {
                WriteLog.Write("updateDataWorking", ex);
            }
            finally
            {
                //完成后，跟进最后一次的时间开始创建
                lastSyncTimeEx = CMethod.GetDateTimeNow();
                // The finally block also runs for the early returns above. So a cancelled run, or
                // one with no user, still sets the throttle stamp, and the next automatic sync
                // waits the full interval.
                CState.appData.appSystemData.UpdateLastSyncTime(CMethod.GetDateTimeNow());

            }
            backWork.ReportProgress(3);
            // This step is outside the try block, so an exception here is not logged by this
            // method and ends the worker.
            if (IsFirstSync)
            {
                //第3步：创建所有的本地提醒记录
                ThirdNotificationTask thirdNotificationTask = new ThirdNotificationTask();
                thirdNotificationTask.AddNowNotification();
                backWork.ReportProgress(4);
            }
        }

        /// <summary>
        /// 同步数据时进度发生变化
        /// </summary>
        public void backWork_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // Stage 2 is reported only after a sync step that did not throw. The handler is raised
            // through the context captured when RunWorkerAsync was called.
            switch (e.ProgressPercentage)
            {
                case 2: //获取完数据后，进行背景处理
                    try
                    {
                        //如果时间大于每天1点，则设置一次，3个小时一次，如果是当天设置过，则直接返回

                        if (System.DateTime.Now.TimeOfDay.Hours >= 1 && (System.DateTime.Now - dateSetBkg).TotalHours <= 3 && CMethodWin.HasBingBak())
                        {
                            //直接返回
                        }
                        else
                        {
                            // The stamp moves forward even when the changeWallpaper setting is
                            // off, so the 3-hour wait restarts either way.
                            dateSetBkg = System.DateTime.Now;
                            if (CState.appData.appSystemData.systemSetting.changeWallpaper == 1)
                            {
                                SetBingBk();
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        WriteLog.Write("updateDataProgress" + e.ProgressPercentage, ex);
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 同步数据线程 已经完成
        /// </summary>
        public void backWork_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Cancelled is set by the token and user checks in DoWork. Page init and the upgrade
            // prompt are then skipped, and only the tray indicator is cleared.
            if (e.Cancelled == true)
            {
                SetTrayDataSync(false);
                return;
            }

            //如果等在初始化线程中
            if (CState.isWaitingForSyncInit)
            {
                // The flag is cleared before the invoke, so InitAfterSync runs at most once per
                // wait, even if it throws.
                CState.isWaitingForSyncInit = false;
                try
                {
                    System.Windows.Application.Current.Dispatcher.Invoke(new Action(delegate
                    {
                        //页面初始化
                        CState.appDataInit.InitAfterSync();
                    }));
                }
                catch (Exception ex)
                {
                    WriteLog.Write("InitAfterSync", ex);
                }
            }
            // Only manual syncs fetched version info in DoWork, so only they prompt here. The
            // modal dialog runs on whatever thread raises this handler.
            if (IsAutoSync == false)
            {
                //检查是否需要提示升级
                CheckStartTask();
            }

            SetTrayDataSync(false);
        }


        /// <summary>
        /// 验证Token【检测Token有效性】=== 将返回结果放置到cState中即可
        /// </summary>
        private void VerifyToken()
        {
            //有时候用户Uid已经登录成功了，但是服务端的Uid尚未获取到有效数据，此时需要重新校验用户
            if (CState.loginShare.myUid > 0 && CState.loginShare.bTokenVerify == false)
            {
                // Filled by CheckToken through its out parameter. It is not read afterwards.
                int isSername = 0;//是否账户被封
                bool? isValid = apiV5.ApiUser.CheckToken(out isSername);//验证token是否生效
                // Reached only when the outer check saw bTokenVerify false. The VIP refresh runs
                // only if bTokenVerify has become true by the time CheckToken returns.
                if (isValid != null && isValid == true && CState.loginShare.bTokenVerify)
                {
                    VipDaysRtn vipDaysRtn = apiV5.ApiUser.GetVipDays(false);
                    if (vipDaysRtn != null)
                    {
                        CState.loginShare.mVipDays = vipDaysRtn.vip_days;
                        CState.loginShare.mHasRechargeRecord = vipDaysRtn.has_recharge_record;
                        CState.loginShare.expiration_date = vipDaysRtn.expiration_date;
                        localDb.TUserInfo.UpdateExpirationDate(vipDaysRtn.expiration_date);

                        //如果已经充值过了，且会员已经过期了
                        if (CState.loginShare.mVipDays <= 0 && CState.loginShare.mHasRechargeRecord == 1)
                        {
                            CState.loginShare.isExpire = true;
                        }
                        else
                        {
                            CState.loginShare.isExpire = false;
                        }

                        // This runs on the sync worker; the windows are updated on the UI thread.
                        System.Windows.Application.Current.Dispatcher.Invoke(() =>
                        {
                            CState.windowControl.UpdateVipStatus();
                            CState.windowControl.UpdateMemberMask();
                        });
                    }
                }
            }
        }

        #endregion

        #region 设置背景

        /// <summary>
        /// 设置背景：自动设置背景
        /// </summary>
        public void SetBingBk()
        {
            // Setting the wallpaper runs on a thread-pool thread, so the progress handler does not
            // wait for it.
            ThreadPool.QueueUserWorkItem(SetBingBk);
        }
        /// <summary>
        /// This overload matches WaitCallback; its state argument is null and not used.
        /// </summary>
        private void SetBingBk(object o)
        {
            CMethodWin.SetBingBk();
        }

        #endregion

        #region 获取新版本信息

        private void GetVersionUpgradeInfo()
        {
            try
            {
                ModelVersionCheck versionInfo = apiV5.ApiOther.CheckVersion();
                // An empty or missing server version clears the upgrade state and returns before
                // the UI refresh at the end.
                if (versionInfo == null || string.IsNullOrEmpty(versionInfo.version))
                {
                    CState.hasNewVersion = false;
                    CState.upgradeEntity = null;
                    return;
                }
                // Versions are compared as integers after all dots are removed. For example,
                // "2.1.0" becomes 210, and it is compared with the built-in current version
                // reduced the same way. int.Parse throws on non-numeric parts, and the catch below
                // logs the error.
                int verNewInt = int.Parse(versionInfo.version.Replace(".", ""));
                int verInt = int.Parse("26.07.12".Replace(".", ""));

                if (verNewInt > verInt)
                {
                    CState.hasNewVersion = true;

                    var upgradeEntity = new ModelUpgrade
                    {
                        verInt = verNewInt,
                        VerNew = versionInfo.version,
                        VerNewDes = versionInfo.changelogZh,
                        VerNewEnDes = versionInfo.changelogEn,
                        DownloadUrl = versionInfo.downloadUrl,
                    };

                    // 强制更新判断：服务端标记 或 当前版本低于最低版本
                    bool forceUpdate = versionInfo.forceUpdate;
                    // A minimum version above the current one forces the update even when the
                    // server flag is false.
                    if (!string.IsNullOrEmpty(versionInfo.minVersion))
                    {
                        int minVerInt = int.Parse(versionInfo.minVersion.Replace(".", ""));
                        if (verInt < minVerInt)
                            forceUpdate = true;
                    }
                    upgradeEntity.IsForceUpdate = forceUpdate;

                    CState.upgradeEntity = upgradeEntity;
                }
                else
                {
                    CState.hasNewVersion = false;
                    CState.upgradeEntity = null;
                }

                // Blocks this worker thread until the main window has shown the new-version state.
                System.Windows.Application.Current.Dispatcher.Invoke(new Action(delegate
                {
                    CState.windowControl.mainWindow.SetNewVersionOrNot(CState.hasNewVersion);
                    CState.windowControl.RefreshNewVersion();
                }));
            }
            catch (Exception ex)
            {
                WriteLog.Write("SyncServerData.GetVersionUpgradeInfo", ex);
            }
        }
        #endregion

        #region 设置托盘
        /// <summary>
        /// 托盘
        /// </summary>
        /// <param name="status"></param>
        private void SetTrayDataSync(bool status)
        {
            try
            {
                // Invoke waits for the UI thread, so the indicator is set before DoWork goes on.
                System.Windows.Application.Current.Dispatcher.Invoke(new Action(delegate
                {
                    CState.windowControl.mainWindow.SetDataSyncOrNot(status);
                }));
            }
            catch (Exception ex)
            {
                WriteLog.Write("SyncServerData.GetVersionUpgradeInfo", ex);
            }
        }
        #endregion

        #region 自动更新与检查更新
        /// <summary>
        /// 检查是否需要提示升级
        /// </summary>
        private void CheckStartTask()
        {
            try
            {
                // Both checks are needed because upgradeEntity is set only when hasNewVersion is
                // true.
                if (!CState.hasNewVersion) return;
                if (CState.upgradeEntity == null) return;

                bool isForceUpdate = CState.upgradeEntity.IsForceUpdate;

                // 提取下载URL和发布类型
                string downloadUrl = CState.upgradeEntity.DownloadUrl;
                // Only a URL ending in .exe, in any case, counts as a direct download; anything
                // else leads to the update page.
                bool hasDirectDownload = !string.IsNullOrEmpty(downloadUrl) &&
                    downloadUrl.EndsWith(".exe", StringComparison.OrdinalIgnoreCase);

                // A version the user declined is not offered again unless it is forced. For
                // example, after declining 210, the next check for 210 returns here, while 220
                // prompts again.
                if (!isForceUpdate && CState.appData.appSystemData.systemSetting.ignoreUpgrade == CState.upgradeEntity.verInt)
                {
                    return;
                }

                //升级提示
                string title = ResourceUtils.GetResource("TrayNewVersionText");
                string content = string.Empty;
                title = title + "V" + CState.upgradeEntity.VerNew;
                // A null changelog for the current language falls back to the default text
                // resource.
                if (CState.sysLanguage)
                {
                    content = CState.upgradeEntity.VerNewDes ?? ResourceUtils.GetResource("DefaultNewVersionContent");
                }
                else
                {
                    content = CState.upgradeEntity.VerNewEnDes ?? ResourceUtils.GetResource("DefaultNewVersionContent");
                }
                // The changelog uses & as its line separator.
                content = content.Replace("&", Environment.NewLine);

                if (isForceUpdate)
                {
                    //强制提示
                    WinMessage winMessage = new WinMessage();
                    // The forced dialog has only the upgrade button, and the upgrade runs however
                    // the dialog is closed.
                    winMessage.ShowMessage(
                        title, content, ResourceUtils.GetResource("ButtonUpgradeVersionText"));
                    winMessage.ShowDialog();
                    DoUpgrade(downloadUrl, hasDirectDownload);
                }
                else
                {
                    //非强制提示
                    WinMessage winMessage = new WinMessage();
                    winMessage.ShowMessage(
                        title, content, ResourceUtils.GetResource("ButtonNotRemindText"),
                        ResourceUtils.GetResource("ButtonUpgradeVersionText"));
                    var dialogResult = winMessage.ShowDialog();
                    // ShowDialog returns a nullable bool; closing the window gives null or false,
                    // which counts as declining.
                    if (dialogResult != null && dialogResult.Value)
                    {
                        //升级
                        CState.appData.appSystemData.UpdateIgnoreUpgrade(0);

                        // Accepting resets the ignored version to 0, so a later decline of the
                        // same version is stored again.
                        DoUpgrade(downloadUrl, hasDirectDownload);
                    }
                    else
                    {
                        //其它则忽略
                        CState.appData.appSystemData.UpdateIgnoreUpgrade(CState.upgradeEntity.verInt);
                    }
                }
            }
            catch (Exception ex)
            {
                WriteLog.Write("SyncServerData.CheckStartTask", ex);
            }
        }

        /// <summary>
        /// 执行升级操作：有直接下载链接就下载安装，否则打开官网
        /// </summary>
        /// <param name="downloadUrl">直接下载链接</param>
        /// <param name="hasDirectDownload">是否有直接下载链接</param>
        private void DoUpgrade(string downloadUrl, bool hasDirectDownload)
        {
            try
            {
                // A direct download returns at once, and any result from then on is handled by
                // DownloadAndInstall's completion handler. Any exception before the download
                // starts, such as a bad URI, falls through to opening the update page.
                if (hasDirectDownload)
                {
                    // 有 .exe 下载地址，直接下载并静默安装
                    DownloadAndInstall(downloadUrl);
                    return;
                }
            }
            catch (Exception ex)
            {
                WriteLog.Write("SyncServerData.DoUpgrade", ex);
                // 下载安装失败则回退到打开官网
            }
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("https://www.notes-vendor.example/更新日志/") { UseShellExecute = true });
        }

        /// <summary>
        /// 下载安装包并静默安装
        /// </summary>
        private void DownloadAndInstall(string downloadUrl)
        {
            // 下载到临时目录
            string tempPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "LorroRix_Upgrade");
            // CreateDirectory also succeeds when the folder already exists, so this check only
            // skips a redundant call.
            if (!System.IO.Directory.Exists(tempPath))
            {
                System.IO.Directory.CreateDirectory(tempPath);
            }

            // The file name comes from the URL path. The .exe check here is case-sensitive, so
            // "SETUP.EXE" is replaced by the default name.
            string fileName = System.IO.Path.GetFileName(new Uri(downloadUrl).AbsolutePath);
            if (string.IsNullOrEmpty(fileName) || !fileName.EndsWith(".exe"))
            {
                fileName = "LorroRix_Setup.exe";
            }
            string tempFile = System.IO.Path.Combine(tempPath, fileName);

            WriteLog.WriteOneDay("版本升级", "开始下载: " + downloadUrl + " -> " + tempFile);

            // 后台下载
            BackgroundWorker bgWorker = new BackgroundWorker();
            // Any failure in the download or the signature check is passed back as e.Result
            // instead of being thrown, so the completion handler can tell the two outcomes apart
            // by type.
            bgWorker.DoWork += (s, e) =>
            {
                try
                {
                    using (var client = new System.Net.WebClient())
                    {
                        client.DownloadFile(downloadUrl, tempFile);
                    }
                    // 未通过 Authenticode 签名校验的安装包不运行，按下载失败处理
                    if (!Helper.WinTrustHelper.IsSignatureTrusted(tempFile))
                    {
                        // The file stays in the temp folder, and the completion handler treats
                        // this like a failed download.
                        throw new System.Security.SecurityException("Installer signature is not trusted: " + tempFile);
                    }
                    e.Result = tempFile;
                }
                catch (Exception ex)
                {
                    e.Result = ex;
                }
            };
            // Every failure path here ends by opening the update page in the default browser.
            bgWorker.RunWorkerCompleted += (s, e) =>
            {
                try
                {
                    var result = e.Result as Exception;
                    if (result != null)
                    {
                        WriteLog.Write("版本升级下载", result);
                        // 下载失败，回退到官网
                        System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("https://www.notes-vendor.example/更新日志/") { UseShellExecute = true });
                        return;
                    }

                    string installerPath = e.Result as string;
                    WriteLog.WriteOneDay("版本升级", "下载完成: " + installerPath);

                    // 静默安装（/quiet /closeapplications）
                    System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(installerPath)
                    {
                        UseShellExecute = true,
                        Arguments = "/quiet /closeapplications"
                    });

                    // 退出应用，让安装程序完成
                    System.Windows.Application.Current.Dispatcher.Invoke(new Action(delegate
                    {
                        // The application shuts down right after the installer starts. The
                        // /closeapplications argument is passed to the installer together with
                        // /quiet.
                        System.Windows.Application.Current.Shutdown();
                    }));
                }
                catch (Exception ex)
                {
                    WriteLog.Write("版本升级安装", ex);
                    System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("https://www.notes-vendor.example/更新日志/") { UseShellExecute = true });
                }
            };
            bgWorker.RunWorkerAsync();
        }

        /// <summary>
        /// 检查更新新版本
        /// </summary>
        public void CheckVersionUpgrade()
        {
            // Returns when upgrade info is already loaded, so a manual check does not fetch it or
            // prompt again, and also when no user is logged in.
            if (CState.upgradeEntity != null)
            {
                return;
            }

            if (CState.loginShare.myUid == CState.UidNull)
            {
                return;
            }

            // A separate worker from backWork, so this check can run while a sync is in progress.
            // GetVersionUpgradeInfo then runs off the UI thread, and CheckStartTask runs in the
            // completion handler.
            BackgroundWorker backGetUpdate = new BackgroundWorker();
            backGetUpdate.DoWork += (s, e) =>
            {
                try
                {
                    GetVersionUpgradeInfo();
                }
                catch (Exception ex)
                {
                    WriteLog.Write("SyncServerData.CheckVersionUpgrade", ex);
                }
            };
            backGetUpdate.RunWorkerCompleted += (s, e) =>
            {
                try
                {
                    CheckStartTask();
                }
                catch (Exception ex)
                {
                    WriteLog.Write("SyncServerData.CheckVersionUpgrade.Complete", ex);
                }
            };
            backGetUpdate.RunWorkerAsync();
        }
        #endregion
    }
}
