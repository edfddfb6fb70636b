using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using Quartz;
using Quartz.Impl;
using LorroRix.Common;
using LorroRix.Model;
using LorroRix.Module;

namespace LorroRix.Scheduler
{
    /// <summary>
    /// The app's one Quartz scheduler: a reminder toast (ToastNotificationJob) per to-do, at its
    /// remind time. Jobs are keyed by list_id, so adding an item again replaces its reminder.
    /// </summary>
    public class SchedulerCenter
    {
        private static readonly Lazy<SchedulerCenter> instance = new Lazy<SchedulerCenter>(() => new SchedulerCenter());
        public static SchedulerCenter Instance
        {
            get { return instance.Value; }
        }

        private const string Group = "remind";
        private readonly IScheduler scheduler;

        private SchedulerCenter()
        {
            NameValueCollection props = new NameValueCollection
            {
                { "quartz.scheduler.instanceName", "LorroRixRemind" },
                { "quartz.threadPool.maxConcurrency", "2" },
            };
            scheduler = new StdSchedulerFactory(props).GetScheduler().GetAwaiter().GetResult();
        }

        /// <summary>
        /// Starts firing the jobs; jobs added before the start wait for it.
        /// </summary>
        public void StartSchedule()
        {
            try
            {
                if (!scheduler.IsStarted)
                {
                    scheduler.Start().GetAwaiter().GetResult();
                }
            }
            catch (Exception ex)
            {
                WriteLog.Write("SchedulerCenter.StartSchedule", ex);
            }
        }

        /// <summary>
        /// Schedules the reminder of item at item.remind, replacing the one it had. An item whose
        /// reminder is missing or already past gets none (and loses the one it had).
        /// </summary>
        public void AddScheduleJob(ModelList item)
        {
            if (item == null || string.IsNullOrEmpty(item.list_id))
            {
                return;
            }
            try
            {
                JobKey jobKey = new JobKey(item.list_id, Group);
                DateTime? remind = item.remind;
                if (!remind.HasValue || remind.Value <= CMethod.GetDateTimeNow())
                {
                    scheduler.DeleteJob(jobKey).GetAwaiter().GetResult();
                    return;
                }
                IJobDetail job = JobBuilder.Create<ToastNotificationJob>()
                    .WithIdentity(jobKey)
                    .UsingJobData("content", item.content ?? string.Empty)
                    .UsingJobData("begin_time", item.list_begin_time ?? string.Empty)
                    .UsingJobData("end_time", item.list_end_time ?? string.Empty)
                    .Build();
                // The remind time is on the app's clock (server-corrected by whole seconds); the
                // trigger runs on the machine's clock.
                TimeSpan skew = TimeSpan.FromSeconds(Math.Round((CMethod.GetDateTimeNow() - DateTime.Now).TotalSeconds));
                DateTime fireAt = remind.Value - skew;
                ITrigger trigger = TriggerBuilder.Create()
                    .WithIdentity(item.list_id, Group)
                    .StartAt(new DateTimeOffset(DateTime.SpecifyKind(fireAt, DateTimeKind.Local)))
                    .WithSimpleSchedule(x => x.WithMisfireHandlingInstructionFireNow())
                    .Build();
                scheduler.ScheduleJob(job, new[] { trigger }, true).GetAwaiter().GetResult();
            }
            catch (Exception ex)
            {
                WriteLog.Write("SchedulerCenter.AddScheduleJob", ex);
            }
        }

        /// <summary>
        /// Queues the stored reminders of the undone items (Quartz keeps its jobs only in memory) and
        /// drops those of done items: at start and after a sync. AddScheduleJob keeps only those still ahead.
        /// </summary>
        public void AddStoredScheduleJobs(IEnumerable<ModelList> items)
        {
            foreach (ModelList item in items)
            {
                if (item.state == (int)Cenums.TodoListState.UnCollected)
                {
                    AddScheduleJob(item);
                }
                else
                {
                    // Done here or on another device: its reminder no longer fires.
                    DelScheduleJob(item.list_id);
                }
            }
        }

        /// <summary>
        /// Drops the reminder of the to-do with this list_id, if it has one.
        /// </summary>
        public void DelScheduleJob(string listId)
        {
            if (string.IsNullOrEmpty(listId))
            {
                return;
            }
            try
            {
                scheduler.DeleteJob(new JobKey(listId, Group)).GetAwaiter().GetResult();
            }
            catch (Exception ex)
            {
                WriteLog.Write("SchedulerCenter.DelScheduleJob", ex);
            }
        }
    }
}
