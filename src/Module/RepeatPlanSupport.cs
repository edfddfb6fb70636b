/*
 * Turns each enabled recurring plan from the local database into virtual items in two forms: one
 * scheduler entry per plan, with a recurrence rule and exception dates for the calendar view, or
 * one to-do per occurrence inside a requested date range. Both public methods load all plans, keep
 * those whose state equals the enabled constant, and skip plans with an empty condition, an empty
 * rule or condition JSON that fails to deserialize (logged). The scheduler path runs
 * CreateVirtualModelFromRepeat and GetRecurrenceExceptionDates. The to-do path gets dates from
 * GetIsVirtualCreate, drops dates that already have a matching item in
 * CState.appData.dicModelListAll, and builds the rest with CreateVirtualTodo.
 */
using Ical.Net;
using Ical.Net.DataTypes;
using Ical.Net.CalendarComponents;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows.Media;
using LorroRix.Common;
using LorroRix.Local;
using LorroRix.Model;
using LorroRix.Utils;
using static LorroRix.Common.CMethod;

namespace LorroRix.Module
{
    public class RepeatPlanSupport
    {
        /// <summary>
        /// Every RepeatPlanSupport instance creates its own LocalDb, and both public methods read
        /// plans through its TPlan table.
        /// </summary>
        LocalDb localDB = new LocalDb();

        #region 事务规划
        /// <summary>
        /// 周期规划的日程数据
        /// </summary>
        /// <param name="mFontColor">字体颜色</param>
        /// <returns></returns>
        public List<SchedulerModel> GetRepeatPlanList(Brush mFontColor)
        {
            List<SchedulerModel> items = new List<SchedulerModel>();

            // 查询所有的周期规划
            Dictionary<string, ModelPlan> dicModelPlanAll;
            // The dictionary is filled through the out parameter, and its keys are only used to
            // look each plan up again in the loop below.
            localDB.TPlan.GetAllPlan(out dicModelPlanAll);

            // 筛选启用的规划
            List<string> plankeys = dicModelPlanAll.Where(item => item.Value.state == CString.Plan_State_1).Select(item => item.Key).ToList();
            foreach (string strKey in plankeys)
            {
                ModelPlan model = dicModelPlanAll[strKey];

                if (string.IsNullOrEmpty(model.plan_condition))
                {
                    continue;
                }

                // Solar-alarm plans are left out of the scheduler view, so the plan-type check in
                // CreateVirtualModelFromRepeat always passes for calls made from here.
                if (model.plan_type == CString.Plan_Type_Solar_Alarm)
                {
                    continue;
                }

                if (string.IsNullOrEmpty(model.plan_rule))
                {
                    continue;
                }

                ModelPlanCondition planCondition = null;
                try
                {
                    // A condition that fails to deserialize is logged and only that plan is
                    // skipped, so the remaining plans are still returned.
                    planCondition = JsonConvert.DeserializeObject<ModelPlanCondition>(model.plan_condition);
                }
                catch (Exception e)
                {
                    WriteLog.Write("GetRepeatPlanList Deserialize plan_condition", e);
                    continue;
                }

                // A null result means the condition had no usable start date, and the plan is left
                // out of the list.
                var item = CreateVirtualModelFromRepeat(model, planCondition, mFontColor);
                if (item != null)
                {
                    items.Add(item);
                }
            }

            return items;
        }

        /// <summary>
        /// 创建 虚拟的增量数据
        /// </summary>
        /// <param name="m"></param>
        /// <returns></returns>
        private SchedulerModel CreateVirtualModelFromRepeat(ModelPlan m, ModelPlanCondition planCondition, Brush mFontColor)
        {
            // The start comes from target_date first, and a target_date that does not parse
            // returns null. Without target_date, list_begin_time must be non-empty and the
            // nullable begin_time supplies the value. All-day plans are cut to whole dates, and
            // timed plans keep their full times. When end_time is null, To equals From.
            SchedulerModel item = new SchedulerModel();

            item.isVirtual = true;
            item.plan_id = m.plan_id;

            if (m.plan_type != CString.Plan_Type_Solar_Alarm)
            {
                // The stored plan_rule is passed through the Syncfusion conversion before the
                // scheduler uses it as its rule.
                item.RecurrenceRule = StringUtil.ConvertToSyncfusionFormat(m.plan_rule);

                // 判断需要添加的exceptionDates天数
                int recurrenceExceptionDatesDays = 0;
                // Sets how many days past today the exception list reaches: 0 for daily, 1 for
                // weekly, 5 for monthly, 30 for yearly, and 0 for any other type.
                switch (m.plan_type)
                {
                    case CString.Plan_Type_RepeatDay: // 每天重复
                        recurrenceExceptionDatesDays = 0;
                        break;
                    case CString.Plan_Type_RepeatWeek:// 每周重复
                        recurrenceExceptionDatesDays = 1;
                        break;
                    case CString.Plan_Type_RepeatMonth:// 每月重复
                        recurrenceExceptionDatesDays = 5;
                        break;
                    case CString.Plan_Type_RepeatYear:// 每年重复
                        recurrenceExceptionDatesDays = 30;
                        break;
                }

                // GetDateTimeNow comes from the static CMethod import, and the next line cuts it
                // to midnight so the exception range ends on a whole day.
                DateTime dtNow = GetDateTimeNow();
                // 今天的开始时间
                DateTime nowDt = new DateTime(dtNow.Year, dtNow.Month, dtNow.Day);

                // 添加开始和重复的时间
                if (!string.IsNullOrEmpty(planCondition.target_date))
                {
                    DateTime dt;
                    // When target_date is present, it takes priority over begin_time even if
                    // begin_time is also set.
                    if (DateTime.TryParse(planCondition.target_date, out dt))
                    {
                        // 设置开始时间和结束时间
                        item.From = new DateTime(dt.Year, dt.Month, dt.Day);
                        item.To = new DateTime(dt.Year, dt.Month, dt.Day);

                        item.RecurrenceExceptions = GetRecurrenceExceptionDates(dt, nowDt, recurrenceExceptionDatesDays);
                    }
                    else
                    {
                        return null;
                    }
                }
                else
                {
                    // list_begin_time is only checked for presence here, and the actual start
                    // value is read from begin_time.
                    if (string.IsNullOrEmpty(planCondition.list_begin_time))
                    {
                        return null;
                    }

                    if (planCondition.list_all_day == CString.List_AllDay)
                    {
                        if (planCondition.begin_time == null || planCondition.begin_time == null)
                        {
                            return null;
                        }
                        else
                        {
                            // 设置开始时间和结束时间
                            DateTime dt = planCondition.begin_time.Value;
                            // For all-day plans the time of day is dropped, so From is midnight of
                            // the begin date.
                            item.From = new DateTime(dt.Year, dt.Month, dt.Day);
                            item.RecurrenceExceptions = GetRecurrenceExceptionDates(dt, nowDt, recurrenceExceptionDatesDays);

                            // Without an end time the entry covers only the start day.
                            if (planCondition.end_time == null || planCondition.end_time == null)
                            {
                                item.To = new DateTime(dt.Year, dt.Month, dt.Day);
                            }
                            else
                            {
                                DateTime end = planCondition.end_time.Value;
                                item.To = new DateTime(end.Year, end.Month, end.Day);
                            }
                        }
                    }
                    else
                    {
                        if (planCondition.begin_time == null || planCondition.begin_time == null)
                        {
                            return null;
                        }
                        else
                        {
                            // 设置开始时间和结束时间
                            DateTime dt = planCondition.begin_time.Value;
                            // Timed plans keep the full begin value, including hour and minute.
                            item.From = dt;
                            item.RecurrenceExceptions = GetRecurrenceExceptionDates(dt, nowDt, recurrenceExceptionDatesDays);

                            if (planCondition.end_time == null || planCondition.end_time == null)
                            {
                                item.To = dt;
                            }
                            else
                            {
                                DateTime end = planCondition.end_time.Value;
                                item.To = end;
                            }
                        }
                    }
                }
            }

            // The remaining fields are set the same way in every branch.
            item.EventName = m.plan_name;

            // 判断是否全天
            item.IsAllDay = (!string.IsNullOrEmpty(planCondition.list_all_day) && planCondition.list_all_day == CString.List_AllDay) ? true : false;

            item.StartTimeZone = string.Empty;
            item.EndTimeZone = string.Empty;

            // 默认颜色
            item.Color = ColorHelper.GetBrush("#00ADD4");
            item.ForegroundColor = mFontColor;

            // ModelList 为空
            item.modelList = null;

            // 增量规划json
            item.planCondition = planCondition;

            // 取得颜色
            if (!string.IsNullOrWhiteSpace(m.plan_color))
            {
                item.Color = ColorHelper.GetBrush(m.plan_color);
            }

            return item;
        }

        /// <summary>
        /// Returns each midnight from dt's date through nowDt plus days, both ends included. For
        /// example, with a start three days before today and days = 1, the result holds five dates,
        /// from the start through tomorrow. When dt's date is later than that bound, the collection
        /// is empty.
        /// </summary>
        private ObservableCollection<DateTime> GetRecurrenceExceptionDates(DateTime dt, DateTime nowDt, int days)
        {
            ObservableCollection<DateTime> rt = new ObservableCollection<DateTime>();

            DateTime dtStart = new DateTime(dt.Year, dt.Month, dt.Day, 0, 0, 0, 0);
            for (DateTime i = dtStart; i <= nowDt.AddDays(days); i = i.AddDays(1))
            {
                rt.Add(i);
            }

            return rt;
        }
        #endregion

        #region 事务
        /// <summary>
        /// 周期规划生成的虚拟待办
        /// </summary>
        /// <param name="start">开始日期</param>
        /// <param name="end">结束日期</param>
        /// <returns></returns>
        public List<ModelList> GetRpeatPlanList( DateTime start, DateTime end)
        {
            // Unlike GetRepeatPlanList, solar-alarm plans are kept here, because
            // GetIsVirtualCreate has a lunar-date branch for them.
            List<ModelList> items = new List<ModelList>();

            // 查询所有的周期规划
            Dictionary<string, ModelPlan> dicModelPlanAll;
            localDB.TPlan.GetAllPlan(out dicModelPlanAll);

            // 筛选启用的规划
            List<string> plankeys = dicModelPlanAll.Where(item => item.Value.state == CString.Plan_State_1).Select(item => item.Key).ToList();
            foreach (string strKey in plankeys)
            {
                ModelPlan model = dicModelPlanAll[strKey];

                if (string.IsNullOrEmpty(model.plan_condition))
                {
                    continue;
                }

                if (string.IsNullOrEmpty(model.plan_rule))
                {
                    continue;
                }

                ModelPlanCondition planCondition = null;
                try
                {
                    planCondition = JsonConvert.DeserializeObject<ModelPlanCondition>(model.plan_condition);
                }
                catch (Exception e)
                {
                    WriteLog.Write("GetVirtualItemFromRepeat Deserialize plan_condition", e);
                    continue;
                }

                // 此规划中是否存在虚拟的任务
                var dates = GetIsVirtualCreate(model, planCondition, start, end);
                if (dates.Count == 0)
                {
                    continue;
                }

                // A date is skipped when any existing item has the same plan_id and a begin_time
                // on the same calendar day, whatever its time of day. This leaves at most one
                // virtual to-do per plan per day that has no real item. The whole dictionary is
                // scanned again for each date.
                foreach (var time in dates)
                {
                    // 检查是否生成
                    if (CState.appData.dicModelListAll.Select(item => item.Value).Where(itemData => itemData.plan_id == model.plan_id
                        && itemData.begin_time != null && itemData.begin_time != null && itemData.begin_time.Value.Date == time.Date).ToList().Count > 0)
                    {
                        continue;
                    }

                    // Each call to CreateVirtualTodo gets a new list_id, so repeated queries give
                    // different ids for the same occurrence.
                    items.Add(CreateVirtualTodo(model, planCondition, time));
                }

            }

            return items;
        }

        /// <summary>
        /// The anchor comes from target_date, plus one second, or otherwise from list_begin_time.
        /// When neither string is present, or list_begin_time fails to parse, the anchor stays
        /// MinValue and no dates are returned.
        /// </summary>
        private List<DateTime> GetIsVirtualCreate(ModelPlan m, ModelPlanCondition planCondition, DateTime start, DateTime end)
        {
            List<DateTime> dates = new List<DateTime>();

            // 判断起始的时间 如果没有起始时间 则不生成
            DateTime target_date = DateTime.MinValue;

            if (!string.IsNullOrEmpty(planCondition.target_date))
            {
                DateTime.TryParse(planCondition.target_date, out target_date);

                // 特殊处理 因为 20221007 会漏掉一个6号数据
                target_date = target_date.AddSeconds(1);
            }
            else if (!string.IsNullOrEmpty(planCondition.list_begin_time))
            {
                DateTime.TryParse(planCondition.list_begin_time, out target_date);
            }

            if (target_date == DateTime.MinValue)
            {
                return dates;
            }

            // When the anchor falls after the range end, no date in the range can qualify.
            if (target_date > end)
            {
                return dates;
            }

            switch (m.plan_type)
            {
                case CString.Plan_Type_RepeatDay:  // 每天重复
                case CString.Plan_Type_RepeatWeek:  // 每周重复
                case CString.Plan_Type_RepeatMonth:  // 每月重复
                case CString.Plan_Type_RepeatYear:  // 每年重复
                    {
                        // 生成虚拟待办
                        RecurringComponent rc = new CalendarEvent();
                        // The plan_rule string is parsed as an iCalendar RRULE and attached to a
                        // throwaway CalendarEvent, which is only used to expand occurrences.
                        RecurrencePattern pattern = new RecurrencePattern(m.plan_rule);
                        rc.RecurrenceRules.Add(pattern);

                        // When plan_create_note_time is null, the series starts at the later of
                        // the anchor and one second before start. Otherwise it starts at the
                        // anchor itself.
                        if (m.plan_create_note_time == null || m.plan_create_note_time == null)
                        {
                            DateTime from_dt;
                            if (target_date >= start)
                            {
                                from_dt = target_date;
                            }
                            else
                            {
                                from_dt = start.AddSeconds(-1);
                            }
                            rc.Start = DateTimeUtils.ToCalDateTime(from_dt);
                        }
                        else
                        {
                            rc.Start = DateTimeUtils.ToCalDateTime(target_date);
                        }

                        // Only the start time of each occurrence in the range is kept.
                        foreach (Occurrence occurrence in rc.GetOccurrences(start, end))
                        {
                            DateTime dt = occurrence.Period.StartTime.Value;
                            dates.Add(dt);
                        }
                    }
                    break;
                // The rule's first BYMONTH and BYMONTHDAY values are read as a lunar month and
                // day, so the rule must carry both parts. Each day from start to end is then
                // converted and added when both match. Added dates keep start's time of day,
                // because the loop steps in whole days.
                case CString.Plan_Type_Solar_Alarm: // 公历生日提醒
                    {
                        // 转为农历的规划
                        RecurrencePattern ruleRecurrencePattern = new RecurrencePattern(m.plan_rule);

                        // 期间内的所有日期逐个转换为农历日期，如果与规划农历日期一致，则生成
                        int byMonth = ruleRecurrencePattern.ByMonth.First();
                        int byMonthDay = ruleRecurrencePattern.ByMonthDay.First();

                        for (DateTime solarDt = start; solarDt <= end; solarDt = solarDt.AddDays(1))
                        {
                            int lunarMonth = SolarToLunarByMonth(solarDt);
                            int lunarDay = SolarToLunarByDay(solarDt);

                            if (byMonth == lunarMonth && byMonthDay == lunarDay)
                            {
                                dates.Add(solarDt);
                            }
                        }
                    }
                    break;
                default:
                    return dates;
            }

            return dates;
        }

        /// <summary>
        /// GetMonth counts a leap month as its own month, giving 1 to 13 in a leap year, and
        /// GetLeapMonth gives that leap month's position. Subtracting one from that position onward
        /// maps the leap month onto the number of the regular month before it. For example, with
        /// leap position 5, positions 5 and 6 both return 4 and 5, and position 13 returns 12, so a
        /// rule for month 4 can match days in both the regular and the leap fourth month.
        /// </summary>
        private int SolarToLunarByMonth(DateTime dt)
        {
            ChineseLunisolarCalendar ChLunCal = new ChineseLunisolarCalendar();
            int year = ChLunCal.GetYear(dt);
            int leapMonth = ChLunCal.GetLeapMonth(year);

            int lunarMonth = ChLunCal.GetMonth(dt);
            if (leapMonth > 0 && lunarMonth >= leapMonth)
            {
                lunarMonth--;
            }

            return lunarMonth;
        }

        /// <summary>
        /// Returns the lunar day of month, from 1 to 30, with no leap adjustment.
        /// </summary>
        private int SolarToLunarByDay(DateTime dt)
        {
            ChineseLunisolarCalendar ChLunCal = new ChineseLunisolarCalendar();
            return ChLunCal.GetDayOfMonth(dt);
        }

        private ModelList CreateVirtualTodo(ModelPlan m, ModelPlanCondition planCondition, DateTime dateTime)
        {
            // Builds one unsaved to-do for the occurrence dateTime and the current user. Its
            // creation and modification times are set to the occurrence itself.
            ModelList item = new ModelList();
            item.isVirtual = true;

            item.uid = CState.loginShare.myUid;
            item.list_id = CMethod.GetTimestampNewGuid(CString.Todo_Prefix);
            item.content = m.plan_name;

            item.tag_list = m.tag_list;

            item.state = CString.State_0;

            item.create_timeEx = dateTime;
            item.modify_timeEx = dateTime;

            item.describe = planCondition.describe;
            item.position = planCondition.position;

            item.list_all_day = planCondition.list_all_day;

            item.plan_id = m.plan_id;
            item.IsThird = false;

            // 日期和时间 开始时间和结束时间 手动移动日期时间会收到影响
            // 每天创建的开始时间
            DateTime date_BeginTime = DateTime.MinValue;

            // All-day items span 00:00 to 23:59 of the occurrence day, because the format drops
            // seconds. target_date is only filled when the plan's own target_date parses, and its
            // parsed value becomes date_BeginTime for the reminder offset below.
            if (planCondition.list_all_day == CString.List_AllDay)
            {
                if (!string.IsNullOrEmpty(planCondition.target_date))
                {
                    if (DateTime.TryParse(planCondition.target_date, out date_BeginTime))
                    {
                        item.target_date = dateTime.ToString(CString.yyyy_MM_dd);
                    }
                }

                item.list_begin_time = new DateTime(dateTime.Year, dateTime.Month, dateTime.Day, 0, 0, 0).ToString("yyyy-MM-dd HH:mm");

                item.list_end_time = new DateTime(dateTime.Year, dateTime.Month, dateTime.Day, 23, 59, 59).ToString("yyyy-MM-dd HH:mm");
            }
            else
            {
                if (string.IsNullOrEmpty(planCondition.list_begin_time)
                    && string.IsNullOrEmpty(item.list_end_time))
                {
                    item.target_date = string.Empty;
                    item.list_begin_time = string.Empty;

                    item.list_end_time = string.Empty;
                }
                else
                {
                    //日期和时间
                    DateTime dt; DateTime dtEnd;
                    // Both plan times must parse. The new begin time takes the plan's hour and
                    // minute on the occurrence day, with seconds set to zero, and the end keeps
                    // the plan's duration. For example, 23:00 to 01:00 gives an end two hours
                    // later, on the next day. When either time fails to parse, all three fields
                    // are emptied.
                    if (DateTime.TryParse(planCondition.list_begin_time, out date_BeginTime) && DateTime.TryParse(planCondition.list_end_time, out dtEnd))
                    {
                        //系统规划中具体的时间差
                        TimeSpan ts = dtEnd - date_BeginTime;
                        dt = new DateTime(dateTime.Year, dateTime.Month, dateTime.Day, date_BeginTime.Hour, date_BeginTime.Minute, 0);
                        item.list_begin_time = dt.ToString("yyyy-MM-dd HH:mm");
                        item.list_end_time = dt.Add(ts).ToString("yyyy-MM-dd HH:mm");
                    }
                    else
                    {
                        item.target_date = string.Empty;
                        item.list_begin_time = string.Empty;
                        item.list_end_time = string.Empty;
                    }
                }
            }

            // A reminder is copied only when both remind_date and remind_time are non-empty, and
            // the time of day is always taken unchanged from the plan.
            if (!string.IsNullOrEmpty(planCondition.remind_date) && !string.IsNullOrEmpty(planCondition.remind_time))
            {
                if (item.begin_time == null || item.begin_time == null)
                {
                    item.remind_date = dateTime.ToString(CString.yyyy_MM_dd);
                    item.remind_time = planCondition.remind_time;
                }
                else
                {
                    DateTime dt;
                    if (DateTime.TryParse(planCondition.remind_date, out dt))
                    {
                        if (date_BeginTime == DateTime.MinValue)
                        {
                            item.remind_date = dateTime.ToString(CString.yyyy_MM_dd);
                            item.remind_time = planCondition.remind_time;
                        }
                        else
                        {
                            // Keeps the plan's gap between begin date and reminder date. For
                            // example, a reminder one day before the plan's begin date lands one
                            // day before the occurrence.
                            TimeSpan ts = dt.Subtract(date_BeginTime);
                            item.remind_date = dateTime.Add(ts).ToString(CString.yyyy_MM_dd);
                            item.remind_time = planCondition.remind_time;
                        }
                    }
                    else
                    {
                        item.remind_date = string.Empty;
                        item.remind_time = string.Empty;
                    }
                }
            }
            else
            {
                item.remind_date = string.Empty;
                item.remind_time = string.Empty;
            }

            return item;
        }
        #endregion
    }
}
