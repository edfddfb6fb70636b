/*
 * Runs two WPF DispatcherTimers for the signed-in session. A once-a-minute check shows a single
 * confirmation dialog when the login has expired, offers to log in again and then stops checking.
 * A 15-minute tick starts a server data sync whenever the login is valid.
 */
using System.Windows.Controls;
using System.Windows.Threading;
using LorroRix.Common;
using LorroRix.View;
using LorroRix.Utils;
using LorroRix.Module;

namespace LorroRix.Module
{
    public class TimerTask
    {
        //监测登录是否过期任务
        private DispatcherTimer timerLoginExpired = new DispatcherTimer();
        //同步服务器数据任务
        private DispatcherTimer timeSyncData = new DispatcherTimer();
        //监测登录任务是否在有效，防止弹出多个
        private bool isTimerLoginExpiredValid = true;

        /// <summary>
        /// 初始化任务
        /// </summary>
        public void InitTimerTask()
        {
            timerLoginExpired.Interval = new System.TimeSpan(0, 1, 0);
            timerLoginExpired.Tick += new System.EventHandler(TimerLoginExpired_Tick);
            timerLoginExpired.Start();

            timeSyncData.Interval = System.TimeSpan.FromMinutes(15);
            timeSyncData.Tick += new System.EventHandler(TimerSyncData_Tick);
            timeSyncData.Start();
        }

        /// <summary>
        /// 登录状态提示
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TimerLoginExpired_Tick(object sender, System.EventArgs e)
        {
            // The flag is cleared before ShowDialog because a modal dialog keeps the dispatcher
            // pumping, so the timer can tick again while the dialog is open. The flag is never set
            // back, so the dialog appears at most once per TimerTask, and the timer stops after
            // the dialog closes whatever the answer.
            if (isTimerLoginExpiredValid && CState.loginShare.myUid > 0 && CState.loginShare.isExpire)
            {
                isTimerLoginExpiredValid = false;
                WinMessage win = new WinMessage();
                win.ShowMessage(null, ResourceUtils.GetResource("LoginExpiredMsg"), ResourceUtils.GetResource("ButtonConfirmText"));
                bool? result = win.ShowDialog();
                if (result != null && (bool)result)
                {
                    LoginSystem.LoginUser();
                }
                timerLoginExpired.Stop();
            }
        }

        /// <summary>
        /// 同步服务器数据
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TimerSyncData_Tick(object sender, System.EventArgs e)
        {
            if (CState.loginShare.IsValid())
            {
                CState.syncServerData.StartSyncData(true, false);
            }
        }
    }
}
