/*
 * Stores schedule events in a local TProgramme table, identified by calendar_id and event_id and
 * stamped with the logged-in uid. CreateTbl builds the base columns and UpdateTbl adds
 * event_color; GetAllProgramme reads that column and ModifyProgrammeColor writes it, so UpdateTbl
 * must run first. Reads return only the current user's rows, or rows with uid 0 when no login is
 * valid. Updates are limited to the current uid, while deletes by calendar or event match on ids
 * alone.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;

using LorroRix.Common;
using LorroRix.Model;

namespace LorroRix.Local
{
    /// <summary>
    /// 事件流水表
    /// </summary>
    public class TProgrammeTbl : LocalDbBase
    {
        /// <summary>
        /// This must match the table name spelled out in CreateTbl.
        /// </summary>
        private const string TProgramme = "TProgramme";

        /// <summary>
        /// 创建表
        /// </summary>
        public void CreateTbl()
        {
            // 创建表
            HandleDB("CREATE table IF NOT EXISTS 'TProgramme' ('uid' " + DBTypeInteger + ", 'calendar_id' " + DBTypeString
                + ", 'event_id' " + DBTypeString + ", 'content' " + DBTypeString
                + ", 'target_date' " + DBTypeString + ", 'remind_date' " + DBTypeString
                + ", 'remind_time' " + DBTypeString+ ", 'tag_list' " + DBTypeString
                + ", 'list_begin_time' " + DBTypeString
                + ", 'list_end_time' " + DBTypeString + ", 'list_all_day' " + DBTypeString
                + ", 'rule_text' " + DBTypeString
                + ");");
        }

        /// <summary>
        /// 更新表
        /// </summary>
        public void UpdateTbl()
        {
            // Checking first keeps this from failing on a second run, since SQLite rejects adding
            // a column that already exists.
            if (!ExistColumn(TProgramme, "event_color"))
            {
                HandleDB($"ALTER TABLE {TProgramme} ADD COLUMN event_color {DBTypeString}");
            }
        }

        /// <summary>
        /// 删除事件
        /// </summary>
        public void DeleteProgrammeByCalendar(ModelCalendar model)
        {
            // This removes every event of the calendar, regardless of uid.
            HandleDB($"delete from {TProgramme} where calendar_id='{model.calendar_id?.Replace("'", "''")}'");

        }

        /// <summary>
        /// 删除事件
        /// </summary>
        public void DeleteProgrammeByCalendarId(string calendar_id)
        {
            // This works like DeleteProgrammeByCalendar but takes the id directly; a null id
            // matches calendar_id ''.
            HandleDB($"delete from {TProgramme} where calendar_id='{calendar_id?.Replace("'", "''")}'");

        }
        /// <summary>
        /// 删除所有数据
        /// </summary>
        public void DeleteAllProgramme()
        {
            // This empties the table for all users.
            HandleDB($"delete from {TProgramme}");

        }
        /// <summary>
        /// 删除事件
        /// </summary>
        public bool DeleteProgramme(ModelSchedule model)
        {
            // Both calendar_id and event_id must match, so the same event id in another calendar
            // is kept.
            return HandleDB($"delete from {TProgramme} where calendar_id='{model.calendar_id?.Replace("'", "''")}' and event_id='{model.event_id?.Replace("'", "''")}'");
        }
        /// <summary>
        /// 创建事件
        /// </summary>
        public void CreateProgramme(ModelSchedule model)
        {

            var sbSql = new System.Text.StringBuilder();
            System.Text.StringBuilder sbSql_1 = new System.Text.StringBuilder();
            System.Text.StringBuilder sbSql_2 = new System.Text.StringBuilder();
            Dictionary<string, string> dicPair = new Dictionary<string, string>();
            // 插入
            sbSql.AppendFormat("insert into " + TProgramme + " ");
            // The owner is always the logged-in uid from CState.
            dicPair.Add("uid", $"'{CState.loginShare.myUid}'");
            dicPair.Add("calendar_id", $"'{model.calendar_id?.Replace("'", "''")}'");
            dicPair.Add("event_id", $"'{model.event_id?.Replace("'", "''")}'");
            // content is required because it is used without a null check. The serialized tag_list
            // must also be non-null, or a NullReferenceException is thrown before any SQL runs.
            dicPair.Add("content", $"'{model.content.Replace("'","''")}'");
            dicPair.Add("target_date", $"'{model.target_date?.Replace("'", "''")}'");
            dicPair.Add("remind_date", $"'{model.remind_date?.Replace("'", "''")}'");
            dicPair.Add("remind_time", $"'{model.remind_time?.Replace("'", "''")}'");
            dicPair.Add("tag_list", $"'{CMethod.SerializeJson(model.tag_list).Replace("'", "''")}'");
            dicPair.Add("list_begin_time", $"'{model.list_begin_time?.Replace("'", "''")}'");
            dicPair.Add("list_end_time", $"'{model.list_end_time?.Replace("'", "''")}'");
            dicPair.Add("list_all_day", $"'{model.list_all_day}'");
            dicPair.Add("rule_text", $"'{model.rule_text?.Replace("'", "''")}'");
            // Columns and values come from the same dictionary in the same loop, so they stay
            // paired.
            foreach (KeyValuePair<string, string> item_Pair in dicPair)
            {
                if (sbSql_1.Length > 0)
                {
                    sbSql_1.AppendFormat(",");
                    sbSql_2.AppendFormat(",");
                }
                sbSql_1.Append(item_Pair.Key);
                sbSql_2.Append(item_Pair.Value);
            }
            sbSql.AppendFormat("({0}) values ({1})", sbSql_1, sbSql_2);
            // The HandleDB result is dropped, so callers cannot see whether the insert succeeded.
            HandleDB(sbSql.ToString());
        }
        /// <summary>
        /// 修改事件
        /// </summary>
        public bool ModifyProgramme(ModelSchedule item)
        {
            // Rows are matched only by the current uid and event_id, so an event id present in
            // several calendars is updated in all of them. event_color is left unchanged.
            string sqlStr =
                "update " + TProgramme + " set "
                + GetPair("content", item.content) + ","
                + GetPair("target_date", item.target_date) + ","
                + GetPair("remind_date", item.remind_date) + ","
                + GetPair("remind_time", item.remind_time) + ","
                + GetPair("tag_list", CMethod.SerializeJson(item.tag_list)) + ","
                + GetPair("list_begin_time", item.list_begin_time) + ","
                + GetPair("list_end_time", item.list_end_time) + ","
                + GetPair("list_all_day", item.list_all_day) + ","
                + GetPair("rule_text", item.rule_text)
                + $" where uid='{CState.loginShare.myUid}' and event_id='{item.event_id?.Replace("'", "''")}'";
            return HandleDB(sqlStr);
        }
        /// <summary>
        /// 修改事件颜色
        /// </summary>
        public bool ModifyProgrammeColor(ModelSchedule item)
        {

            // Only event_color changes, using the same uid and event_id match as ModifyProgramme.
            string sqlStr =
                "update " + TProgramme + " set "
                + GetPair("event_color", item.event_color)
                + $" where uid='{CState.loginShare.myUid}' and event_id='{item.event_id?.Replace("'", "''")}'";
            return HandleDB(sqlStr);
        }
        /// <summary>
        /// 获取所有日程事件
        /// </summary>
        public void GetAllProgramme(out List<ModelSchedule> dicModel)
        {
            dicModel = new List<ModelSchedule>();

            var sbSql = new System.Text.StringBuilder();
            // event_color is selected, so UpdateTbl must have added that column before this runs.
            sbSql.Append($"Select calendar_id,event_id,content,tag_list,target_date,remind_date,remind_time,list_begin_time,list_end_time,list_all_day,rule_text,event_color from {TProgramme} where ");
            sbSql.Append($" 1=1 ");
            // Unlike the plan reads, shared uid 0 rows are not included for a logged-in user; for
            // myUid 42 the clause is "and uid in (42)".
            if (CState.loginShare.IsValid())
            {
                sbSql.Append($" and uid in ({CState.loginShare.myUid})");
            }
            else
            {
                sbSql.Append(" and uid in (0)");
            }
            System.Data.DataTable dt = HandleDBSelect(sbSql.ToString());
            if (dt == null)
                return;
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                System.Data.DataRow dr = dt.Rows[i];
                // list_all_day must hold numeric text; it is inserted as a quoted number such as
                // '1', but an empty or NULL cell makes Convert.ToInt32 throw.
                ModelSchedule item = new ModelSchedule()
                {
                    calendar_id = string.Format("{0}", dr["calendar_id"]),
                    event_id = string.Format("{0}", dr["event_id"]),
                    content = string.Format("{0}", dr["content"]),
                    tag_list = CMethod.DeserializeJson(string.Format("{0}", dr["tag_list"])),
                    target_date = string.Format("{0}", dr["target_date"]),
                    remind_date = string.Format("{0}", dr["remind_date"]),
                    remind_time = string.Format("{0}", dr["remind_time"]),
                    list_begin_time = string.Format("{0}", dr["list_begin_time"]),
                    list_end_time = string.Format("{0}", dr["list_end_time"]),
                    list_all_day = Convert.ToInt32(string.Format("{0}", dr["list_all_day"])),
                    rule_text = string.Format("{0}", dr["rule_text"]),
                    event_color = string.Format("{0}", dr["event_color"]),
                };
                // Every row is added, with no removal of duplicates by event_id.
                dicModel.Add(item);

            }
        }
        /// <summary>
        /// 清理用户数据
        /// </summary>
        public bool ClearProgramme(long uid)
        {
            // This deletes every event owned by that uid, across all calendars.
            return HandleDB($"delete from {TProgramme} where uid={uid}");
        }
    }
}
