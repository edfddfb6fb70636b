/*
 * Turns the third-party events in CState.appData.listBingObsEvents into three shapes. The first is
 * ModelList rows for a date range, where each recurring event is expanded into one row per
 * occurrence. The second is SchedulerModel items that carry the recurrence rule unexpanded, and
 * the third is reminder rows for a single day. Recurrences come from Ical.Net: GetRuleTimes wraps
 * an event's freq rule and begin_time in a temporary CalendarEvent and asks it for occurrence
 * start times. Each expanded copy keeps the original's duration and reminder offset by adding them
 * to the occurrence time. The class holds no state of its own, and every call reads the shared
 * event list afresh.
 */
using Ical.Net;
using Ical.Net.DataTypes;
using Ical.Net.CalendarComponents;
using LorroRix.Common;
using LorroRix.Model;
using LorroRix.Scheduler;
using LorroRix.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using LorroRix.View;
using LorroRix.Module;

namespace LorroRix.Module
{
    public class ThirdEvents
    {
        /// <summary>
        /// Builds the full expanded list and returns its length, so the count includes recurrence
        /// copies and matches what GetThirdEventList(start, end) returns; an empty event list
        /// returns 0 without any expansion.
        /// </summary>
        public int GetThirdEventCount(DateTime start, DateTime end)
        {
            int result = 0;

            List<ModelEvents> selectList =  CState.appData.listBingObsEvents.ToList();
            if (selectList == null || selectList.Count == 0)
            {
                return result;
            }

            var lst = GetThirdEventList(start, end);
            result = lst.Count;

            return result;
        }

        /// <summary>
        /// Returns one row for the event itself when begin_time lies in [start, end], inclusive at
        /// both ends, plus one row per rule occurrence in that range; the event row and its copies
        /// share the same list_id.
        /// </summary>
        public List<ModelList> GetThirdEventList(DateTime start, DateTime end)
        {
            List<ModelList> result = new List<ModelList>();

            ModelEvents[] selectArray = CState.appData.listBingObsEvents.ToArray();
            if (selectArray == null || selectArray.Length == 0)
            {
                return result;
            }

            // begin_time is cast to DateTime below, so an event without it throws here; an event
            // without end_time repeats with a zero-length duration.
            foreach(ModelEvents events in selectArray)
            {
                if(events.begin_time >= start && events.begin_time <= end)
                {
                    result.Add(GetModelListBySelf(events));
                }

                var occurrenceDateTimes = GetRuleTimes(events.freq, (DateTime)events.begin_time, start, end);
                if (occurrenceDateTimes.Count > 0)
                {
                    // Duration and reminder offset are measured from begin_time once per event and
                    // reapplied to every occurrence; for example begin 09:00, end 10:00 and remind
                    // 08:45 give ts = 1 hour and remindTs = -15 minutes, so an occurrence at 09:00
                    // the next day ends at 10:00 and reminds at 08:45 that day.
                    TimeSpan ts = (events.end_time ?? (DateTime)events.begin_time).Subtract((DateTime)events.begin_time);
                    TimeSpan? remindTs = null;
                    if (events.remind != null)
                    {
                        if(events.remind != null)
                        {
                            remindTs = ((DateTime)events.remind).Subtract((DateTime)events.begin_time);
                        }
                    }
                    // index starts at 2 and rises only for copies that are actually added.
                    int index = 2;
                    foreach (DateTime dateTime in occurrenceDateTimes)
                    {
                        // The occurrence set includes the start itself when it falls in the range;
                        // that one is the event row added above, so it is skipped here to avoid a
                        // second row at the same time.
                        if (dateTime != (DateTime)events.begin_time)
                        {
                            result.Add(GetModelListByRule(events, dateTime, ts, remindTs, index));
                            index++;
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Copies the stored date and time strings unchanged, so this row shows the original times;
        /// state is set to 0 and IsThird marks the row as third-party.
        /// </summary>
        private ModelList GetModelListBySelf(ModelEvents events)
        {
            return new ModelList()
            {
                list_id = events.list_id,
                content = events.content,
                list_all_day = events.list_all_day.ToString(),
                target_date = events.target_date,
                remind_date = events.remind_date,
                remind_time = events.remind_time,
                list_begin_time = events.list_begin_time,
                list_end_time = events.list_end_time,
                describe = events.describe,
                position = events.position,
                state = 0,
                IsThird = true
            };
        }

        /// <summary>
        /// Builds the row for one occurrence: begin and end are formatted from ruleTime and
        /// ruleTime + ts, target_date is replaced with the occurrence date only when the source had
        /// one, and the reminder date and time are moved by remindTs only when the source had both
        /// remind_date and remind_time and an offset was computed; otherwise those fields stay
        /// unset.
        /// </summary>
        private ModelList GetModelListByRule(ModelEvents events, DateTime ruleTime, TimeSpan ts, TimeSpan? remindTs, int index)
        {
            ModelList model = new ModelList();

            model.list_id = events.list_id;
            model.content = events.content;
            model.list_all_day = events.list_all_day.ToString();
            if (!string.IsNullOrWhiteSpace(events.target_date))
            {
                model.target_date = ruleTime.ToString("yyyy-MM-dd");
            }

            if (!string.IsNullOrWhiteSpace(events.remind_date) && !string.IsNullOrWhiteSpace(events.remind_time)
                && remindTs != null && remindTs.HasValue)
            {
                model.remind_date = ruleTime.Add(remindTs.Value).ToString("yyyy-MM-dd");
                model.remind_time = ruleTime.Add(remindTs.Value).ToString("HH:mm:ss");
            }

            model.list_begin_time = ruleTime.ToString("yyyy-MM-dd HH:mm:ss");
            model.list_end_time = ruleTime.Add(ts).ToString("yyyy-MM-dd HH:mm:ss");
            model.describe = events.describe;
            model.position = events.position;
            model.state = 0;
            model.IsThird = true;

            return model;
        }

        /// <summary>
        /// A null or blank rule returns an empty list, so an event without freq yields only its own
        /// row; otherwise only each occurrence's start time is kept.
        /// </summary>
        private List<DateTime> GetRuleTimes(string rule, DateTime begin, DateTime start, DateTime end)
        {
            List<DateTime> result = new List<DateTime>();

            if (string.IsNullOrWhiteSpace(rule))
            {
                return result;
            }

            var calEvent = new CalendarEvent();
            var pattern = new RecurrencePattern(rule);

            calEvent.RecurrenceRules.Add(pattern);
            // The rule counts its repetitions from this start, so the occurrences keep the event's
            // own time of day.
            calEvent.Start = DateTimeUtils.ToCalDateTime(begin);

            // 获取时间范围内的重复事件
            var occurrences = calEvent.GetOccurrences(start, end);
            foreach (var occurrence in occurrences)
            {
                DateTime d = occurrence.Period.StartTime.Value;
                result.Add(d);
            }

            return result;
        }


        /// <summary>
        /// Produces exactly one SchedulerModel per event with no expansion; instead of copies, the
        /// recurrence rule is attached to each model.
        /// </summary>
        public List<SchedulerModel> GetThirdEventList(Brush mFontColor)
        {
            List<SchedulerModel> result = new List<SchedulerModel>();

            ModelEvents[] selectArray = CState.appData.listBingObsEvents.ToArray();
            if (selectArray == null || selectArray.Length == 0)
            {
                return result;
            }

            foreach (ModelEvents events in selectArray)
            {
                result.Add(GetSchedulerModelFromThird(events, mFontColor));
            }

            return result;
        }

        /// <summary>
        /// From uses begin_time.Value, so a null begin_time throws; To falls back to begin_time
        /// when end_time is missing, giving a zero-length item. The computed colour is only a
        /// default that a non-empty event_color replaces, and IsAllDay is true only for the exact
        /// string "1".
        /// </summary>
        private SchedulerModel GetSchedulerModelFromThird(ModelEvents events, Brush mFontColor)
        {
            SchedulerModel schedulerModel = new SchedulerModel();

            schedulerModel.isThird = true;
            schedulerModel.From = events.begin_time.Value;
            schedulerModel.To = events.end_time == null || events.begin_time == null ? (DateTime)events.begin_time : (DateTime)events.end_time;
            schedulerModel.EventName = events.content;
            schedulerModel.IsAllDay = events.list_all_day == "1";
            schedulerModel.StartTimeZone = string.Empty;
            schedulerModel.EndTimeZone = string.Empty;
            schedulerModel.Color = GetThirdColorBrush(schedulerModel.To);
            schedulerModel.ForegroundColor = mFontColor;
            schedulerModel.modelList = null;
            schedulerModel.schedule = null;
            schedulerModel.events = events;
            schedulerModel.RecurrenceRule = StringUtil.ConvertToSyncfusionFormat(events.freq);
            if (!string.IsNullOrEmpty(events.event_color))
            {
                schedulerModel.Color = ColorHelper.GetBrush(events.event_color);
            }

            return schedulerModel;
        }

        private SolidColorBrush GetThirdColorBrush(DateTime? endTime)
        {
            var dateTime = CMethod.GetDateTimeNow();
            if (endTime != null && endTime.HasValue)
            {
                if (dateTime > endTime)
                {
                    return ColorHelper.GetBrush("#0f6cbd");
                }
            }

            return ColorHelper.GetBrush("#0f6cbd");
        }


        /// <summary>
        /// 获取一个月内的配置提醒
        /// </summary>
        /// <returns></returns>
        public List<ModelList> GetRemindList(bool isNow = false)
        {
            List<ModelList> result = new List<ModelList>();

            List<ModelEvents> eventsArray = CState.appData.listBingObsEvents;
            if (eventsArray == null || eventsArray.Count == 0)
            {
                return result;
            }

            // isNow picks the day whose reminders are collected: today, or tomorrow when false,
            // which is how ThirdNotificationTask's late-evening pass calls it.
            DateTime current;
            if (isNow)
            {
                current = CMethod.GetDateTimeNow();
            }
            else
            {
                current = CMethod.GetDateTimeNow().AddDays(1);
            }

            // The expansion window starts at 00:00 of that day and ends one second before midnight
            // 30 days later, i.e. at 23:59:59 on the 30th day counting that day as the first.
            DateTime start = new DateTime(current.Year, current.Month, current.Day, 0, 0, 0);
            DateTime end = start.AddDays(30).AddSeconds(-1);

            foreach (ModelEvents events in eventsArray)
            {
                // Events without remind produce no reminders at all, even when they recur.
                if (events.remind != null)
                {
                    if (events.remind != null)
                    {
                        // 提醒时间是当天需要提醒
                        if (current.Year == ((DateTime)events.remind).Year
                            && current.Month == ((DateTime)events.remind).Month
                            && current.Day == ((DateTime)events.remind).Day)
                        {
                            result.Add(GetRemindModelBySelf(events));
                        }

                        // Occurrences are gathered over the whole 30-day window, but
                        // GetRemindModelByRule keeps only those whose shifted reminder lands on
                        // current's day, so the result holds reminders for one day only; a
                        // negative offset can pull a later occurrence's reminder back onto that
                        // day.
                        var occurrenceDateTimes = GetRuleTimes(events.freq, (DateTime)events.begin_time, start, end);
                        if (occurrenceDateTimes.Count > 0)
                        {
                            TimeSpan ts = (events.end_time ?? (DateTime)events.begin_time).Subtract((DateTime)events.begin_time);
                            TimeSpan remindTs = ((DateTime)events.remind).Subtract((DateTime)events.begin_time);

                            foreach (DateTime dateTime in occurrenceDateTimes)
                            {
                                // The occurrence at begin_time is the event itself, already
                                // covered by the same-day check above.
                                if (dateTime != (DateTime)events.begin_time)
                                {
                                    ModelList model = GetRemindModelByRule(events, dateTime, ts, remindTs, isNow);
                                    if (model != null)
                                    {
                                        result.Add(model);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// list_id gets the reminder time appended as yyyyMMddHHmmss, so ids of one event differ
        /// per reminder time; the other fields are copied unchanged.
        /// </summary>
        private ModelList GetRemindModelBySelf(ModelEvents events)
        {
            return new ModelList()
            {
                list_id = events.list_id + events.remind.Value.ToString("yyyyMMddHHmmss"),
                content = events.content,
                remind_date = events.remind_date,
                remind_time = events.remind_time,
                list_begin_time = events.list_begin_time,
                list_end_time = events.list_end_time
            };
        }

        /// <summary>
        /// Returns null unless ruleTime + remindTs falls on the same calendar day as current, which
        /// is recomputed here with the caller's isNow rule; the caller drops nulls. Only the
        /// reminder, content, begin, end and id are filled in.
        /// </summary>
        private ModelList GetRemindModelByRule(ModelEvents events, DateTime ruleTime, TimeSpan ts, TimeSpan remindTs, bool isNow)
        {
            ModelList result = null;

            DateTime current = isNow ? CMethod.GetDateTimeNow() : CMethod.GetDateTimeNow().AddDays(1);
            if (current.Year == ruleTime.Add(remindTs).Year
                && current.Month == ruleTime.Add(remindTs).Month
                && current.Day == ruleTime.Add(remindTs).Day)
            {
                result = new ModelList();

                result.remind_date = ruleTime.Add(remindTs).ToString("yyyy-MM-dd");
                result.remind_time = ruleTime.Add(remindTs).ToString("HH:mm:ss");
                result.content = events.content;
                result.list_begin_time = ruleTime.ToString("yyyy-MM-dd HH:mm:ss");
                result.list_end_time = ruleTime.Add(ts).ToString("yyyy-MM-dd HH:mm:ss");
                // list_id is built from result.remind, which is read after remind_date and
                // remind_time have been assigned.
                result.list_id = events.list_id + result.remind.Value.ToString("yyyyMMddHHmmss");
            }

            return result;
        }

    }
}
