/*
 * Drives the app's SchedulerCenter singleton, then inspects its Quartz scheduler, found by name,
 * to see which reminder jobs exist. A reminder is a job in group "remind" keyed by the item's
 * list_id, with one trigger at its local remind date and time. Adding again replaces the job. A
 * past or blank reminder, or a done item, ends with no job. DelScheduleJob removes the job.
 */
using System;
using System.Threading.Tasks;
using LorroRix.Model;
using LorroRix.Scheduler;
using Quartz;
using Quartz.Impl;
using Xunit;

namespace LorroRix.Tests
{
    // Shares the app clock (server-time difference) with CMethodTests.
    [Collection("AppClock")]
    public class SchedulerCenterTests
    {
        /// <summary>
        /// A fresh list_id keeps tests from seeing each other's jobs on the shared scheduler. Date
        /// and time are stored apart, to the minute.
        /// </summary>
        private static ModelList NewItem(DateTime remindAt, string content)
        {
            return new ModelList
            {
                list_id = "Todo" + Guid.NewGuid().ToString("N"),
                content = content,
                remind_date = remindAt.ToString("yyyy-MM-dd"),
                remind_time = remindAt.ToString("HH:mm"),
                list_begin_time = "2026-07-01 09:00:00",
                list_end_time = "2026-07-01 10:00:00",
            };
        }

        /// <summary>
        /// StdSchedulerFactory looks up a scheduler already registered under that name, so this
        /// only succeeds once SchedulerCenter has created it.
        /// </summary>
        private static async Task<IScheduler> GetScheduler()
        {
            // SchedulerCenter's scheduler, found by its name.
            IScheduler scheduler = await new StdSchedulerFactory().GetScheduler("LorroRixRemind");
            Assert.NotNull(scheduler);
            return scheduler;
        }

        [Fact]
        public async Task ReminderIsScheduledAtItsTimeAndASecondAddReplacesIt()
        {
            // Two days ahead at 09:30, so the trigger is in the future whatever the time now.
            DateTime at = DateTime.Now.Date.AddDays(2).AddHours(9).AddMinutes(30);
            ModelList item = NewItem(at, "first");
            SchedulerCenter.Instance.AddScheduleJob(item);
            item.content = "second";
            item.remind_time = "10:15";
            // Same list_id with new content and time. The asserts below expect the second add to
            // leave exactly one job and one trigger, both from the second values.
            SchedulerCenter.Instance.AddScheduleJob(item);

            IScheduler scheduler = await GetScheduler();
            IJobDetail job = await scheduler.GetJobDetail(new JobKey(item.list_id, "remind"));
            Assert.Equal(typeof(ToastNotificationJob), job.JobType);
            Assert.Equal("second", job.JobDataMap.GetString("content"));
            Assert.Equal(item.list_begin_time, job.JobDataMap.GetString("begin_time"));
            Assert.Equal(item.list_end_time, job.JobDataMap.GetString("end_time"));
            var triggers = await scheduler.GetTriggersOfJob(job.Key);
            ITrigger trigger = Assert.Single(triggers);
            // The expected instant is built from a local DateTime, so 10:15 is read as local time
            // on the same date.
            Assert.Equal(new DateTimeOffset(at.Date.AddHours(10).AddMinutes(15)), trigger.StartTimeUtc);

            SchedulerCenter.Instance.DelScheduleJob(item.list_id);
            // After DelScheduleJob the job key no longer resolves.
            Assert.Null(await scheduler.GetJobDetail(new JobKey(item.list_id, "remind")));
        }

        [Fact]
        public async Task PastOrClearedReminderLeavesNoJob()
        {
            ModelList item = NewItem(DateTime.Now.AddDays(1), "soon");
            SchedulerCenter.Instance.AddScheduleJob(item);
            IScheduler scheduler = await GetScheduler();
            Assert.NotNull(await scheduler.GetJobDetail(new JobKey(item.list_id, "remind")));

            // Moved into the past: the old reminder goes and none is added.
            item.remind_date = DateTime.Now.AddDays(-1).ToString("yyyy-MM-dd");
            // Same item moved to yesterday: the job from the first add must be gone.
            SchedulerCenter.Instance.AddScheduleJob(item);
            Assert.Null(await scheduler.GetJobDetail(new JobKey(item.list_id, "remind")));

            ModelList none = NewItem(DateTime.Now.AddDays(1), "no reminder");
            // An empty remind_time means no reminder at all.
            none.remind_time = "";
            SchedulerCenter.Instance.AddScheduleJob(none);
            Assert.Null(await scheduler.GetJobDetail(new JobKey(none.list_id, "remind")));
        }

        [Fact]
        public async Task StoredRemindersAreQueuedForUndoneItemsOnly()
        {
            ModelList undone = NewItem(DateTime.Now.AddDays(1), "undone");
            undone.state = 0;
            ModelList done = NewItem(DateTime.Now.AddDays(1), "done");
            // Queued first while still undone, so a job exists before the stored list marks it
            // done.
            SchedulerCenter.Instance.AddScheduleJob(done);
            // Done on another device: the sync brings it back done.
            done.state = 1;
            SchedulerCenter.Instance.AddStoredScheduleJobs(new[] { undone, done });

            IScheduler scheduler = await GetScheduler();
            Assert.NotNull(await scheduler.GetJobDetail(new JobKey(undone.list_id, "remind")));
            Assert.Null(await scheduler.GetJobDetail(new JobKey(done.list_id, "remind")));
            // Removes the job so it does not stay in the shared scheduler.
            SchedulerCenter.Instance.DelScheduleJob(undone.list_id);
        }
    }
}
