/*
 * Keeps plans in a local table named TPlan, using the HandleDB, HandleDBSelect and BatchHandleDB
 * helpers of LocalDbBase. CreateTbl builds the base columns and UpdateTbl then adds plan_color if
 * it is missing; both must run before any read, because every select lists plan_color. Reads
 * return only rows whose uid is 0 or the logged-in user's uid, while inserts and updates write the
 * logged-in uid into the row. Text values go into SQL literals with single quotes doubled.
 * plan_condition is stored with its braces doubled and is undoubled again when read.
 */
using System;
using System.Collections.Generic;

using LorroRix.Common;
using LorroRix.Model;

namespace LorroRix.Local
{
    /// <summary>
    /// 计划事件表
    /// </summary>
    public class TPlanTbl : LocalDbBase
    {
        /// <summary>
        /// Every statement in this class uses this table name, but CreateTbl spells the name out
        /// literally, so the two must be changed together.
        /// </summary>
        private const string TPlan = "TPlan";

        /// <summary>
        /// 创建表
        /// </summary>
        public void CreateTbl()
        {
            // 创建表
            HandleDB("CREATE table IF NOT EXISTS 'TPlan' ('uid' " + DBTypeInteger + ", 'plan_id' " + DBTypeString
                + ", 'plan_name' " + DBTypeString
                + ", 'plan_type' " + DBTypeInteger + ", 'plan_rule' " + DBTypeString
                + ", 'tag_list' " + DBTypeString
                + ", 'state' " + DBTypeInteger
                + ", 'create_time' " + DBTypeString + ", 'modify_time' " + DBTypeString
                + ", 'plan_create_note_time' " + DBTypeString
                + ", 'plan_condition' " + DBTypeString
                + ");");
        }

        /// <summary>
        /// 更新表
        /// </summary>
        public void UpdateTbl()
        {
            // ExistColumn is checked first because SQLite rejects ALTER TABLE ADD COLUMN for a
            // column that already exists, so this check lets UpdateTbl run on every start.
            if (!ExistColumn(TPlan, "plan_color"))
            {
                // Rows that already exist get no value in the new column, so their plan_color
                // reads back as empty text.
                HandleDB($"ALTER TABLE {TPlan} ADD COLUMN plan_color {DBTypeString}");
            }
        }

        /// <summary>
        /// 更新时间(从服务器返回时)
        /// </summary>
        public bool UpdateTimeFromServer(string planId, string serverTime, bool isCreate = false)
        {
            string sql;
            // With isCreate true, both create_time and modify_time are stamped with the server
            // time; otherwise only modify_time changes and the row keeps its local creation time.
            if (isCreate)
            {
                sql = "update " + TPlan + " set " +
                GetPair("create_time", serverTime) + "," +
                GetPair("modify_time", serverTime) +
                $" where plan_id='{planId?.Replace("'", "''")}'";
            }
            else
            {
                sql = "update " + TPlan + " set " +
                GetPair("modify_time", serverTime) +
                $" where plan_id='{planId?.Replace("'", "''")}'";
            }

            // The row is matched on plan_id alone, with no uid filter, so any row with that id is
            // updated whoever owns it.
            return HandleDB(sql);
        }

        /// <summary>
        /// 获取所有计划
        /// </summary>
        public void GetAllPlan(out Dictionary<string, ModelPlan> dicModel)
        {
            // A new dictionary is always assigned, so callers get an empty one rather than null
            // when the query fails or finds nothing.
            dicModel = new Dictionary<string, ModelPlan>();

            var sbSql = new System.Text.StringBuilder();
            sbSql.Append("Select uid,plan_id,plan_name,plan_type,plan_rule,tag_list,state,create_time,modify_time,plan_create_note_time,plan_condition,plan_color from TPlan where ");
            // The 1=1 term lets each following condition begin with " and", however many filters
            // are added.
            sbSql.Append("1=1");
            // When logged in, the query returns both shared rows with uid 0 and the user's own
            // rows; for myUid 42 the clause is "and uid in (0,42)". Without a valid login, only
            // uid 0 rows are read.
            if (CState.loginShare.IsValid())
            {
                sbSql.Append($" and uid in (0,{CState.loginShare.myUid})");
            }
            else
            {
                sbSql.Append(" and uid in (0)");
            }
            System.Data.DataTable dt = HandleDBSelect(sbSql.ToString());
            // A null table means the select failed, and the method then leaves the empty
            // dictionary in place.
            if (dt == null)
                return;
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                System.Data.DataRow dr = dt.Rows[i];
                // Formatting through "{0}" turns a NULL cell (DBNull) into an empty string instead
                // of throwing.
                string plan_id = string.Format("{0}", dr["plan_id"]);

                // Only the first row seen for a plan_id is kept, so if the same id is stored under
                // both uid 0 and the user's uid, the result depends on which row the database
                // returns first.
                if (!dicModel.ContainsKey(plan_id))
                {
                    // Empty or unparsable time text leaves the parse flag false, and create and
                    // modify times then fall back to CState.dateNullDefault.
                    bool parseResult1 = DateTime.TryParse(string.Format("{0}", dr["create_time"]), out DateTime createTime);
                    bool parseResult2 = DateTime.TryParse(string.Format("{0}", dr["modify_time"]), out DateTime modifyTime);
                    bool parseResult3 = DateTime.TryParse(string.Format("{0}", dr["plan_create_note_time"]), out DateTime createNoteTime);
                    // uid, state and plan_type must hold numeric text; an empty or NULL cell makes
                    // Convert.ToInt32 throw a FormatException, which ends the whole read.
                    // plan_condition undoes the brace doubling done by the write methods, so a
                    // stored "{{a}}" comes back as "{a}".
                    ModelPlan item = new ModelPlan()
                    {
                        uid = Convert.ToInt32(string.Format("{0}", dr["uid"])),
                        state = Convert.ToInt32(string.Format("{0}", dr["state"])),
                        plan_id = plan_id,
                        plan_name = string.Format("{0}", dr["plan_name"]),
                        plan_type = Convert.ToInt32(string.Format("{0}", dr["plan_type"])),
                        plan_rule = string.Format("{0}", dr["plan_rule"]),
                        tag_list = CMethod.DeserializeJson(string.Format("{0}", dr["tag_list"])),
                        create_timeEx = parseResult1 ? createTime : CState.dateNullDefault,
                        modify_timeEx = parseResult2 ? modifyTime : CState.dateNullDefault,
                        plan_condition = string.Format("{0}", dr["plan_condition"]).Replace("{{", "{").Replace("}}", "}"),
                        plan_color = string.Format("{0}", dr["plan_color"]),
                    };
                    // Unlike the other two times, plan_create_note_time has no fallback; when its
                    // text does not parse it keeps the ModelPlan default.
                    if (parseResult3)
                        item.plan_create_note_time = createNoteTime;
                    dicModel.Add(plan_id, item);
                }

            }
        }
        /// <summary>
        /// 通过planId获取计划
        /// </summary>
        public ModelPlan GetPlanById(string planId)
        {

            var sbSql = new System.Text.StringBuilder();
            sbSql.Append("Select uid,plan_id,plan_name,plan_type,plan_rule,tag_list,state,create_time,modify_time,plan_create_note_time,plan_condition,plan_color from TPlan where ");
            sbSql.Append("1=1");
            // The id is quoted with its single quotes doubled, so ab'c becomes 'ab''c' in the
            // where clause.
            sbSql.Append($" and plan_id = '{planId?.Replace("'", "''")}'");
            // This uses the same uid scope as GetAllPlan, so a plan stored under some other uid is
            // reported as not found.
            if (CState.loginShare.IsValid())
            {
                sbSql.Append($" and uid in (0,{CState.loginShare.myUid})");
            }
            else
            {
                sbSql.Append(" and uid in (0)");
            }
            System.Data.DataTable dt = HandleDBSelect(sbSql.ToString());
            // Null is returned both when the select fails and when no row matches, and callers
            // cannot tell the two cases apart.
            if (dt == null)
                return null;
            if (dt.Rows.Count == 0)
                return null;
            // If several rows match, only the first one returned is mapped.
            System.Data.DataRow dr = dt.Rows[0];
            string plan_id = string.Format("{0}", dr["plan_id"]);
            bool parseResult1 = DateTime.TryParse(string.Format("{0}", dr["create_time"]), out DateTime createTime);
            bool parseResult2 = DateTime.TryParse(string.Format("{0}", dr["modify_time"]), out DateTime modifyTime);
            // Times are mapped as in GetAllPlan: a failed create or modify parse becomes
            // CState.dateNullDefault, and plan_create_note_time is set only when it parses.
            bool parseResult3 = DateTime.TryParse(string.Format("{0}", dr["plan_create_note_time"]), out DateTime createNoteTime);
            ModelPlan planItem = new ModelPlan()
            {
                uid = Convert.ToInt32(string.Format("{0}", dr["uid"])),
                state = Convert.ToInt32(string.Format("{0}", dr["state"])),
                plan_id = plan_id,
                plan_name = string.Format("{0}", dr["plan_name"]),
                plan_type = Convert.ToInt32(string.Format("{0}", dr["plan_type"])),
                plan_rule = string.Format("{0}", dr["plan_rule"]),
                tag_list = CMethod.DeserializeJson(string.Format("{0}", dr["tag_list"])),
                create_timeEx = parseResult1 ? createTime : CState.dateNullDefault,
                modify_timeEx = parseResult2 ? modifyTime : CState.dateNullDefault,
                plan_condition = string.Format("{0}", dr["plan_condition"]).Replace("{{", "{").Replace("}}", "}"),
                plan_color = string.Format("{0}", dr["plan_color"]),
            };
            if (parseResult3)
                planItem.plan_create_note_time = createNoteTime;
            return planItem;
        }
        /// <summary>
        /// 判断某个计划Id是否存在
        /// </summary>
        public bool IsExistData(string planId)
        {

            var sbSql = new System.Text.StringBuilder();
            // count(*) always yields one row even when nothing matches, so the row checks below
            // only cover a failed select.
            sbSql.Append("Select count(*) as count from TPlan where ");
            sbSql.Append("1=1");
            sbSql.Append($" and plan_id = '{planId?.Replace("'", "''")}'");
            // This uses the same uid scope as the reads, so an id stored only under another uid
            // counts as absent.
            if (CState.loginShare.IsValid())
            {
                sbSql.Append($" and uid in (0,{CState.loginShare.myUid})");
            }
            else
            {
                sbSql.Append(" and uid in (0)");
            }
            System.Data.DataTable dt = HandleDBSelect(sbSql.ToString());
            if (dt == null)
                return false;
            if (dt.Rows.Count == 0)
                return false;

            System.Data.DataRow dr = dt.Rows[0];
            // The result is true when at least one row matches within that scope; a failed select
            // also gives false.
            return Convert.ToInt32(string.Format("{0}", dr["count"])) > 0;
        }
        /// <summary>
        /// 创建计划
        /// </summary>
        public bool CreatePlan(ModelPlan item)
        {
            var sbSql = new System.Text.StringBuilder();
            System.Text.StringBuilder sbSql_1 = new System.Text.StringBuilder();
            System.Text.StringBuilder sbSql_2 = new System.Text.StringBuilder();
            // Column names and literal values are paired in one dictionary and split into the two
            // lists in the same loop, so each value lands under its own column whatever order the
            // entries come out in.
            Dictionary<string, string> dicPair = new Dictionary<string, string>();
            // 插入
            sbSql.AppendFormat("insert into " + TPlan + " ");
            // The new row is owned by the logged-in uid from CState, not by item.uid.
            dicPair.Add("uid", $"'{CState.loginShare.myUid}'");
            dicPair.Add("plan_id", $"'{item.plan_id?.Replace("'", "''")}'");
            // A null time is written as the empty literal ''; otherwise TimeCov formats it. When
            // read back, '' fails to parse and becomes CState.dateNullDefault.
            dicPair.Add("create_time", $"'{(item.create_timeEx == null ? "" : TimeCov.ToDateTimeStr(item.create_timeEx, true))}'");
            dicPair.Add("modify_time", $"'{(item.modify_timeEx == null ? "" : TimeCov.ToDateTimeStr(item.modify_timeEx, true))}'");
            // plan_name is required: it is used without a null check, so a null name throws before
            // anything is written.
            string plan_name = item.plan_name.Replace("'", "''");
            dicPair.Add("plan_name", $"'{plan_name}'");
            dicPair.Add("plan_create_note_time", $"'{(item.plan_create_note_time == null ? "" : TimeCov.ToDateTimeStr(item.plan_create_note_time, true))}'");
            dicPair.Add("state", $"'{item.state}'");
            dicPair.Add("plan_type", $"'{item.plan_type}'");
            dicPair.Add("plan_rule", $"'{item.plan_rule?.Replace("'", "''")}'");
            // tag_list is stored as JSON text from CMethod.SerializeJson and is turned back by
            // CMethod.DeserializeJson when read.
            dicPair.Add("tag_list", $"'{CMethod.SerializeJson(item.tag_list)?.Replace("'", "''")}'");
            // Braces are doubled here and undoubled on read, so {"k":1} is stored as {{"k":1}}; a
            // null or empty condition is stored as ''.
            string plan_condition = String.Empty;
            if (!string.IsNullOrEmpty(item.plan_condition))
            {
                plan_condition = item.plan_condition.Replace("{", "{{").Replace("}", "}}");
            }
            dicPair.Add("plan_condition", $"'{plan_condition.Replace("'", "''")}'");
            // A comma is added before every pair except the first, giving for example
            // "(uid,plan_id,...) values ('42','p1',...)".
            foreach (KeyValuePair<string, string> item_Pair in dicPair)
            {
                if (sbSql_1.Length > 0)
                {
                    sbSql_1.AppendFormat(",");
                    sbSql_2.AppendFormat(",");
                }
                sbSql_1.AppendFormat($"{item_Pair.Key}");
                sbSql_2.Append(item_Pair.Value);
            }
            sbSql.AppendFormat("({0}) values ({1})", sbSql_1, sbSql_2);

            // plan_color is not part of the insert, so the new row has no color until
            // ModifyPlanColor runs.
            return HandleDB(sbSql.ToString());
        }
        /// <summary>
        /// 批量创建计划
        /// </summary>
        public void CreatePlans(Dictionary<string, ModelPlan> items)
        {
            // A null or empty dictionary returns before any SQL is built.
            if (items == null || items.Count == 0)
                return;
            var sqlList = new List<string>();
            // Only the dictionary values are used; its keys play no part in the statements.
            foreach (var item in items.Values)
            {
                var sbSql = new System.Text.StringBuilder();
                System.Text.StringBuilder sbSql_1 = new System.Text.StringBuilder();
                System.Text.StringBuilder sbSql_2 = new System.Text.StringBuilder();
                Dictionary<string, string> dicPair = new Dictionary<string, string>();
                // 插入
                sbSql.AppendFormat("insert into " + TPlan + " ");
                dicPair.Add("uid", $"{CState.loginShare.myUid}");
                dicPair.Add("plan_id", $"'{item.plan_id?.Replace("'", "''")}'");
                dicPair.Add("create_time", $"'{(item.create_timeEx == null ? "" : TimeCov.ToDateTimeStr(item.create_timeEx, true))}'");
                dicPair.Add("modify_time", $"'{(item.modify_timeEx == null ? "" : TimeCov.ToDateTimeStr(item.modify_timeEx, true))}'");
                string plan_name = item.plan_name.Replace("'", "''");
                dicPair.Add("plan_name", $"'{plan_name}'");
                dicPair.Add("plan_create_note_time", $"'{(item.plan_create_note_time == null ? "" : TimeCov.ToDateTimeStr(item.plan_create_note_time, true))}'");
                dicPair.Add("state", $"'{item.state}'");
                dicPair.Add("plan_type", $"'{item.plan_type}'");
                dicPair.Add("plan_rule", $"'{item.plan_rule?.Replace("'", "''")}'");
                dicPair.Add("tag_list", $"'{CMethod.SerializeJson(item.tag_list)?.Replace("'", "''")}'");
                string plan_condition = String.Empty;
                if (!string.IsNullOrEmpty(item.plan_condition))
                {
                    plan_condition = item.plan_condition.Replace("{", "{{").Replace("}", "}}");
                }
                dicPair.Add("plan_condition", $"'{plan_condition.Replace("'", "''")}'");
                foreach (KeyValuePair<string, string> item_Pair in dicPair)
                {
                    if (sbSql_1.Length > 0)
                    {
                        sbSql_1.AppendFormat(",");
                        sbSql_2.AppendFormat(",");
                    }
                    sbSql_1.AppendFormat($"{item_Pair.Key}");
                    sbSql_2.Append(item_Pair.Value);
                }
                sbSql.AppendFormat("({0}) values ({1})", sbSql_1, sbSql_2);
                // One insert statement per plan is collected, so all of them reach BatchHandleDB
                // in a single call.
                sqlList.Add(sbSql.ToString());
            }

            // The method returns nothing, so the outcome of the batch is not passed back to the
            // caller.
            BatchHandleDB(sqlList);
        }
        /// <summary>
        /// 修改计划
        /// </summary>
        public bool ModifyPlan(ModelPlan item)
        {
            string plan_name = item.plan_name;
            // The same brace doubling as in CreatePlan keeps the stored condition readable by
            // GetAllPlan and GetPlanById.
            string plan_condition = String.Empty;
            if (!string.IsNullOrEmpty(item.plan_condition))
            {
                plan_condition = item.plan_condition.Replace("{", "{{").Replace("}", "}}");
            }
            // Every column except plan_id and plan_color is rewritten, including uid, so a plan
            // read under uid 0 belongs to the logged-in user once it has been modified.
            string sqlStr = "update " + TPlan + " set " +
                GetPair("uid", CState.loginShare.myUid) + "," +
                GetPair("create_time", item.create_timeEx) + "," +
                GetPair("modify_time", item.modify_timeEx) + "," +
                GetPair("plan_create_note_time", item.plan_create_note_time) + "," +
                GetPair("plan_name", plan_name) + "," +
                GetPair("state", item.state) + "," +
                GetPair("plan_type", item.plan_type) + "," +
                GetPair("plan_rule", item.plan_rule) + "," +
                GetPair("plan_condition", plan_condition) + "," +
                GetPair("tag_list", CMethod.SerializeJson(item.tag_list)) +
                $" where plan_id='{item.plan_id?.Replace("'", "''")}'"
                ;

            // The row is matched on plan_id alone; if no row has that id, nothing is changed.
            return HandleDB(sqlStr);
        }
        /// <summary>
        /// 修改计划
        /// </summary>
        public void ModifyPlans(Dictionary<string, ModelPlan> items)
        {
            // A null or empty dictionary returns without touching the database.
            if (items == null || items.Count == 0)
                return;
            var sqlList = new List<string>();
            foreach (var item in items.Values)
            {
                string plan_name = item.plan_name;
                string plan_condition = String.Empty;
                if (!string.IsNullOrEmpty(item.plan_condition))
                {
                    plan_condition = item.plan_condition.Replace("{", "{{").Replace("}", "}}");
                }
                // Each statement is built exactly as in ModifyPlan, so uid is again replaced by
                // the logged-in user's uid.
                string sqlStr =
                    "update " + TPlan + " set "
                    + GetPair("uid", CState.loginShare.myUid) + ","
                    + GetPair("create_time", item.create_timeEx) + "," +
                    GetPair("modify_time", item.modify_timeEx) + "," +
                    GetPair("plan_create_note_time", item.plan_create_note_time) + "," +
                    GetPair("plan_name", plan_name) + "," +
                    GetPair("state", item.state) + "," +
                    GetPair("plan_type", item.plan_type) + "," +
                    GetPair("plan_rule", item.plan_rule) + "," +
                    GetPair("plan_condition", plan_condition) + "," +
                    GetPair("tag_list", CMethod.SerializeJson(item.tag_list))
                    + $" where plan_id='{item.plan_id?.Replace("'", "''")}'";
                sqlList.Add(sqlStr);
            }

            // All updates go to BatchHandleDB together, and no result is returned.
            BatchHandleDB(sqlList);
        }
        /// <summary>
        /// 修改计划颜色
        /// </summary>
        public bool ModifyPlanColor(string planId, string planColor)
        {
            // Only plan_color changes. The row must already exist, and UpdateTbl must have added
            // the column.
            string sqlStr =
                "update " + TPlan + " set "
                + GetPair("plan_color", planColor)
                + $" where plan_id = '{planId?.Replace("'", "''")}'";
            return HandleDB(sqlStr);
        }
        /// <summary>
        /// 删除计划
        /// </summary>
        public bool DeletePlan(ModelPlan item, bool isDelLoc)
        {
            string sqlStr;
            // With isDelLoc true the row is removed outright. With false the row is kept and only
            // uid, the two times, plan_name and state are rewritten from item, leaving the rule,
            // tags and condition unchanged.
            if (isDelLoc)
                sqlStr = $"delete from [{TPlan}] where [plan_id]='{item.plan_id?.Replace("'", "''")}'";
            else
            {
                sqlStr = "update " + TPlan + " set " +
                    GetPair("uid", CState.loginShare.myUid) + "," +
                    GetPair("create_time", item.create_timeEx) + "," +
                    GetPair("modify_time", item.modify_timeEx) + "," +
                    GetPair("plan_name", item.plan_name) + "," +
                    GetPair("state", item.state) + $" where plan_id='{item.plan_id?.Replace("'", "''")}'";
            }

            return HandleDB(sqlStr);
        }
        /// <summary>
        /// 批量删除计划
        /// </summary>
        public bool DeletePlans(List<string> idList)
        {
            // A null or empty list counts as success and runs no SQL.
            if (idList == null || idList.Count == 0) return true;
            // This builds a quoted in-list: ["a","b'c"] becomes 'a','b''c', and a null id becomes
            // an empty '' entry.
            string ids = $"'{string.Join("','", idList.ConvertAll(id => id?.Replace("'", "''")))}'";
            // Rows are deleted by id regardless of their uid.
            string sql = $"delete from {TPlan} where plan_id in ({ids})";
            return HandleDB(sql);
        }
        /// <summary>
        /// 清理用户计划
        /// </summary>
        public bool ClearPlan(long uid)
        {
            // This removes every row with that uid; passing 0 clears the shared rows that every
            // reader also sees.
            string sqlStr = $"delete from {TPlan} where uid={uid}";
            return HandleDB(sqlStr);
        }
    }
}
