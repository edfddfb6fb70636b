/*
 * Queues reminders for third-party calendar data with SchedulerCenter. A 5-second DispatcherTimer
 * runs a late-evening pass that queues the next day's reminders, and AddNowNotification queues
 * today's remaining ones at once. Both passes pull reminder rows from ThirdProgramme and
 * ThirdEvents. The timed pass and AddNowNotification run only for a valid login with mVipDays
 * above 0.
 */
using Ical.Net;
using Ical.Net.DataTypes;
using LorroRix.Common;
using LorroRix.Model;
using LorroRix.Scheduler;
using LorroRix.Utils;
using System;
using System.Collections.Generic;
using LorroRix.View;
using System.Windows.Threading;

namespace LorroRix.Module
{
    /// <summary>
    /// 添加第三方通知任务
    /// </summary>
    public class ThirdNotificationTask
    {
        private DispatcherTimer thirdNotifiTask = new DispatcherTimer();

        /// <summary>
        /// 初始化任务
        /// </summary>
        public void InitTimerTask()
        {
            thirdNotifiTask.Interval = new TimeSpan(0, 0, 5);
            // Calling InitTimerTask again adds a second Tick handler to the same timer.
            thirdNotifiTask.Tick += new EventHandler(TimerThirdNotification_Tick);
            thirdNotifiTask.Start();
        }

        /// <summary>
        /// 定时添加第三方数据的提醒
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TimerThirdNotification_Tick(object sender, EventArgs e)
        {
            if (CState.loginShare.IsValid() && CState.loginShare.mVipDays > 0)
            {
                var now = CMethod.GetDateTimeNow();
                // With a 5-second interval this holds on every tick from 23:50:00 to 23:59:59, so
                // AddNotification runs repeatedly in that window, each time with the same next-day
                // reminders.
                if (now.Hour == 23 && now.Minute >= 50 && now.Minute <= 59)
                {
                    AddNotification();
                }
            }
        }

        /// <summary>
        /// 添加第三方数据的提醒
        /// </summary>
        public void AddNotification()
        {
            // Collects tomorrow's reminders (GetRemindList with isNow false) from both sources and
            // hands each one to AddScheduleJob without comparing it to the current time.
            var programme = new ThirdProgramme();
            var programmeList = programme.GetRemindList();

            var events = new ThirdEvents();
            programmeList.AddRange(events.GetRemindList());

            if (programmeList != null && programmeList.Count > 0)
            {
                var schedulerCenter = SchedulerCenter.Instance;
                foreach (var model in programmeList)
                {
                    schedulerCenter.AddScheduleJob(model);
                }
            }
        }

        /// <summary>
        /// 添加第三方数据的提醒
        /// </summary>
        public void AddNowNotification()
        {
            if (CState.loginShare.IsValid() && CState.loginShare.mVipDays > 0)
            {
                var now = CMethod.GetDateTimeNow();

                var programme = new ThirdProgramme();
                var programmeList = programme.GetRemindList(true);

                var events = new ThirdEvents();
                programmeList.AddRange(events.GetRemindList(true));

                // Inside the late-evening window, tomorrow's reminders are added as well, but only
                // from ThirdProgramme.
                if (now.Hour == 23 && now.Minute >= 50 && now.Minute <= 59)
                {
                    programmeList.AddRange(programme.GetRemindList());
                }

                var schedulerCenter = SchedulerCenter.Instance;
                foreach (var model in programmeList)
                {
                    // Reminders with no remind value, or whose time has already passed, are not
                    // scheduled.
                    if (model.remind != null)
                    {
                        if (model.remind > now)
                        {
                            schedulerCenter.AddScheduleJob(model);
                        }
                    }
                }
            }
        }
    }
}
