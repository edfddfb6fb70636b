/*
 * Keeps plans in step between the local database, the in-memory plan map
 * CState.appData.listBingObsPlan and the cloud service, and turns plans into to-do tasks on the
 * days their recurrence falls on. Each method that changes a plan writes the local database first
 * and then updates the map. Create, modify and delete also queue an unawaited call to
 * CState.asyncApp.asyncPlan. CreatePlanTask walks every started plan, sending plans without a
 * plan_condition through GetIsPlanNeedCreateList and the rest through GetIsNewPlanNeedCreate,
 * which fills the shared listStartDt field with the dates that need a task. GetNewModelList builds
 * one task for each of those dates, and dicPlanTaskEnd records, for each plan id, the days on
 * which its tasks were created.
 */
using Ical.Net;
using Ical.Net.DataTypes;
using Ical.Net.CalendarComponents;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using LorroRix.Common;
using LorroRix.Local;
using LorroRix.Model;
using LorroRix.Module;
using LorroRix.Scheduler;
using LorroRix.Utils;

namespace LorroRix.Operation {
    /*
    计划
    */
    public class AppPlanData {
        /// <summary>
        /// Each AppPlanData owns its own LocalDb, and every plan and task read or write below goes
        /// through it.
        /// </summary>
        private LocalDb localDb = new LocalDb();
        /// <summary>
        /// Scratch list shared by CreatePlanTask and GetIsNewPlanNeedCreate: CreatePlanTask clears
        /// it for each plan, GetIsNewPlanNeedCreate appends the dates that need a task, and
        /// CreatePlanTask then reads them back. Other callers of GetIsNewPlanNeedCreate, such as
        /// GetPlanIsCreated, append to it without clearing it.
        /// </summary>
        private readonly List<DateTime> listStartDt = new List<DateTime>();
        /// <summary>
        /// Maps a plan id to the distinct calendar days, with the time part dropped, on which tasks
        /// from that plan were created. GetPlanTaskEnd fills it from existing tasks and
        /// CreatePlanTask adds today after creating one; entries are only ever added here, never
        /// removed.
        /// </summary>
        public Dictionary<string, List<DateTime>> dicPlanTaskEnd = new Dictionary<string, List<DateTime>>();
        /// <summary>
        /// 加载本地数据
        /// </summary>
        public void LoadLocalData(Dictionary<string, ModelPlan> listBingObsPlan) {
            // The caller's dictionary is emptied first, so it stays empty when the database
            // returns no plans.
            listBingObsPlan.Clear();
            localDb.TPlan.GetAllPlan(out Dictionary<string, ModelPlan> listBingObsPlanDb);
            if (listBingObsPlanDb == null || listBingObsPlanDb.Count == 0) {
                return;
            }
            // Plans in the PlanIdInvalid state stay in the database but are left out of the
            // in-memory map.
            int plan_id_invalid = Convert.ToInt32(EnumUIPlanState.PlanIdInvalid);
            foreach ( KeyValuePair<string, ModelPlan> item in listBingObsPlanDb ) {
                // The ContainsKey check keeps the first entry for a key, so Add can never throw on
                // a duplicate.
                if (item.Value.state != plan_id_invalid && !listBingObsPlan.ContainsKey(item.Key)) {
                    listBingObsPlan.Add(item.Key, item.Value);
                }
            }
        }
        /// <summary>
        /// 创建计划
        /// </summary>
        /// <param name="item">指定对象</param>
        public void CreatePlan(ModelPlan item) {
            // The local database is written before the map and the cloud call, so the local copy
            // exists before the background call is even queued.
            localDb.TPlan.CreatePlan(item);
            // Dictionary.Add throws ArgumentException if plan_id is already in the map, so item
            // must carry a plan id that is not loaded yet.
            CState.appData.listBingObsPlan.Add(item.plan_id, item);
            // 通知云服务器
            _ = Task.Run(() => CState.asyncApp.asyncPlan.CreatePlan(item));
        }
        /// <summary>
        /// 修改计划
        /// </summary>
        /// <param name="item">指定对象</param>
        public void ModifyPlan(ModelPlan item) {
            // Works as an upsert on the in-memory map: an unknown plan_id is added instead of
            // rejected.
            localDb.TPlan.ModifyPlan(item);
            if (CState.appData.listBingObsPlan.ContainsKey(item.plan_id)) {
                CState.appData.listBingObsPlan[item.plan_id] = item;
            } else {
                CState.appData.listBingObsPlan.Add(item.plan_id, item);
            }
            // The cloud update runs on a pool thread and is not awaited, so any failure there
            // never reaches the caller of ModifyPlan.
            _ = Task.Run(() => CState.asyncApp.asyncPlan.UpdatePlan(item));
        }
        /// <summary>
        /// 修改计划颜色
        /// </summary>
        /// <param name="planId"></param>
        /// <param name="planColor"></param>
        public void ModifyPlanColor(string planId, string planColor) {
            // Only the color is written; unlike create, modify and delete, no cloud call is queued
            // here.
            localDb.TPlan.ModifyPlanColor(planId, planColor);
            if (CState.appData.listBingObsPlan.ContainsKey(planId)) {
                // A cached plan is patched in place, so every holder of that ModelPlan reference
                // sees the new color.
                CState.appData.listBingObsPlan[planId].plan_color = planColor;
            } else {
                // A plan missing from the map is read back from the local database after the
                // write, so the copy added to the map carries the new color; a null result leaves
                // the map unchanged.
                ModelPlan modelPlan = localDb.TPlan.GetPlanById(planId);
                if (modelPlan != null) {
                    CState.appData.listBingObsPlan.Add(modelPlan.plan_id, modelPlan);
                }
            }
        }
        /// <summary>
        /// 删除计划
        /// </summary>
        /// <param name="item">指定对象</param>
        public void DeletePlan(ModelPlan item) {
            // The false argument is passed through to TPlan.DeletePlan. The plan is then dropped
            // from the map, where Remove on an unknown id just returns false, and the cloud delete
            // is queued without being awaited.
            localDb.TPlan.DeletePlan(item, false);
            CState.appData.listBingObsPlan.Remove(item.plan_id);
            // 通知云服务器
            _ = Task.Run(() => CState.asyncApp.asyncPlan.DeletePlan(item));
        }
        /// <summary>
        /// 获取计划创建的任务
        /// </summary>
        /// <param name="dicModelList"></param>
        public void GetPlanTaskEnd(Dictionary<string, ModelList> dicModelList) {
            // Null or empty input leaves dicPlanTaskEnd as it is; existing entries are never
            // cleared, so repeated calls merge into what is already recorded.
            if (dicModelList == null || dicModelList.Count == 0) {
                return;
            }
            // Only tasks that belong to a plan are considered. A plan id gets a key even when its
            // task has no create_timeEx, in which case its list can stay empty.
            foreach (KeyValuePair<string, ModelList> item in dicModelList.Where(item => !string.IsNullOrWhiteSpace(item.Value.plan_id))) {
                if (!dicPlanTaskEnd.ContainsKey(item.Value.plan_id)) {
                    dicPlanTaskEnd.Add(item.Value.plan_id, new List<DateTime>());
                }
                if (item.Value.create_timeEx.HasValue) {
                    // Dates are reduced to midnight and checked with Contains, so two tasks
                    // created on the same day record that day only once.
                    if (!dicPlanTaskEnd[item.Value.plan_id].Contains(item.Value.create_timeEx.Value.Date)) {
                        dicPlanTaskEnd[item.Value.plan_id].Add(item.Value.create_timeEx.Value.Date);
                    }
                }
            }
        }
        /// <summary>
        /// 创建任务
        /// </summary>
        public void CreatePlanTask() {
            // 循环创建本地计划的任务
            List<string> planKey = CState.appData.listBingObsPlan.Where(item => item.Value.state == Convert.ToInt32(EnumUIPlanState.PlanStart)).Select(item => item.Key).ToList();
            // The clock is read once, so every task and note time written in this pass shares one
            // timestamp; dateNow0 is that day's midnight and serves as the day key in
            // dicPlanTaskEnd.
            DateTime dateTimeNow = CMethod.GetDateTimeNow();
            var dateNow0 = dateTimeNow.Date;
            // The loop runs over a key list copied by ToList before it starts, so ModifyPlan
            // writing back into listBingObsPlan inside the loop does not touch the collection
            // being iterated.
            foreach (string key in planKey) {
                ModelPlan m = CState.appData.listBingObsPlan[key];
                // listStartDt is reset before GetIsNewPlanNeedCreate fills it, so dates found for
                // one plan never carry over to the next.
                listStartDt.Clear();
                // 兼容就版本老计划的创建任务
                if (string.IsNullOrEmpty(m.plan_condition)) {
                    if (GetIsPlanNeedCreateList(m)) {
                        // GetIsPlanNeedCreateList compares the date of this note time with today,
                        // so setting it to now stops a second task from being made later today.
                        m.plan_create_note_time = dateTimeNow;
                        ModelList modelList = new ModelList() {
                            uid = CState.loginShare.myUid,
                            content = m.plan_name,
                            state = Convert.ToInt32(EnumUIDoState.DoIng),
                            plan_id = key,
                            create_timeEx = dateTimeNow,
                            modify_timeEx = dateTimeNow,
                            tag_list = m.tag_list,
                            list_id = CMethod.GetTimestampNewGuid(CString.Todo_Prefix),
                        };
                        // In the format string, index 1 is plan_create_note_time and index 0 is
                        // plan_name.
                        WriteLog.WriteOneDay("根据计划创建任务", string.Format("plan_create_note_time:{1:yyyy-MM-dd HH:mm:ss} plan_name:{0}", m.plan_name, m.plan_create_note_time.Value), 2);
                        // The task is stored first, then the plan is saved through ModifyPlan so
                        // the new note time reaches the database, the map and the cloud.
                        CState.appData.appListData.CreateList(modelList);
                        m.modify_timeEx = dateTimeNow;
                        ModifyPlan(m);
                        // Today is recorded for this plan, the same day GetPlanTaskEnd would
                        // derive from the new task's create_timeEx.
                        if (!dicPlanTaskEnd.ContainsKey(key)) {
                            dicPlanTaskEnd.Add(key, new List<DateTime>());
                        }
                        if (!dicPlanTaskEnd[key].Contains(dateNow0)) {
                            dicPlanTaskEnd[key].Add(dateNow0);
                        }
                    }
                    continue;
                }
                // A plan_rule that is empty or holds the literal text "null" is treated as having
                // no rule, so no task is made for it.
                if (string.IsNullOrEmpty(m.plan_rule) || m.plan_rule == "null") {
                    continue;
                }
                ModelPlanCondition mPlanCondition = null;
                // A plan_condition that fails to deserialize is logged and that plan skipped, so
                // one bad plan does not stop the loop over the others.
                try {
                    mPlanCondition = JsonConvert.DeserializeObject<ModelPlanCondition>(m.plan_condition);
                }
                catch (Exception ex) {
                    WriteLog.Write("GetPlanTaskEnd Deserialize plan_condition", ex);
                    continue;
                }
                // GetIsNewPlanNeedCreate both makes the decision and fills listStartDt with the
                // dates to build tasks for.
                if (GetIsNewPlanNeedCreate(m, mPlanCondition)) {
                    m.plan_create_note_time = dateTimeNow;
                    // When dates were collected, the note time becomes 23:59:59 on the day of the
                    // last entry in listStartDt instead of now. Example: a weekly plan whose
                    // occurrence is tomorrow gets a note time of tomorrow 23:59:59, so on the next
                    // pass, today or tomorrow, GetIsNewPlanNeedCreate sees a note date of today or
                    // later and reports nothing due.
                    if (listStartDt.Count > 0) {
                        DateTime lastDate = listStartDt.LastOrDefault();
                        m.plan_create_note_time = new DateTime(lastDate.Year, lastDate.Month, lastDate.Day, 23, 59, 59);
                    }
                    foreach (var item in listStartDt) {
                        // A task already stored for this plan and date is not created again, so
                        // repeated passes over the same window do not duplicate tasks.
                        if (!IsPlanTodoCreated(m.plan_id, item)) {
                            // The current time goes in as the creation and modify time, and the
                            // occurrence date as the day the task's times are moved onto.
                            ModelList modelList = GetNewModelList(m, mPlanCondition, dateTimeNow, item);
                            WriteLog.WriteOneDay("根据计划创建任务", string.Format("plan_create_note_time:{1:yyyy-MM-dd HH:mm:ss} plan_name:{0}", m.plan_name, m.plan_create_note_time.Value), 2);
                            CState.appData.appListData.CreateList(modelList);
                            // Unlike the legacy path, each new task is also handed to
                            // SchedulerCenter.
                            SchedulerCenter.Instance.AddScheduleJob(modelList);
                        }
                    }
                    // The plan is saved even when every date already had a task, so the new note
                    // time is still stored.
                    m.modify_timeEx = dateTimeNow;
                    ModifyPlan(m);
                    if (!dicPlanTaskEnd.ContainsKey(key)) {
                        dicPlanTaskEnd.Add(key, new List<DateTime>());
                    }
                    // Only today is recorded here, even when the tasks were built for other dates
                    // in listStartDt.
                    if (!dicPlanTaskEnd[key].Contains(dateNow0)) {
                        dicPlanTaskEnd[key].Add(dateNow0);
                    }
                }
            }
        }
        /// <summary>
        /// 根据计划创建任务
        /// </summary>
        /// <param name="m"></param>
        /// <returns></returns>
        public bool GetIsPlanNeedCreateList(ModelPlan m) {
            // Today at midnight; every comparison in this method works on whole days.
            DateTime dateNow0 = CMethod.GetDateTimeNow().Date;
            string[] planRules = m.plan_rule.Split(new string[] { ",", }, StringSplitOptions.RemoveEmptyEntries);
            // 是否任务已创建
            bool isListCretaed = false;
            // 是否需要创建
            bool isListNeedCreate = false;
            // DateTime.Now 表示在计划创建时间内
            bool hasCreate = false;
            // hasCreate means today is a scheduled day for the plan, and isListNeedCreate means it
            // is scheduled and no task has been made for today yet; only the second one is
            // returned.
            switch (m.plan_type) {
                // An always plan is scheduled every day and needs a task unless
                // plan_create_note_time already falls on today or later.
                case (int)EnumUIPlanType.PlanTypeAlways:
                    hasCreate = true;
                    if (m.plan_create_note_time.HasValue) {
                        if (m.plan_create_note_time.Value.Date >= dateNow0) {
                            isListCretaed = true;
                        }
                    }
                    if (!isListCretaed) {
                        isListNeedCreate = true;
                    }
                    break;
                case (int)EnumUIPlanType.PlanTypeEveryWeek:
                case (int)EnumUIPlanType.PlanTypeEveryMonth: {
                        // For these two types plan_rule is a comma-separated list of numbers:
                        // weekdays 1 to 7 for weekly plans and days of the month for monthly ones.
                        // Entries that are not integers are skipped.
                        List<int> listDay = new List<int>();
                        if (!string.IsNullOrWhiteSpace(m.plan_rule)) {
                            foreach (string day in m.plan_rule.Split(new string[] { ",", }, StringSplitOptions.RemoveEmptyEntries)) {
                                if (int.TryParse(day, out int result)) {
                                    listDay.Add(result);
                                }
                            }
                        }
                        int currentDay = (int)dateNow0.DayOfWeek; // 0-周日 1-周1 2-周2 3-周3 4-周4 5-周5 6-周6
                        // Sunday is moved from 0 to 7 so the numbering runs Monday 1 to Sunday 7,
                        // as in the rule.
                        if (currentDay == 0) {
                            currentDay = 7;
                        }
                        // For monthly plans the weekday is replaced by the day of the month, so
                        // the 15th gives 15.
                        if (m.plan_type == Convert.ToInt32(EnumUIPlanType.PlanTypeEveryMonth)) {
                            currentDay = dateNow0.Day;
                        }
                        if (listDay.Contains(currentDay)) {
                            hasCreate = true;
                            if (m.plan_create_note_time.HasValue) {
                                // The note time counts as today or later only when its year, month
                                // and day are each at least today's, compared one part at a time.
                                if (m.plan_create_note_time.Value.Date.Year >= dateNow0.Year) {
                                    if (m.plan_create_note_time.Value.Date.Month >= dateNow0.Month) {
                                        if (m.plan_create_note_time.Value.Date.Day >= dateNow0.Day) {
                                            isListCretaed = true;
                                        }
                                    }
                                }
                            }
                            if (!isListCretaed) {
                                isListNeedCreate = true;
                            }
                        }
                    }
                    break;
                case (int)EnumUIPlanType.PlanTypeEveryYear:
                case (int)EnumUIPlanType.PlanTypeEveryLunarYear: {
                        // Yearly rules are comma-separated MMDD strings: "0315" gives month 3, day
                        // 15. Entries that are not exactly four characters or not numeric are
                        // skipped, and one month can hold several days.
                        Dictionary<int, List<int>> dictDay = new Dictionary<int, List<int>>();
                        if (!string.IsNullOrWhiteSpace(m.plan_rule)) {
                            foreach (string day in m.plan_rule.Split(new string[] { ",", }, StringSplitOptions.RemoveEmptyEntries)) {
                                if (day.Length == 4) {
                                    if (int.TryParse(day.Substring(0, 2), out int resultMonth) && int.TryParse(day.Substring(2, 2), out int resultDay)) {
                                        if (!dictDay.ContainsKey(resultMonth)) {
                                            dictDay.Add(resultMonth, new List<int>());
                                        }
                                        dictDay[resultMonth].Add(resultDay);
                                    }
                                }
                            }
                        }
                        // Solar month and day are used unless the plan is lunar, in which case
                        // both are replaced below.
                        int currentMonth = dateNow0.Month;
                        int currentDay = dateNow0.Day;
                        ChineseLunisolarCalendar calendar = new ChineseLunisolarCalendar();
                        if (m.plan_type == Convert.ToInt32(EnumUIPlanType.PlanTypeEveryLunarYear)) {
                            // 公历转农历,某个年份农历月份重复时,比如上例的闰六月导致此算法会增加一个月
                            int currentYear = calendar.GetYear(dateNow0);
                            int leapMonth = calendar.GetLeapMonth(currentYear);
                            currentMonth = calendar.GetMonth(dateNow0);
                            // Same leap-month adjustment as SolarToLunarByMonth: the leap month and
                            // the months after it are shifted back by one, so they compare with the
                            // month stored in the rule.
                            if (leapMonth > 0 && currentMonth >= leapMonth) {
                                currentMonth -= 1;
                            }
                            // The lunar day of the month needs no leap adjustment, only the month
                            // does.
                            currentDay = calendar.GetDayOfMonth(dateNow0);
                        }
                        // Only month and day are matched and the year is ignored, so the plan
                        // comes due once a year on each listed date.
                        if (dictDay.ContainsKey(currentMonth) && dictDay[currentMonth].Contains(currentDay)) {
                            hasCreate = true;
                            if (m.plan_create_note_time.HasValue) {
                                if (m.plan_create_note_time.Value.Date >= dateNow0) {
                                    isListCretaed = true;
                                }
                            }
                            if (!isListCretaed) {
                                isListNeedCreate = true;
                            }
                        }
                    }
                    break;
            }
            // statusText gets the created label whenever today is a scheduled day, whether or not
            // a task still needs to be made; ResourceUtils supplies the text.
            m.statusText = hasCreate ? ResourceUtils.GetResource("StrCreatedText") : "";
            return isListNeedCreate;
        }

        /// <summary>
        /// Builds an unsaved task for one occurrence of plan m: content, tags, description,
        /// position and the all-day flag come from the plan and its condition, and the condition's
        /// times are moved onto the day of baseDt. CreatePlanTask passes the current time as
        /// dateNow0, and it is used as is for the creation and modify times.
        /// </summary>
        private ModelList GetNewModelList(ModelPlan m, ModelPlanCondition planCondition, DateTime dateNow0, DateTime baseDt) {
            ModelList modelList = new ModelList();
            modelList.uid = CState.loginShare.myUid;
            // A fresh id for each task, so several tasks made from one plan never share a list_id.
            modelList.list_id = CMethod.GetTimestampNewGuid(CString.Todo_Prefix);
            modelList.content = m.plan_name;
            modelList.tag_list = m.tag_list;
            modelList.state = Convert.ToInt32(EnumUIDoState.DoIng);
            modelList.create_timeEx = dateNow0;
            modelList.modify_timeEx = dateNow0;
            modelList.describe = planCondition.describe;
            modelList.position = planCondition.position;
            modelList.list_all_day = planCondition.list_all_day;
            modelList.plan_id = m.plan_id;

            // oldTime keeps the condition's original start, from target_date or list_begin_time.
            // It stays DateTime.MinValue when neither is parsed, and the reminder code below uses
            // it as the anchor for the reminder offset.
            DateTime oldTime = DateTime.MinValue;

            // All-day tasks drop any original time and span baseDt from 00:00 to 23:59; the format
            // has no seconds, so the 23:59:59 end is written as 23:59.
            if (planCondition.list_all_day == "1") {
                // 设置预定日期
                if (!string.IsNullOrEmpty(planCondition.target_date) && DateTime.TryParse(planCondition.target_date, out oldTime)) {
                    modelList.target_date = baseDt.ToString("yyyy-MM-dd");
                }
                else if (!string.IsNullOrEmpty(planCondition.list_begin_time)) {
                    DateTime.TryParse(planCondition.list_begin_time, out oldTime);
                }
                modelList.list_begin_time = new DateTime(baseDt.Year, baseDt.Month, baseDt.Day, 0, 0, 0).ToString("yyyy-MM-dd HH:mm");
                modelList.list_end_time = new DateTime(baseDt.Year, baseDt.Month, baseDt.Day, 23, 59, 59).ToString("yyyy-MM-dd HH:mm");
            }
            else {
                if (string.IsNullOrEmpty(planCondition.list_begin_time) && string.IsNullOrEmpty(modelList.list_end_time)) {
                    modelList.target_date = string.Empty;
                    modelList.list_begin_time = string.Empty;
                    modelList.list_end_time = string.Empty;
                }
                else if (DateTime.TryParse(planCondition.list_begin_time, out oldTime) && DateTime.TryParse(planCondition.list_end_time, out DateTime oldTimeEnd)) {
                    TimeSpan timeSpan = oldTimeEnd - oldTime;
                    DateTime dt = new DateTime(baseDt.Year, baseDt.Month, baseDt.Day, oldTime.Hour, oldTime.Minute, 0);
                    modelList.list_begin_time = dt.ToString("yyyy-MM-dd HH:mm");
                    modelList.list_end_time = dt.Add(timeSpan).ToString("yyyy-MM-dd HH:mm");
                }
                else {
                    // If either time fails to parse, the task is left with no schedule at all.
                    modelList.target_date = string.Empty;
                    modelList.list_begin_time = string.Empty;
                    modelList.list_end_time = string.Empty;
                }
            }
            // A reminder is copied only when the condition has both a date and a time; otherwise
            // both fields are cleared.
            if (!string.IsNullOrEmpty(planCondition.remind_date) && !string.IsNullOrEmpty(planCondition.remind_time)) {
                if (!modelList.begin_time.HasValue || !modelList.begin_time.HasValue) {
                    // In this branch the reminder keeps its time of day and moves onto the date of
                    // baseDt.
                    modelList.remind_date = baseDt.ToString("yyyy-MM-dd");
                    modelList.remind_time = planCondition.remind_time;
                }
                else if (DateTime.TryParse(planCondition.remind_date, out DateTime newTime)) {
                    // With no original start to measure from, the reminder is placed at
                    // remind_time on baseDt.
                    if (oldTime == DateTime.MinValue) {
                        modelList.remind_date = baseDt.ToString("yyyy-MM-dd");
                        modelList.remind_time = planCondition.remind_time;
                    }
                    else {
                        // The reminder keeps its distance from the original start. Example: a
                        // start of 09:30 with a reminder at 09:00 the same day gives an offset of
                        // 30 minutes, so the new reminder is 09:00 on baseDt; a reminder set a day
                        // earlier lands on the day before baseDt.
                        if (DateTime.TryParse(planCondition.remind_date + " " + planCondition.remind_time, out DateTime newTimeToDay)) {
                            TimeSpan timeSpan = oldTime.Subtract(newTimeToDay);
                            DateTime dt = new DateTime(baseDt.Year, baseDt.Month, baseDt.Day, oldTime.Hour, oldTime.Minute, 0);
                            DateTime dtResult = dt.Subtract(timeSpan);
                            modelList.remind_date = dtResult.ToString("yyyy-MM-dd");
                            modelList.remind_time = dtResult.ToString("HH:mm");
                        }
                        else {
                            // When the combined date and time do not parse, the reminder falls
                            // back to remind_time on baseDt.
                            modelList.remind_date = baseDt.ToString("yyyy-MM-dd");
                            modelList.remind_time = planCondition.remind_time;
                        }
                    }
                }
                else {
                    // A remind_date that does not parse clears the reminder.
                    modelList.remind_date = string.Empty;
                    modelList.remind_time = string.Empty;
                }
            }
            else {
                modelList.remind_date = string.Empty;
                modelList.remind_time = string.Empty;
            }
            return modelList;
        }

        /// <summary>
        /// 获取计划是否已经创建
        /// </summary>
        /// <param name="m"></param>
        /// <returns></returns>
        public bool GetPlanIsCreated(ModelPlan m) {
            if (string.IsNullOrEmpty(m.plan_condition)) {
                return GetIsPlanNeedCreateList(m);
            }
            else {
                if (string.IsNullOrEmpty(m.plan_rule) || m.plan_rule == "null") {
                    return false;
                }
                ModelPlanCondition mPlanCondition = null;
                try {
                    mPlanCondition = JsonConvert.DeserializeObject<ModelPlanCondition>(m.plan_condition);
                }
                catch (Exception ex) {
                    WriteLog.Write("GetIsPlanNeedCreateList Deserialize plan_condition", ex);
                    return false;
                }
                return GetIsNewPlanNeedCreate(m, mPlanCondition);
            }
        }
        /// <summary>
        /// 根据计划创建任务
        /// </summary>
        /// <param name="m"></param>
        /// <returns></returns>
        public bool GetIsNewPlanNeedCreate(ModelPlan m, ModelPlanCondition planCondition) {
            DateTime dateNow0 = CMethod.GetDateTimeNow().Date;
            // Today runs from dateStart00 to dateEnd59; the windows below widen this range by
            // whole days depending on the plan type.
            DateTime dateStart00 = new DateTime(dateNow0.Year, dateNow0.Month, dateNow0.Day, 0, 0, 0);
            DateTime dateEnd59 = new DateTime(dateStart00.Year, dateStart00.Month, dateStart00.Day, 23, 59, 59);
            // 是否任务已创建
            bool isListCretaed = false;
            // 是否需要创建
            bool isListNeedCreate = false;
            // 计划任务创建时间
            DateTime dtRulesCreate = DateTime.MinValue;
            // The rule's start date is taken, in order, from target_date, then list_begin_time,
            // then midnight of modify_timeEx. If none of these applies it stays DateTime.MinValue,
            // which the branches below treat as having no anchor.
            if (!string.IsNullOrEmpty(planCondition.target_date)) {
                DateTime.TryParse(planCondition.target_date, out dtRulesCreate);
                dtRulesCreate = dtRulesCreate.AddSeconds(1); // 避免取天时，取到-1秒，即前一天23:59:59
            }
            else if (!string.IsNullOrEmpty(planCondition.list_begin_time)) {
                DateTime.TryParse(planCondition.list_begin_time, out dtRulesCreate);
            }
            else if (m.modify_timeEx.HasValue) {
                dtRulesCreate = new DateTime(m.modify_timeEx.Value.Year, m.modify_timeEx.Value.Month, m.modify_timeEx.Value.Day, 0, 0, 0);
            }
            switch (m.plan_type) {
                // Always plans look only at today. Before the first creation, a plan with no
                // anchor or with an anchor today is due at once; otherwise today must hold an
                // occurrence of the rule.
                case (int)EnumUIPlanType.PlanTypeAlways:
                    if (!m.plan_create_note_time.HasValue) {
                        if (dtRulesCreate == DateTime.MinValue) {
                            // For always plans the current time is queued, not the time of the
                            // occurrence.
                            listStartDt.Add(CMethod.GetDateTimeNow());
                            isListNeedCreate = true;
                            isListCretaed = true;
                        }
                        else if (dtRulesCreate.Date == dateStart00) {
                            listStartDt.Add(CMethod.GetDateTimeNow());
                            isListNeedCreate = true;
                            isListCretaed = true;
                        }
                        else {
                            RecurringComponent recurringComponent = new CalendarEvent();
                            RecurrencePattern recurrencePattern = new RecurrencePattern(m.plan_rule);
                            recurringComponent.RecurrenceRules.Add(recurrencePattern); // 可以多次添加
                            recurringComponent.Start = DateTimeUtils.ToCalDateTime(dtRulesCreate);
                            HashSet<Occurrence> occurrences = recurringComponent.GetOccurrences(dateStart00.AddSeconds(-1), dateEnd59);
                            if (occurrences.Count > 0) {
                                listStartDt.Add(CMethod.GetDateTimeNow());
                                isListNeedCreate = true;
                                isListCretaed = true;
                            }
                        }
                        break;
                    }
                    // After the first creation, isListCretaed reflects only what IsPlanCreated
                    // reports for the plan id, with no date involved.
                    isListCretaed = IsPlanCreated(m.plan_id);
                    if (m.plan_create_note_time.HasValue) {
                        // A note date later than 23:59:59 yesterday means a date of today or later
                        // was already recorded, so nothing is due.
                        if (m.plan_create_note_time.Value.Date > dateStart00.AddSeconds(-1)) {
                            isListNeedCreate = false;
                            break;
                        }
                    }
                    // Without an anchor an always plan is due every day; with one, the rule
                    // decides.
                    if (dtRulesCreate == DateTime.MinValue) {
                        listStartDt.Add(CMethod.GetDateTimeNow());
                        isListNeedCreate = true;
                    }
                    else {
                        RecurringComponent recurringComponent = new CalendarEvent();
                        RecurrencePattern recurrencePattern = new RecurrencePattern(m.plan_rule);
                        recurringComponent.RecurrenceRules.Add(recurrencePattern); // 可以多次添加
                        recurringComponent.Start = DateTimeUtils.ToCalDateTime(dtRulesCreate);
                        HashSet<Occurrence> occurrences = recurringComponent.GetOccurrences(dateStart00.AddSeconds(-1), dateEnd59);
                        if (occurrences.Count > 0) {
                            listStartDt.Add(CMethod.GetDateTimeNow());
                            isListNeedCreate = true;
                        }
                    }
                    break;
                case (int)EnumUIPlanType.PlanTypeEveryWeek: {
                        // Before the first creation a weekly plan with no other anchor is anchored
                        // on the plan's creation time, so create_timeEx must have a value here
                        // because .Value is read.
                        if (!m.plan_create_note_time.HasValue) {
                            if (dtRulesCreate == DateTime.MinValue) {
                                dtRulesCreate = m.create_timeEx.Value;
                            }
                            RecurringComponent recurringComponent = new CalendarEvent();
                            RecurrencePattern recurrencePattern = new RecurrencePattern(m.plan_rule);
                            recurringComponent.RecurrenceRules.Add(recurrencePattern); // 可以多次添加
                            recurringComponent.Start = DateTimeUtils.ToCalDateTime(dtRulesCreate);
                            // The window runs from yesterday 00:00 to tomorrow 23:59:59, and the
                            // start of every occurrence in it is queued, so one pass can queue
                            // more than one date.
                            HashSet<Occurrence> occurrences = recurringComponent.GetOccurrences(dateStart00.AddDays(-1), dateEnd59.AddDays(1));
                            // 如果不添加天来增加时间范围则无法获取到。
                            if (occurrences.Count > 0) {
                                foreach (var item in occurrences) {
                                    DateTime dt = item.Period.StartTime.Value;
                                    listStartDt.Add(dt);
                                }
                                isListNeedCreate = true;
                                isListCretaed = true;
                            }
                            break;
                        }
                        // 计划创建一个任务之后不允许重复创建任务，计划已完成时间不会超过计划重复的最后一个任务完成时间，对比后再创建
                        isListCretaed = IsPlanCreated(m.plan_id);
                        if (m.plan_create_note_time.HasValue) {
                            if (m.plan_create_note_time.Value.Date > dateStart00.AddSeconds(-1)) {
                                isListNeedCreate = false;
                                break;
                            }
                        }
                        // 需要显示今天创建的任务，防止点击“今天”按钮是获取不到时间区间内的任务
                        if (m.plan_create_note_time.HasValue) {
                            RecurringComponent recurringComponent = new CalendarEvent();
                            RecurrencePattern recurrencePattern = new RecurrencePattern(m.plan_rule);
                            recurringComponent.RecurrenceRules.Add(recurrencePattern); // 可以多次添加
                            recurringComponent.Start = DateTimeUtils.ToCalDateTime(dtRulesCreate);
                            // 计划最后创建时间
                            if (m.plan_create_note_time.Value.Date == dateStart00) {
                                HashSet<Occurrence> occurrences = recurringComponent.GetOccurrences(dateStart00.AddDays(1), dateEnd59.AddDays(1));
                                if (occurrences.Count > 0) {
                                    foreach (var item in occurrences) {
                                        DateTime dt = item.Period.StartTime.Value;
                                        listStartDt.Add(dt);
                                    }
                                    isListNeedCreate = true;
                                    isListCretaed = true;
                                }
                            }
                            else if (m.plan_create_note_time.Value.Date == dateStart00.AddDays(-1)) {
                                // 处理完成完成任务后创建任务，防止取不到24点之后任务
                                HashSet<Occurrence> occurrences = recurringComponent.GetOccurrences(dateStart00, dateEnd59.AddDays(1));
                                if (occurrences.Count > 0) {
                                    foreach (var item in occurrences) {
                                        DateTime dt = item.Period.StartTime.Value;
                                        listStartDt.Add(dt);
                                    }
                                    isListNeedCreate = true;
                                    isListCretaed = true;
                                }
                            }
                            else {
                                // Older note times use the same three-day window as the first
                                // creation.
                                HashSet<Occurrence> occurrences = recurringComponent.GetOccurrences(dateStart00.AddDays(-1), dateEnd59.AddDays(1));
                                if (occurrences.Count > 0) {
                                    foreach (var item in occurrences) {
                                        DateTime dt = item.Period.StartTime.Value;
                                        listStartDt.Add(dt);
                                    }
                                    isListNeedCreate = true;
                                    isListCretaed = true;
                                }
                            }
                        }
                    }
                    break;
                // Monthly plans follow the weekly scheme with a window of five days on either side
                // of today, eleven days in all, so a task can be made up to five days ahead of its
                // date.
                case (int)EnumUIPlanType.PlanTypeEveryMonth: {
                        if (!m.plan_create_note_time.HasValue) {
                            if (dtRulesCreate == DateTime.MinValue) {
                                dtRulesCreate = m.create_timeEx.Value;
                            }
                            RecurringComponent recurringComponent = new CalendarEvent();
                            RecurrencePattern recurrencePattern = new RecurrencePattern(m.plan_rule);
                            recurringComponent.RecurrenceRules.Add(recurrencePattern); // 可以多次添加
                            recurringComponent.Start = DateTimeUtils.ToCalDateTime(dtRulesCreate);
                            HashSet<Occurrence> occurrences = recurringComponent.GetOccurrences(dateStart00.AddDays(-5), dateEnd59.AddDays(5));
                            if (occurrences.Count > 0) {
                                foreach (var item in occurrences) {
                                    DateTime dt = item.Period.StartTime.Value;
                                    listStartDt.Add(dt);
                                }
                                isListNeedCreate = true;
                                isListCretaed = true;
                            }
                            break;
                        }
                        isListCretaed = IsPlanCreated(m.plan_id);
                        if (m.plan_create_note_time.HasValue) {
                            // Nothing is due while the note date lies within five days of today.
                            // Because CreatePlanTask sets the note to the last queued date, a note
                            // on some day D holds off new tasks until today is D plus six days.
                            if (m.plan_create_note_time.Value.Date >= dateStart00.AddDays(-5) && m.plan_create_note_time.Value.Date <= dateStart00.AddDays(5)) {
                                isListNeedCreate = false;
                                break;
                            }
                        }
                        RecurringComponent recurringComponentEditActive = new CalendarEvent();
                        RecurrencePattern recurrencePatternEditActive = new RecurrencePattern(m.plan_rule);
                        recurringComponentEditActive.RecurrenceRules.Add(recurrencePatternEditActive); // 可以多次添加
                        recurringComponentEditActive.Start = DateTimeUtils.ToCalDateTime(dtRulesCreate);
                        HashSet<Occurrence> occurrencesEditActive = recurringComponentEditActive.GetOccurrences(dateStart00.AddDays(-5), dateEnd59.AddDays(5));
                        if (occurrencesEditActive.Count > 0) {
                            foreach (var item in occurrencesEditActive) {
                                DateTime dt = item.Period.StartTime.Value;
                                listStartDt.Add(dt);
                            }
                            isListNeedCreate = true;
                        }
                        break;
                    }
                // Yearly plans use the same scheme with a window of 30 days on either side of
                // today.
                case (int)EnumUIPlanType.PlanTypeEveryYear: {
                        if (!m.plan_create_note_time.HasValue) {
                            if (dtRulesCreate == DateTime.MinValue) {
                                dtRulesCreate = m.create_timeEx.Value;
                            }
                            RecurringComponent recurringComponent = new CalendarEvent();
                            RecurrencePattern recurrencePattern = new RecurrencePattern(m.plan_rule);
                            recurringComponent.Start = DateTimeUtils.ToCalDateTime(dtRulesCreate);
                            recurringComponent.RecurrenceRules.Add(recurrencePattern); // 可以多次添加
                            HashSet<Occurrence> occurrences = recurringComponent.GetOccurrences(dateStart00.AddDays(-30), dateEnd59.AddDays(30));
                            if (occurrences.Count > 0) {
                                foreach (var item in occurrences) {
                                    DateTime dt = item.Period.StartTime.Value;
                                    listStartDt.Add(dt);
                                }
                                isListNeedCreate = true;
                                isListCretaed = true;
                            }
                            break;
                        }
                        isListCretaed = IsPlanCreated(m.plan_id);
                        if (m.plan_create_note_time.HasValue) {
                            // Nothing is due while the note date lies within 30 days of today.
                            if (m.plan_create_note_time.Value.Date >= dateStart00.AddDays(-30) && m.plan_create_note_time.Value.Date <= dateStart00.AddDays(30)) {
                                isListNeedCreate = false;
                                break;
                            }
                        }
                        RecurringComponent recurringComponentEditActive = new CalendarEvent();
                        RecurrencePattern recurrencePatternEditActive = new RecurrencePattern(m.plan_rule);
                        recurringComponentEditActive.Start = DateTimeUtils.ToCalDateTime(dtRulesCreate);
                        recurringComponentEditActive.RecurrenceRules.Add(recurrencePatternEditActive); // 可以多次添加
                        HashSet<Occurrence> occurrencesEditActive = recurringComponentEditActive.GetOccurrences(dateStart00.AddDays(-30), dateEnd59.AddDays(30));
                        if (occurrencesEditActive.Count > 0) {
                            foreach (var item in occurrencesEditActive) {
                                DateTime dt = item.Period.StartTime.Value;
                                listStartDt.Add(dt);
                            }
                            isListNeedCreate = true;
                        }
                        break;
                    }
                // Lunar-year plans are not expanded by Ical.Net: the first BYMONTH and BYMONTHDAY
                // values of the rule are read as a lunar month and day, and First throws if either
                // list is empty.
                case (int)EnumUIPlanType.PlanTypeEveryLunarYear: {
                        if (!m.plan_create_note_time.HasValue) {
                            RecurrencePattern recurrencePattern = new RecurrencePattern(m.plan_rule);
                            int resultMonth = recurrencePattern.ByMonth.First();
                            int resultDay = recurrencePattern.ByMonthDay.First();
                            // Each solar day from 30 days before today to 30 days after, 61 days
                            // in all, is converted to lunar; the first day that matches is queued
                            // and the loop stops, so at most one date is added.
                            for (DateTime dt = dateStart00.AddDays(-30); dt <= dateStart00.AddDays(30); dt = dt.AddDays(1)) {
                                if (resultMonth == SolarToLunarByMonth(dt) && resultDay == SolarToLunarByDay(dt)) {
                                    listStartDt.Add(dt);
                                    isListNeedCreate = true;
                                    isListCretaed = true;
                                    break;
                                }
                            }
                            break;
                        }
                        isListCretaed = IsPlanCreated(m.plan_id);
                        if (m.plan_create_note_time.HasValue) {
                            // As for yearly plans, a note date within 30 days of today means
                            // nothing is due.
                            if (m.plan_create_note_time.Value.Date >= dateStart00.AddDays(-30) && m.plan_create_note_time.Value.Date <= dateStart00.AddDays(30)) {
                                isListNeedCreate = false;
                                break;
                            }
                        }
                        RecurrencePattern patternEditActive = new RecurrencePattern(m.plan_rule);
                        int resultMonthEditActive = patternEditActive.ByMonth.First();
                        int resultDayEditActive = patternEditActive.ByMonthDay.First();
                        for (DateTime dt = dateStart00.AddDays(-30); dt <= dateStart00.AddDays(30); dt = dt.AddDays(1)) {
                            if (resultMonthEditActive == SolarToLunarByMonth(dt) && resultDayEditActive == SolarToLunarByDay(dt)) {
                                listStartDt.Add(dt);
                                isListNeedCreate = true;
                                break;
                            }
                        }
                        break;
                    }
            }
            // Unlike GetIsPlanNeedCreateList, statusText here follows isListCretaed, which is set
            // when a first creation finds a date, from IsPlanCreated on later calls, and when the
            // weekly branches find occurrences.
            m.statusText = isListCretaed ? ResourceUtils.GetResource("StrCreatedText") : "";
            return isListNeedCreate;
        }
        private bool IsPlanCreated(string planId) {
            // Asks the local task table about planId alone, without a date, unlike
            // IsPlanTodoCreated.
            return localDb.TList.IsExistPlan(planId);
        }

        private bool IsPlanTodoCreated(string planId, DateTime dt) {
            // Checked for each plan and occurrence date before CreatePlanTask creates a task, so
            // no date gets two tasks.
            return localDb.TList.IsExistPlanTodo(planId, dt);
        }
        /// <summary>
        /// 将公历转换为农历(月份)
        /// </summary>
        /// <param name="dt">公历日期</param>
        /// <returns></returns>
        private int SolarToLunarByMonth(DateTime dt) {
            // The lunar year has to be known first, because the leap month is looked up for that
            // year.
            ChineseLunisolarCalendar calendar = new ChineseLunisolarCalendar();
            int year = calendar.GetYear(dt);
            int leapMonth = calendar.GetLeapMonth(year);
            int month = calendar.GetMonth(dt);
            // In a lunar year with a leap month, the months after it are numbered one higher by
            // ChineseLunisolarCalendar. Subtracting one maps them back to ordinary month numbers,
            // so the rule's month matches. The leap month itself is also shifted back, so it
            // takes the number of the ordinary month it repeats. For example, with leapMonth 7
            // the raw month 8 becomes 7.
            if (leapMonth > 0 && month >= leapMonth) {
                month -= 1;
            }
            return month;
        }
        /// <summary>
        /// 公历转农历
        /// </summary>
        /// <param name="dt">公历日期</param>
        /// <returns></returns>
        private int SolarToLunarByDay(DateTime dt) {
            // Day numbers are not shifted by leap months, so unlike the month no adjustment is
            // made.
            ChineseLunisolarCalendar calendar = new ChineseLunisolarCalendar();
            int day = calendar.GetDayOfMonth(dt);
            return day;
        }
        /// <summary>
        /// 设置计划创建的任务的重复规则
        /// </summary>
        /// <param name="item"></param>
        public void SetListFreq(ModelList item) {
            // Copies the matching plan's plan_rule into the task's freq. The whole map is scanned,
            // and if no plan matches, freq keeps its previous value; a task with no plan_id gets
            // an empty freq.
            if (!string.IsNullOrEmpty(item.plan_id)) {
                foreach (KeyValuePair<string, ModelPlan> keyValue in CState.appData.listBingObsPlan) {
                    if (keyValue.Value.plan_id.Equals(item.plan_id)) {
                        item.freq = keyValue.Value.plan_rule;
                    }
                }
            }
            else {
                item.freq = string.Empty;
            }
        }
    }
}
