/*
 * Loads local data after login, opens the plugin and fixed-board windows, and applies the start-up
 * settings. When listBingObsBoard and the normal plugin list are both empty, Init raises
 * CState.isWaitingForSyncInit and builds no windows. Otherwise it opens them at once; both paths
 * then apply auto-run and auto-dock and start server sync. InitAfterSync reloads data and builds
 * the windows, and InitByNewUser does the same for a new account without starting sync.
 */
using System;
using System.Linq;
using System.Net.NetworkInformation;
using Newtonsoft.Json;
using LorroRix.Common;
using LorroRix.Local;
using LorroRix.Model;
using LorroRix.Operation;
using LorroRix.Utils;
using LorroRix.View;

namespace LorroRix.Module
{
    public class AppDataInit
    {
        LocalDb localDb = new LocalDb();       

        public void Init(bool IsFirstLogin)
        {
            try
            {
                CState.appData.LoadLocalData(IsFirstLogin);

                // With both lists empty there is nothing local to show, so only the wait flag, the
                // start-up settings and sync are applied.
                if (CState.appData.listBingObsBoard.Count <= 0 && CState.appData.appPluginData.GetNormalPlugin().Count <= 0)
                {
                    CState.isWaitingForSyncInit = true;
                    SetAutoRun();
                    SetAutoDock();
                    CState.syncServerData.StartSyncData(false, IsFirstLogin);
                }
                else
                {
                    CState.isWaitingForSyncInit = false;
                    InitPlugins();
                    InitFixBoards();
                    SetAutoRun();
                    SetAutoDock();
                    CState.syncServerData.StartSyncData(false, IsFirstLogin);
                }
            }
            catch (Exception e)
            {
                WriteLog.Write("AppDataInit.Init", e);
            }
        }

        void InitPlugins()
        {
            // Cleared first so the Add below does not throw on ids left from an earlier call, e.g.
            // Init followed by InitAfterSync.
            CState.windowControl.dicPlugin.Clear();
            // Defaults are created only while the one-time flag is 0 and no normal plugin exists.
            // The flag is set to 1 right after, so removing every plugin later does not bring the
            // defaults back.
            if (CState.appData.appSystemData.systemSetting.pluginInited == 0 && CState.appData.appPluginData.GetNormalPlugin().Count == 0)
            {
                CState.appData.appPluginData.CreateDefaultPlugin();
            }
            CState.appData.appSystemData.UpdatePluginInited(1);
            foreach(ModelPlugin plugin in CState.appData.appPluginData.GetNormalPlugin())
            {
                // Per-plugin guard: a window that fails is logged with its pluginId, and the loop
                // goes on to the next plugin.
                try
                {
                    WinPlugin pluginwindows = new WinPlugin(plugin);
                    pluginwindows.Show();
                    pluginwindows.Activate();

                    // The window is registered under its id before ChangePluginWinMode, which is
                    // given only that id.
                    CState.windowControl.dicPlugin.Add(plugin.pluginId, pluginwindows);
                    CState.windowControl.ChangePluginWinMode(plugin.pluginId);

                    pluginwindows.ShowUnMemberMask();
                }
                catch (Exception e)
                {
                    WriteLog.Write("InitPlugins["+plugin.pluginId+"]", e);
                }
            }
        }

        void InitFixBoards()
        {
            // Weather and calendar use separate try blocks, so a failure in one still lets the
            // other open. A board opens only when its stored state is exactly 1.
            try
            {
                var weatherState = CState.appData.appFixBoard.GetFixBoardState(CString.weather);
                if (weatherState == 1)
                {
                    CState.windowControl.ShowWinWeather(-1, -1);
                }
            }
            catch (Exception e)
            {
                WriteLog.Write("InitFixBoards[Weather]", e);
            }

            try
            {
                var calendarState = CState.appData.appFixBoard.GetFixBoardState(CString.calender);
                if (calendarState == 1)
                {
                    CState.windowControl.ShowWinCalenderBoard(-1, -1);
                }
            }
            catch (Exception e)
            {
                WriteLog.Write("InitFixBoards[Calendar]", e);
            }
        }

        public void InitAfterSync()
        {
            // Unlike Init, this method has no try/catch, so exceptions reach the caller. Plan
            // tasks are rebuilt before the windows are built.
            CState.appData.LoadLocalData(false);
            CState.appData.appPlanData.CreatePlanTask();//update plantask calendar
            InitPlugins();
            InitFixBoards();            
        }

        public void InitByNewUser()
        {
            try
            {
                // Same window setup as Init's normal path, but data comes from
                // LoadLocalDataByNewUser and no server sync is started.
                CState.appData.LoadLocalDataByNewUser();
                InitPlugins();
                InitFixBoards();
                SetAutoRun();
                SetAutoDock();
            }
            catch (Exception e)
            {
                WriteLog.Write("AppDataInit.InitByNewUser", e);
            }
        }

        void SetAutoRun()
        {
            // A stored 255 is persisted as 1 and auto-start is enabled, so the next run takes the
            // else branch. Any other value enables it only when it equals 1; for example, 0
            // removes the start-up shortcut.
            var autorun = CState.appData.appSystemData.systemSetting.autoRun;
            if (autorun == 255)
            {
                CState.appData.appSystemData.UpdateAutoRun(1);
                CState.autoRunTask.SetMeAutoStart(true);
            }
            else
            {
                CState.autoRunTask.SetMeAutoStart(autorun == 1);
            }

        }

        void SetAutoDock()
        {
            // Same 255-to-1 rule as SetAutoRun, applied to docking.
            var autoDock = CState.appData.appSystemData.systemSetting.autoDock;
            if (autoDock == 255)
            {
                CState.appData.appSystemData.UpdateAutoDock(1);
                DockingManager.EnableAutoDock(true);
            }
            else
            {
                DockingManager.EnableAutoDock(autoDock == 1);
            }
        }

        void ShowWinActivity()
        {
            // Shown at most once: the record is marked complete before the window opens, so a
            // failure while opening does not bring it back.
            if (localDb.TRecord.GetShowActivity() == 0)
            {
                localDb.TRecord.CompleteShowActivity();

                string url = "https://activity.example/?param=";
                // uid and token are serialized to JSON, encrypted with AesUtils, then escaped with
                // EscapeDataString so the cipher text fits in the query string.
                string json = JsonConvert.SerializeObject(new ModelActivity
                {
                    uid = CState.loginShare.myUid,
                    token = CState.loginShare.token
                });
                string key = AesUtils.Encrypt(json);
                WinActivity winActivity = new WinActivity(url + System.Uri.EscapeDataString(key));
                winActivity.Show();
            }
        }
    }
}
