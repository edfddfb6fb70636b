/*
 * Exposes the third-party schedules in CState.appData.listBingObsProgramme to the calendar views.
 * It provides per-calendar item counts for a range, SchedulerModel items filtered by calendar tags
 * and unique by event_id, expanded ModelList rows for a range, and reminder rows for one day.
 * Recurrence uses Ical.Net: rule_text and begin_time go into a temporary CalendarEvent whose
 * occurrences inside the range give each copy's start, and each copy keeps the original's end and
 * reminder offsets. An item's colour comes from its own event_color if set, otherwise grey when
 * finished, otherwise the matching entry in listBingObsCalendar, and otherwise a fixed default.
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

namespace LorroRix.Module
{
    public class ThirdProgramme
    {
        /// <summary>
        /// Maps each calendar_id to the number of items it shows in [start, end]: every schedule
        /// adds 1 for itself, whether or not begin_time is in range, plus its rule occurrences on
        /// other days. For example, a daily schedule beginning on the first day of a 7-day window
        /// adds 1 + 6 = 7, and two such schedules in one calendar give 14.
        /// </summary>
        public Dictionary<string,int> GetThirdProgrammeCount(DateTime start, DateTime end)
        {
            Dictionary<string,int> result = new Dictionary<string, int>();

            List<ModelSchedule> scheduleList = CState.appData.listBingObsProgramme.ToList();
            if (scheduleList == null || scheduleList.Count == 0)
            {
                return result;
            }

            foreach(var schedule in scheduleList)
            {
                // A null calendar_id throws here, because Dictionary does not accept null keys.
                if (!result.ContainsKey(schedule.calendar_id))
                {
                    result.Add(schedule.calendar_id, 0);
                }

                int count = GetRuleCount(schedule.rule_text, (DateTime)schedule.begin_time, start, end);
                int num = result[schedule.calendar_id];
                result[schedule.calendar_id] = count + num + 1;
            }

            return result;
        }

        /// <summary>
        /// Unlike GetRuleTimes, this excludes every occurrence on begin's calendar date rather than
        /// only the one at begin's exact time, so a rule that repeats several times a day counts
        /// none of its slots on that first day.
        /// </summary>
        private int GetRuleCount(string rule, DateTime begin, DateTime start,DateTime end)
        {
            int result = 0;

            if (string.IsNullOrWhiteSpace(rule))
            {
                return result;
            }

            var calEvent = new CalendarEvent();
            var pattern = new RecurrencePattern(rule);

            calEvent.RecurrenceRules.Add(pattern);
            calEvent.Start = DateTimeUtils.ToCalDateTime(begin);

            // 获取时间范围内的重复事件
            var occurrences = calEvent.GetOccurrences(start, end);
            foreach (var occurrence in occurrences)
            {
                DateTime d = occurrence.Period.StartTime.Value;
                if (d.Year != begin.Year || d.Month != begin.Month || d.Day != begin.Day)
                {
                    result++;
                }             
            }

            return result;
        }

        /// <summary>
        /// Tags that are null, empty or contain CState.allTag let every schedule through; otherwise
        /// only schedules whose calendar_id is in tags are kept.
        /// </summary>
        public List<SchedulerModel> GetThirdProgrammeList(Brush mFontColor, List<string> tags)
        {
            List<SchedulerModel> result = new List<SchedulerModel>();

            List<ModelSchedule> scheduleList = CState.appData.listBingObsProgramme.ToList();
            if (scheduleList == null || scheduleList.Count == 0)
            {
                return result;
            }

            List<string> eventList = new List<string>();

            foreach (ModelSchedule events in scheduleList)
            {
                if (tags == null || tags.Count == 0 || tags.Contains(CState.allTag) || tags.Contains(events.calendar_id))
                {
                    // Several schedules can share an event_id; only the first one met in list
                    // order becomes an item.
                    if (!eventList.Contains(events.event_id))
                    {
                        eventList.Add(events.event_id);
                        result.Add(GetSchedulerModelFromThird(events, mFontColor));
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// 日程形式显示内容
        /// </summary>
        /// <param name="schedule"></param>
        /// <param name="mFontColor"></param>
        /// <returns></returns>
        private SchedulerModel GetSchedulerModelFromThird(ModelSchedule schedule, Brush mFontColor)
        {
            SchedulerModel schedulerModel = new SchedulerModel();

            schedulerModel.isThird = true;
            // From uses begin_time.Value, so a null begin_time throws; with no end_time the item
            // ends where it starts. Here IsAllDay compares list_all_day with the number 1.
            schedulerModel.From = schedule.begin_time.Value;
            schedulerModel.To = schedule.end_time == null || schedule.begin_time == null ? (DateTime)schedule.begin_time : (DateTime)schedule.end_time;
            schedulerModel.EventName = schedule.content;
            schedulerModel.IsAllDay = schedule.list_all_day == 1;
            schedulerModel.StartTimeZone = string.Empty;
            schedulerModel.EndTimeZone = string.Empty;
            // The end-time based colour is only the fallback; a non-empty event_color replaces it
            // below.
            schedulerModel.Color = GetThirdColorBrush(schedule.calendar_id, schedule.end_time);
            schedulerModel.ForegroundColor = mFontColor;
            schedulerModel.modelList = null;
            schedulerModel.schedule = schedule;
            schedulerModel.RecurrenceRule = StringUtil.ConvertToSyncfusionFormat(schedule.rule_text);
            if (!string.IsNullOrEmpty(schedule.event_color))
            {
                schedulerModel.Color = ColorHelper.GetBrush(schedule.event_color);
            }

            return schedulerModel;
        }

        /// <summary>
        /// A null endTime skips the ended check. After that check, the first calendar in
        /// listBingObsCalendar with a matching calendar_id supplies the colour, and with no match a
        /// fixed default is returned.
        /// </summary>
        private SolidColorBrush GetThirdColorBrush(string calendar_id,DateTime? endTime)
        {
            var dateTime = CMethod.GetDateTimeNow();
            // 如果提醒过了显示为灰色
            if (endTime != null && endTime.HasValue)
            {
                if (dateTime > endTime)
                {
                    return ColorHelper.GetBrush("#999999");
                }
            }

            foreach(var calendar in CState.appData.listBingObsCalendar)
            {
                if (calendar.calendar_id == calendar_id)
                {
                    return ColorHelper.GetBrush(calendar.color);
                }
            }

            return ColorHelper.GetBrush("#FF9900");
        }

        /// <summary>
        /// Works like the ThirdEvents range list, but filtered by calendar tags as in
        /// GetThirdProgrammeList(Brush, tags); each row also carries tag_list, calendar_id and a
        /// calendar_index, and the rows of one schedule share list_id = event_id.
        /// </summary>
        public List<ModelList> GetThirdProgrammeList(DateTime start, DateTime end,List<string> filterTags)
        {
            List<ModelList> result = new List<ModelList>();

            List<ModelSchedule> scheduleList = CState.appData.listBingObsProgramme.ToList();
            if (scheduleList == null || scheduleList.Count == 0)
            {
                return result;
            }

            foreach (ModelSchedule schedule in scheduleList)
            {
                if (filterTags == null || filterTags.Count <= 0 || filterTags.Contains(CState.allTag) || filterTags.Contains(schedule.calendar_id))
                {
                    if (schedule.begin_time >= start && schedule.begin_time <= end)
                    {
                        result.Add(GetModelListBySelf(schedule));
                    }

                    var occurrenceDateTimes = GetRuleTimes(schedule.rule_text, (DateTime)schedule.begin_time, start, end);
                    if (occurrenceDateTimes.Count > 0)
                    {
                        // A schedule with no end_time gets a zero-length duration.
                        TimeSpan ts = (schedule.end_time ?? (DateTime)schedule.begin_time).Subtract((DateTime)schedule.begin_time);

                        TimeSpan? remindTs = null;
                        if (schedule.remind != null)
                        {
                            if (schedule.remind != null)
                            {
                                remindTs = ((DateTime)schedule.remind).Subtract((DateTime)schedule.begin_time);
                            }
                        }

                        // Copies are numbered from 2 because the schedule's own row uses suffix 1
                        // in calendar_index; the number rises only for copies actually added and
                        // restarts at 2 for each schedule. For calendar "c" with the original in
                        // range and three further occurrences, the rows get "c1", "c2", "c3" and
                        // "c4".
                        int index = 2;
                        foreach (DateTime dateTime in occurrenceDateTimes)
                        {
                            // The occurrence at begin_time is the schedule itself, which was
                            // already added above when in range.
                            if (dateTime != (DateTime)schedule.begin_time)
                            {
                                result.Add(GetModelListByRule(schedule, dateTime, ts, remindTs, index));
                                index++;
                            }
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// The original row copies the stored date and time strings unchanged and gets
        /// calendar_index calendar_id + "1".
        /// </summary>
        private ModelList GetModelListBySelf(ModelSchedule schedule)
        {
            return new ModelList()
            {
                list_id = schedule.event_id,
                content = schedule.content,
                list_all_day = schedule.list_all_day.ToString(),
                tag_list = schedule.tag_list,
                target_date = schedule.target_date,
                remind_date = schedule.remind_date,
                remind_time = schedule.remind_time,
                list_begin_time = schedule.list_begin_time,
                list_end_time = schedule.list_end_time,
                state = 0,
                IsThird = true,
                calendar_id= schedule.calendar_id,
                calendar_index = schedule.calendar_id + "1"
            };
        }

        /// <summary>
        /// target_date moves to the occurrence date only when the source had one. The reminder
        /// moves by remindTs only when the source had both remind_date and remind_time and an
        /// offset exists; otherwise those fields stay unset.
        /// </summary>
        private ModelList GetModelListByRule(ModelSchedule schedule, DateTime ruleTime,TimeSpan ts, TimeSpan? remindTs,int index)
        {
            ModelList model = new ModelList();

            model.list_id = schedule.event_id;
            model.content = schedule.content;
            model.list_all_day = schedule.list_all_day.ToString();
            model.tag_list = schedule.tag_list;
            if (!string.IsNullOrWhiteSpace(schedule.target_date))
            {
                model.target_date = ruleTime.ToString("yyyy-MM-dd");
            }

            if(!string.IsNullOrWhiteSpace(schedule.remind_date) && !string.IsNullOrWhiteSpace(schedule.remind_time)
                && remindTs != null && remindTs.HasValue)
            {
                model.remind_date = ruleTime.Add(remindTs.Value).ToString("yyyy-MM-dd");
                model.remind_time = ruleTime.Add(remindTs.Value).ToString("HH:mm:ss");
            }

            model.list_begin_time = ruleTime.ToString("yyyy-MM-dd HH:mm:ss");
            model.list_end_time = ruleTime.Add(ts).ToString("yyyy-MM-dd HH:mm:ss");
            model.state = 0;
            model.IsThird = true;
            model.calendar_id = schedule.calendar_id;
            model.calendar_index = schedule.calendar_id + index.ToString();

            return model;
        }

        /// <summary>
        /// A null or blank rule_text yields no occurrences, so such a schedule appears only as its
        /// own row; each occurrence contributes its start time.
        /// </summary>
        private List<DateTime> GetRuleTimes(string rule,DateTime begin,DateTime start,DateTime end)
        {
            List<DateTime> result = new List<DateTime>();

            if(string.IsNullOrWhiteSpace(rule))
            {
                return result;
            }

            var calEvent = new CalendarEvent();
            var pattern = new RecurrencePattern(rule);

            calEvent.RecurrenceRules.Add(pattern);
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
        /// 获取一个月内的提醒
        /// </summary>
        /// <returns></returns>
        public List<ModelList> GetRemindList(bool isNow = false)
        {
            List<ModelList> result = new List<ModelList>();

            List<ModelSchedule> scheduleList = CState.appData.listBingObsProgramme;
            if (scheduleList == null || scheduleList.Count == 0)
            {
                return result;
            }

            // isNow chooses today or tomorrow as the reminder day; the occurrence window then runs
            // from that day's 00:00 to 23:59:59 on the 30th day, counting that day as the first.
            DateTime current;
            if (isNow)
            {
                current = CMethod.GetDateTimeNow();
            }
            else
            {
                current = CMethod.GetDateTimeNow().AddDays(1);
            }

            DateTime start = new DateTime(current.Year, current.Month, current.Day, 0, 0, 0);
            DateTime end = start.AddDays(30).AddSeconds(-1);

            foreach (ModelSchedule schedule in scheduleList)
            {
                // Schedules without remind produce no reminders, whether they recur or not.
                if (schedule.remind != null)
                {
                    if (schedule.remind != null)
                    {
                        // 提醒时间是当天需要提醒
                        if (current.Year == ((DateTime)schedule.remind).Year
                            && current.Month == ((DateTime)schedule.remind).Month
                            && current.Day == ((DateTime)schedule.remind).Day)
                        {
                            result.Add(GetRemindModelBySelf(schedule));
                        }

                        // Occurrences over 30 days are checked, but only those whose shifted
                        // reminder lands on the reminder day survive. For example, a schedule with
                        // remindTs = -1 day is kept for its occurrence on the following day.
                        var occurrenceDateTimes = GetRuleTimes(schedule.rule_text, (DateTime)schedule.begin_time, start, end);
                        if (occurrenceDateTimes.Count > 0)
                        {
                            TimeSpan ts = (schedule.end_time ?? (DateTime)schedule.begin_time).Subtract((DateTime)schedule.begin_time);
                            TimeSpan remindTs = ((DateTime)schedule.remind).Subtract((DateTime)schedule.begin_time);

                            foreach (DateTime dateTime in occurrenceDateTimes)
                            {
                                if (dateTime != (DateTime)schedule.begin_time)
                                {
                                    ModelList model = GetRemindModelByRule(schedule, dateTime, ts, remindTs, isNow);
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
        /// The id appends the reminder time as yyyyMMddHHmmss, so the reminders of one schedule
        /// differ by time.
        /// </summary>
        private ModelList GetRemindModelBySelf(ModelSchedule schedule)
        {
            return new ModelList()
            {
                list_id = schedule.event_id + schedule.remind.Value.ToString("yyyyMMddHHmmss"),
                content = schedule.content,
                remind_date = schedule.remind_date,
                remind_time = schedule.remind_time,
                list_begin_time = schedule.list_begin_time,
                list_end_time = schedule.list_end_time
            };
        }

        /// <summary>
        ///  /// 获取重复的提醒日程     
        /// </summary>
        /// <param name="schedule"></param>
        /// <param name="ruleTime"></param>
        /// <param name="ts"></param>
        /// <param name="remindTs"></param>
        /// <returns></returns>
        private ModelList GetRemindModelByRule(ModelSchedule schedule, DateTime ruleTime, TimeSpan ts, TimeSpan remindTs, bool isNow)
        {
            ModelList result = null;

            // current is recomputed with the caller's isNow rule. The method returns null unless
            // ruleTime + remindTs falls on current's calendar day, and the caller drops nulls.
            DateTime current = isNow ? CMethod.GetDateTimeNow() : CMethod.GetDateTimeNow().AddDays(1);
            if (current.Year == ruleTime.Add(remindTs).Year
                && current.Month == ruleTime.Add(remindTs).Month
                && current.Day == ruleTime.Add(remindTs).Day)
            {
                result = new ModelList();

                result.remind_date = ruleTime.Add(remindTs).ToString("yyyy-MM-dd");
                result.remind_time = ruleTime.Add(remindTs).ToString("HH:mm:ss");
                result.content = schedule.content;
                result.list_begin_time = ruleTime.ToString("yyyy-MM-dd HH:mm:ss");
                result.list_end_time = ruleTime.Add(ts).ToString("yyyy-MM-dd HH:mm:ss");
                // list_id reads result.remind after remind_date and remind_time have been
                // assigned.
                result.list_id = schedule.event_id + result.remind.Value.ToString("yyyyMMddHHmmss");
            }

            return result;
        }


    }
}
