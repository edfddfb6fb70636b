/*
 * Owns the notification-area icon. InitTray creates it with resource texts and picks the normal or
 * new-version icon. The click handler opens the login or settings window through
 * CState.windowControl. SetNewVersion and SetDataSync swap the icon and do nothing before
 * InitTray. RefreshTray and CloseTray use the icon directly, so InitTray must run first.
 */
using System.Windows.Forms;
using LorroRix.Common;
using LorroRix.Properties;
using LorroRix.Utils;

namespace LorroRix.Module
{
    public class Tray
    {
        private NotifyIcon notifyIcon = null;
        public bool IsOpenSetting = false;

        public void InitTray()
        {
            notifyIcon = new NotifyIcon();
            notifyIcon.BalloonTipText = ResourceUtils.GetResource("BalloonTipText");
            notifyIcon.Text = ResourceUtils.GetResource("ExeName");
            notifyIcon.Icon = Resources.Noteicon;
            if (CState.hasNewVersion)
            {
                notifyIcon.Icon = Resources.NoteiconNew;
            }
            // The icon only appears once Visible is set, after the icon and texts are ready.
            notifyIcon.Visible = true;
            notifyIcon.MouseClick += NotifyIcon_MouseClick;
        }

        public void RefreshTray()
        {
            notifyIcon.BalloonTipText = ResourceUtils.GetResource("BalloonTipText");
            notifyIcon.Text = ResourceUtils.GetResource("ExeName");
        }

        public void CloseTray()
        {
            notifyIcon.Visible = false;
            // Visible is cleared before Dispose so the icon leaves the notification area.
            notifyIcon.Dispose();
        }

        private void NotifyIcon_MouseClick(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                // Clicks for which DoubleClickUtils.IsDoubleClick returns false are ignored.
                if (!DoubleClickUtils.IsDoubleClick())
                    return;

                if (CState.loginShare.IsValid())
                {
                    // Net effect when logged in: the settings window is shown unless the main view
                    // and the settings window are both already showing.
                    if (CState.windowControl.IsShowWinView())
                    {
                        if (CState.windowControl.IsShowAppSetting()) return;    //如果任务主界面和设置界面都显示则返回
                        CState.windowControl.ShowAppSetting();                  //如果任务主界面显示 则显示设置界面
                    }
                    else
                    {
                        CState.windowControl.ShowAppSetting();      //如果任务主界面不显示 则显示设置界面
                    }
                }
                else
                {
                    CState.windowControl.ShowLogin();      //如果未登陆 则显示登录界面
                }
            }
            else if (e.Button == MouseButtons.Right)
            {
                // The right button runs the same steps as the left; other buttons fall through
                // with no action.
                if (!DoubleClickUtils.IsDoubleClick())
                    return;

                if (CState.loginShare.IsValid())
                {
                    if (CState.windowControl.IsShowWinView())
                    {
                        if (CState.windowControl.IsShowAppSetting()) return;    //如果任务主界面和设置界面都显示则返回
                        CState.windowControl.ShowAppSetting();                  //如果任务主界面显示 则显示设置界面
                    }
                    else
                    {
                        CState.windowControl.ShowAppSetting();      //如果任务主界面不显示 则显示设置界面
                    }
                }
                else
                {
                    CState.windowControl.ShowLogin();      //如果未登陆 则显示登录界面
                }
            }
        }

        public void SetNewVersion(bool yesNo)
        {
            if (notifyIcon != null)
            {
                if (yesNo)
                {
                    // Uses the argument directly and leaves CState.hasNewVersion unchanged.
                    notifyIcon.Icon = Resources.NoteiconNew;
                }
                else
                {
                    notifyIcon.Icon = Resources.Noteicon;
                }
            }
        }

        public void SetDataSync(bool yesNo)
        {
            if (notifyIcon != null)
            {
                if (yesNo)
                {
                    // The sync icon replaces whichever icon was showing while a sync is flagged.
                    notifyIcon.Icon = Resources.NoteSync;
                }
                else
                {
                    // When the sync ends, the icon follows CState.hasNewVersion, not the last
                    // argument passed to SetNewVersion.
                    if (CState.hasNewVersion)
                    {
                        notifyIcon.Icon = Resources.NoteiconNew;
                    }
                    else
                    {
                        notifyIcon.Icon = Resources.Noteicon;
                    }
                }
            }
        }

        public void SetIsOpenSetting()
        {
            // Only clears the flag to false; it touches no window or icon.
            IsOpenSetting = false;
        }
    }  
}
