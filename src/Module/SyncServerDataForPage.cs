/*
 * Throttles on-demand server syncs for four app pages: list, note, schedule and calendar. Each
 * public method skips the sync when the login is invalid or the shared background sync worker is
 * busy. It runs the page's sync immediately on its first call, and afterwards only once at least
 * timeMinuteSpan minutes have passed since that page's last attempt. Each page keeps its own
 * timestamp, so syncing one page does not delay another. BeginPageSync and EndPageSync bracket
 * every sync to toggle the main window's syncing indicator.
 */
using System;
using LorroRix.Common;

namespace LorroRix.Module
{
    /// <summary>
    /// App版本，页面数据的按需同步
    /// </summary>
    public class SyncServerDataForPage
    {
        /// <summary>
        /// 同步时间
        /// </summary>
        DateTime? SyncTimeForList = null;

        /// <summary>
        /// Like SyncTimeForList, each of these holds the time of that page's last sync attempt and
        /// is null until the first one.
        /// </summary>
        DateTime? SyncTimeForNote = null;

        DateTime? SyncTimeForCalendar = null;

        DateTime? SyncTimeForSchedule = null;

        /// <summary>
        /// 同步的时间间隔（分钟）
        /// </summary>
        int timeMinuteSpan = 3;

        /// <summary>
        /// Created once when the type is first used; GetInstance hands back this same object, so
        /// the four timestamps are shared by every caller.
        /// </summary>
        private static SyncServerDataForPage serverDataForPage = new SyncServerDataForPage();
        public static SyncServerDataForPage GetInstance()
        {
            return SyncServerDataForPage.serverDataForPage;
        }

        /// <summary>
        /// 数据线程忙碌，则不允许执行按需同步（需要排除初始化线程）
        /// </summary>
        public void SyncDataByList()
        {
            //非登录状态则不进行同步
            if (!CState.loginShare.IsValid())
            {
                return;
            }
            try
            {
                // A running background sync takes precedence, so this page sync is skipped and its
                // timestamp is left unchanged.
                if (CState.syncServerData.backWork.IsBusy)
                {
                    return;
                }
                // First request since start-up: sync at once with no interval check.
                if (SyncTimeForList == null)
                {
                    // The time is stored before the sync runs, so an attempt that throws still
                    // counts and blocks retries for the next interval.
                    SyncTimeForList = CMethod.GetDateTimeNow();

                    this.BeginPageSync();
                    CState.asyncApp.AysncDataByList();
                    this.EndPageSync();
                    return;
                }

                if (SyncTimeForList != null && SyncTimeForList.HasValue)
                {
                    // Example with a 3-minute span: last attempt at 10:00, a call at 10:02 gives 2
                    // < 3 and returns, while a call at 10:03 gives 3 and syncs.
                    if ((CMethod.GetDateTimeNow() - SyncTimeForList.Value).TotalMinutes < timeMinuteSpan)
                        return;

                    SyncTimeForList = CMethod.GetDateTimeNow();

                    this.BeginPageSync();
                    CState.asyncApp.AysncDataByList();
                    this.EndPageSync();
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Same flow as SyncDataByList, using SyncTimeForNote and the note sync.
        /// </summary>
        public void SyncDataByNote()
        {
            //非登录状态则不进行同步
            if (!CState.loginShare.IsValid())
            {
                return;
            }

            try
            {
                if (CState.syncServerData.backWork.IsBusy) return;
                if (SyncTimeForNote == null)
                {
                    SyncTimeForNote = CMethod.GetDateTimeNow();

                    this.BeginPageSync();
                    CState.asyncApp.AysncDataByNote();
                    this.EndPageSync();
                    return;
                }

                if (SyncTimeForNote != null && SyncTimeForNote.HasValue)
                {
                    if ((CMethod.GetDateTimeNow() - SyncTimeForNote.Value).TotalMinutes < timeMinuteSpan)
                        return;

                    SyncTimeForNote = CMethod.GetDateTimeNow();

                    this.BeginPageSync();
                    CState.asyncApp.AysncDataByNote();
                    this.EndPageSync();
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Same flow as SyncDataByList, using SyncTimeForSchedule and the schedule sync.
        /// </summary>
        public void SyncDataBySchedule()
        {
            //非登录状态则不进行同步
            if (!CState.loginShare.IsValid())
            {
                return;
            }

            try
            {
                if (CState.syncServerData.backWork.IsBusy) return;
                if (SyncTimeForSchedule == null)
                {
                    SyncTimeForSchedule = CMethod.GetDateTimeNow();

                    this.BeginPageSync();
                    CState.asyncApp.AysncDataBySchedule();
                    this.EndPageSync();
                    return;
                }

                if (SyncTimeForSchedule != null && SyncTimeForSchedule.HasValue)
                {
                    if ((CMethod.GetDateTimeNow() - SyncTimeForSchedule.Value).TotalMinutes < timeMinuteSpan)
                        return;

                    SyncTimeForSchedule = CMethod.GetDateTimeNow();

                    this.BeginPageSync();
                    CState.asyncApp.AysncDataBySchedule();
                    this.EndPageSync();
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Same flow as SyncDataByList, using SyncTimeForCalendar and the calendar sync.
        /// </summary>
        public void SyncDataByCalendar()
        {
            //非登录状态则不进行同步
            if (!CState.loginShare.IsValid())
            {
                return;
            }

            try
            {
                if (CState.syncServerData.backWork.IsBusy) return;
                if (SyncTimeForCalendar == null)
                {
                    SyncTimeForCalendar = CMethod.GetDateTimeNow();

                    this.BeginPageSync();
                    CState.asyncApp.AysncDataByCalendar();
                    this.EndPageSync();
                    return;
                }

                if (SyncTimeForCalendar != null && SyncTimeForCalendar.HasValue)
                {
                    if ((CMethod.GetDateTimeNow() - SyncTimeForCalendar.Value).TotalMinutes < timeMinuteSpan)
                        return;

                    SyncTimeForCalendar = CMethod.GetDateTimeNow();

                    this.BeginPageSync();
                    CState.asyncApp.AysncDataByCalendar();
                    this.EndPageSync();
                }
            }
            catch
            {
            }
        }


        /// <summary>
        /// 异步开始
        /// </summary>
        private void BeginPageSync()
        {
            // Turns the main window's syncing indicator on before the page sync call.
            CState.windowControl.mainWindow.SetDataSyncOrNot(true);
        }

        /// <summary>
        /// 异步结束
        /// </summary>
        private void EndPageSync()
        {
            // If a background sync is running by now, the indicator stays on for it instead of
            // being turned off here.
            if (!CState.syncServerData.backWork.IsBusy)
            {
                CState.windowControl.mainWindow.SetDataSyncOrNot(false);
            }
        }
    }
}
