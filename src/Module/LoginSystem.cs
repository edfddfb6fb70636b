/*
 * Signs the user out and opens the login window when needed. ExitUser asks for confirmation. On
 * Yes it ends the login, deletes the stored user info, releases the shared memory mapping and
 * closes all plugins and both fixed boards. It then resets CState.FixBoard and releases every
 * hotkey. LogoutUser does the same without asking and also clears the account's local data.
 * LoginUser opens the login window only when the current login is not valid.
 */
using System.Collections.Generic;
using LorroRix.Common;
using LorroRix.Local;
using LorroRix.Utils;
using LorroRix.View;

namespace LorroRix.Module
{
    /// <summary>
    /// 账户管理
    /// </summary>
    public class LoginSystem
    {
        public static void LoginUser()
        {
            if (!CState.loginShare.IsValid())
            {
                CState.windowControl.ShowLogin();
            }
        }

        public static void ExitUser()
        {
            WinMessage winMessage = new WinMessage();
            winMessage.ShowMessage(ResourceUtils.GetResource("ExitLoginTip"), ResourceUtils.GetResource("LoginExitMsg"), ResourceUtils.GetResource("ButtonCancelText"), ResourceUtils.GetResource("ButtonExitLoginText"));
            //带有Yes按钮的窗口
            bool? f = winMessage.ShowDialog();
            // A cancelled or closed dialog gives false or null, and either one leaves the account
            // signed in.
            if (f.HasValue && f.Value == true)
            {//推出账号
                CState.loginShare.ExitLogin();
                LocalDb db = new LocalDb();
                db.TUserInfo.DeleteUserInfo();
                MemoryWriter.ClearMemoryMappedFile();
                CloseAllPlugins();
                RefreshMemoryData();
                CState.hotKeyTask.LogoutHotKey();
            }
        }

        public static void LogoutUser()
        {
            // The uid is read before ExitLogin so that ClearUserData receives the id of the
            // account being signed out.
            long uid = CState.loginShare.myUid;
            CState.loginShare.ExitLogin();
            //删除本地账号的登录信息
            LocalDb db = new LocalDb();
            db.TUserInfo.DeleteUserInfo();

            MemoryWriter.ClearMemoryMappedFile();
            CloseAllPlugins();

            db.ClearUserData(uid);

            RefreshMemoryData();
            CState.hotKeyTask.LogoutHotKey();
        }

        private static void CloseAllPlugins()
        {
            foreach (var item in CState.windowControl.dicPlugin)
            {
                item.Value.RemoveMask();
                item.Value.Close();
            }
            // The dictionary is cleared after the loop, because removing entries while enumerating
            // it would throw.
            CState.windowControl.dicPlugin.Clear();
            CState.windowControl.CloseWinWeather();
            CState.windowControl.CloseWinCalenderBoard();
        }

        private static void RefreshMemoryData()
        {
            CState.FixBoard = new Dictionary<string, string> { { "日历视图看板", null }, { "桌面天气看板", null }, { "日程清单", null }, { "日期倒数清单", null } };
        }
    }
}
