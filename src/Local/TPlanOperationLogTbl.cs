/*
 * Keeps a local log of plan operations in TPlanOperationLog, with submit_state separating entries
 * still waiting (0) from submitted ones. CreateTPlanOperationLog appends an entry for the current
 * user; GetNotSuccessIdList and GetNotSuccessList read that user's waiting entries back, and
 * DeletePendingLog and GetPendingOperationType act on one plan's waiting entries. All SQL goes
 * through the inherited HandleDB and HandleDBSelect.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using LorroRix.Common;
using LorroRix.Model;

namespace LorroRix.Local
{
    /// <summary>
    /// TPlanOperationLogTbl
    /// </summary>
    public class TPlanOperationLogTbl : LocalDbBase
    {
        /// <summary>
        /// Doubles single quotes so the value fits inside a '...' literal; null becomes empty text.
        /// </summary>
        private static string SqlText(object value)
        {
            return String.Format("{0}", value).Replace("'", "''");
        }

        public void CreateTbl()
        {
            // The autoincrement ID gives each entry its own key, so one plan can have several
            // entries; GetNotSuccessList returns it as ModelPlanLog.id.
            HandleDB("CREATE table IF NOT EXISTS 'TPlanOperationLog' (" +
                "'ID' INTEGER PRIMARY KEY AUTOINCREMENT, " +
                "'uid' INTEGER, " +
                "'plan_id' TEXT, " +
                "'plan_name' TEXT, " +
                "'plan_type' INTEGER, " +
                "'plan_rule' TEXT, " +
                "'tag_list' TEXT, " +
                "'state' INTEGER, " +
                "'plan_create_note_time' TEXT, " +
                "'plan_condition' TEXT, " +
                "'create_time' TEXT, " +
                "'operation' INTEGER, " + // 0=ADD, 1=EDIT, 2=DELETE
                "'submit_state' INTEGER);"  // submit_state: 0=等待提交(未提交), 1=提交成功(已提交)
            );
        }

        public void UpdateTbl()
        {
        }

        // 获取 submit_state=0 的 plan_id 列表
        public void GetNotSuccessIdList(out List<string> idList)
        {
            idList = new List<string>();

            StringBuilder bufferStr = new StringBuilder();
            // DISTINCT lists a plan once even with several waiting entries; the out list is
            // created first, so it is empty rather than null on a failed query.
            bufferStr.Append("Select DISTINCT plan_id from TPlanOperationLog where ");
            bufferStr.Append("1=1");
            bufferStr.AppendFormat(" and uid = {0}", CState.loginShare.myUid);
            bufferStr.AppendFormat(" and submit_state = {0}", 0);

            DataTable ds = HandleDBSelect(bufferStr.ToString());
            if (ds == null)
            {
                return;
            }
            for (int i = 0; i < ds.Rows.Count; i++)
            {
                DataRow row = ds.Rows[i];
                idList.Add(String.Format("{0}", row["plan_id"]));
            }
        }

        // 获取 submit_state=0 的 List<ModelPlanLog>
        public void GetNotSuccessList(out List<ModelPlanLog> planLogs)
        {
            planLogs = new List<ModelPlanLog>();

            StringBuilder bufferStr = new StringBuilder();
            bufferStr.Append("Select ID,uid,plan_id,plan_name,plan_type,plan_rule,tag_list,state,plan_create_note_time,plan_condition,create_time,operation,submit_state from TPlanOperationLog where ");
            bufferStr.Append("1=1");
            bufferStr.AppendFormat(" and uid = {0}", CState.loginShare.myUid);
            bufferStr.AppendFormat(" and submit_state = {0}", 0);
            // create_time is TEXT, so this sorts by the string form ToDateTimeStr wrote.
            bufferStr.Append(" order by create_time ASC"); // 按最近时间升序。 最近的时间为最后
            DataTable ds = HandleDBSelect(bufferStr.ToString());
            if (ds == null)
            {
                return;
            }

            for (int i = 0; i < ds.Rows.Count; i++)
            {
                DataRow row = ds.Rows[i];
                // A NULL create_time formats as empty text, fails TryParse and becomes
                // CState.dateNullDefault.
                bool isSucc1 = DateTime.TryParse(String.Format("{0}", row["create_time"]), out DateTime create_time);
                bool isSucc2 = DateTime.TryParse(String.Format("{0}", row["plan_create_note_time"]), out DateTime plan_create_note_time);

                // plan_condition had its braces doubled on write and they are undone here, so {a}
                // stored as {{a}} reads back as {a}.
                planLogs.Add(new ModelPlanLog
                {
                    id = Convert.ToInt32(String.Format("{0}", row["ID"])),
                    uid = Convert.ToInt32(String.Format("{0}", row["uid"])),
                    plan_id = String.Format("{0}", row["plan_id"]),
                    plan_name = String.Format("{0}", row["plan_name"]),
                    plan_type = Convert.ToInt32(String.Format("{0}", row["plan_type"])),
                    plan_rule = String.Format("{0}", row["plan_rule"]),
                    tag_list = CMethod.DeserializeJson(String.Format("{0}", row["tag_list"])),
                    state = Convert.ToInt32(String.Format("{0}", row["state"])),
                    plan_condition = String.Format("{0}", row["plan_condition"]).Replace("{{", "{").Replace("}}", "}"),
                    plan_create_note_time = isSucc2 ? plan_create_note_time : CState.dateNullDefault,  //不能为 DateTime? create_time:  否则会要求装箱
                    create_timeEx = isSucc1 ? create_time : CState.dateNullDefault,
                    operation = Convert.ToInt32(String.Format("{0}", row["operation"])),
                    submitState = Convert.ToInt32(String.Format("{0}", row["submit_state"])),
                });
            }
        }

        #region Create

        /// <summary>
        /// Appends one entry for item with the given operation code and submit state under the
        /// current user's uid; earlier entries for the same plan stay in place.
        /// </summary>
        public bool CreateTPlanOperationLog(ModelPlan item, int operation, int submitState = 0)
        {
            StringBuilder bufferStr = new StringBuilder();
            StringBuilder bufferTitle = new StringBuilder();
            StringBuilder bufferValue = new StringBuilder();
            Dictionary<string, string> keyvalue = new Dictionary<string, string>();

            bufferStr.AppendFormat("insert into TPlanOperationLog ");
            keyvalue.Add("uid", String.Format("'{0}'", CState.loginShare.myUid));
            keyvalue.Add("plan_id", String.Format("'{0}'", SqlText(item.plan_id)));
            // Quotes and braces are both doubled; a null plan_name throws here, while a null or
            // empty plan_condition is stored as ''.
            string name = item.plan_name.Replace("'", "''").Replace("{", "{{").Replace("}", "}}");
            keyvalue.Add("plan_name", String.Format("'{0}'", name));
            keyvalue.Add("plan_type", String.Format("'{0}'", item.plan_type));
            keyvalue.Add("plan_rule", String.Format("'{0}'", SqlText(item.plan_rule)));
            // tag_list is stored as JSON text from CMethod.SerializeJson and read back through
            // CMethod.DeserializeJson.
            keyvalue.Add("tag_list", String.Format("'{0}'", SqlText(CMethod.SerializeJson(item.tag_list))));
            keyvalue.Add("state", String.Format("'{0}'", item.state));
            keyvalue.Add("plan_create_note_time", String.Format("'{0}'", item.plan_create_note_time == null ? "" : item.plan_create_note_time.ToDateTimeStr(true))); //DateTime? 返回的是string 而不是DateTime. 且为空则返回""，而不是null
            string condition = string.Empty;
            if (!String.IsNullOrEmpty(item.plan_condition))
            {
                condition = item.plan_condition.Replace("'", "''").Replace("{", "{{").Replace("}", "}}");
            }
            keyvalue.Add("plan_condition", String.Format("'{0}'", condition));
            // A null create_timeEx is written as an unquoted SQL NULL, whereas a null
            // plan_create_note_time above is written as ''.
            keyvalue.Add("create_time", item.create_timeEx == null ? "NULL" : String.Format("'{0}'", item.create_timeEx.ToDateTimeStr(true)));
            keyvalue.Add("operation", String.Format("'{0}'", operation));
            keyvalue.Add("submit_state", String.Format("'{0}'", submitState));

            // Names and values come from the same pairs, so columns and values stay aligned.
            foreach (var kv in keyvalue)
            {
                if (bufferTitle.Length > 0)
                {
                    bufferTitle.AppendFormat(",");
                    bufferValue.AppendFormat(",");
                }
                bufferTitle.Append(kv.Key);
                bufferValue.Append(kv.Value);
            }

            bufferStr.AppendFormat("({0}) values ({1})", bufferTitle, bufferValue);
            bool isSucc = HandleDB(bufferStr.ToString());
            return isSucc;
        }

        #endregion

        /// <summary>
        /// 删除指定计划的 submit_state=0 日志条目
        /// </summary>
        public bool DeletePendingLog(string planId)
        {
            // Only the current user's waiting entries for this plan are removed; submitted entries
            // remain.
            bool isSucc = HandleDB(string.Format(
                "delete from TPlanOperationLog where plan_id='{0}' and uid={1} and submit_state=0",
                SqlText(planId), CState.loginShare.myUid));
            return isSucc;
        }

        /// <summary>
        /// 获取指定计划的 submit_state=0 操作类型，不存在则返回 null
        /// </summary>
        public int? GetPendingOperationType(string planId)
        {
            // With several waiting entries and no order by, which entry's operation is returned is
            // up to the database; no rows or a null result give null.
            var dt = HandleDBSelect(string.Format(
                "select operation from TPlanOperationLog where plan_id='{0}' and uid={1} and submit_state=0",
                SqlText(planId), CState.loginShare.myUid));
            if (dt != null && dt.Rows.Count > 0)
            {
                return Convert.ToInt32(dt.Rows[0]["operation"]);
            }
            return null;
        }

        #region delete

        public bool ClearTPlanOperationLog(long uid)
        {
            // Removes every entry for the given uid, waiting or submitted.
            bool isSucc = HandleDB(string.Format("delete from TPlanOperationLog where uid={0}", uid));
            return isSucc;
        }

        #endregion
    }
}
