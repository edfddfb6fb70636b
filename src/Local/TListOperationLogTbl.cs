/*
 * Records to-do changes in TListOperationLog so they can be submitted or retried later.
 * CreateTListOperationLog appends one row per change, with submit_state 0 by default.
 * GetPendingOperationType and DeletePendingLog work on the state-0 rows of one list_id, while
 * GetNotSuccessIdList and GetNotSuccessList read rows marked SubmitState.Failure. All of these
 * filter on the session uid without a login check, and ClearTListOperationLog removes everything
 * for a given uid.
 */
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
    /// 待办操作表，待办删除记录
    /// </summary>
    public class TListOperationLogTbl : LocalDbBase
    {
        public void CreateTbl()
        {
            // ID is the only key and autoincrements, so several rows may share a list_id; each
            // logged change gets its own row and a rising ID.
            string sql = "CREATE table IF NOT EXISTS 'TListOperationLog' ('ID' INTEGER PRIMARY KEY AUTOINCREMENT, 'uid' INTEGER, 'list_id' TEXT, 'content' TEXT, 'plan_id' TEXT, 'tag_list' TEXT, 'state' INTEGER, 'target_date' TEXT, 'remind_date' TEXT, 'remind_time' TEXT, "
                + "'list_begin_time' TEXT, 'list_end_time' TEXT, 'list_all_day' TEXT, 'describe' TEXT, 'position' TEXT, 'create_time' TEXT, 'operation' INTEGER, 'submit_state' INTEGER);";
            HandleDB(sql);
        }

        public void UpdateTbl()
        {
        }

        /// <summary>
        /// DISTINCT returns each failed list_id once, in no set order. The out list is always
        /// created and stays empty if the select returns null.
        /// </summary>
        public void GetNotSuccessIdList(out List<string> idList)
        {
            idList = new List<string>();
            StringBuilder sb = new StringBuilder();
            sb.Append("Select DISTINCT list_id from TListOperationLog where ");
            sb.Append("1=1");
            sb.AppendFormat(" and uid = {0}", CState.loginShare.myUid);
            sb.AppendFormat(" and submit_state = {0}", (int)EnumClass.SubmitState.Failure);
            DataTable dt = HandleDBSelect(sb.ToString());
            if (dt == null)
            {
                return;
            }

            for (int i = 0; i < dt.Rows.Count; i++)
            {
                DataRow dataRow = dt.Rows[i];
                // A NULL list_id ends up in the list as an empty string.
                idList.Add(string.Format("{0}", dataRow["list_id"]));
            }
        }

        /// <summary>
        /// Ordered by ID so retries replay in the order the changes were queued. ID autoincrements,
        /// so this order does not depend on how times are stored as text.
        /// </summary>
        public void GetNotSuccessList(out List<ModelListLog> listLogs)
        {
            listLogs = new List<ModelListLog>();
            StringBuilder sb = new StringBuilder();
            sb.Append("Select ID,uid,list_id,content,plan_id,tag_list,state,target_date,remind_date,remind_time,list_begin_time,list_end_time,list_all_day,describe,position,create_time,operation,submit_state from TListOperationLog where ");
            sb.Append("1=1");
            sb.AppendFormat(" and uid = {0}", CState.loginShare.myUid);
            sb.AppendFormat(" and submit_state = {0}", (int)EnumClass.SubmitState.Failure);
            sb.Append(" order by ID ASC");
            DataTable dt = HandleDBSelect(sb.ToString());
            if (dt == null)
            {
                return;
            }

            for (int i = 0; i < dt.Rows.Count; i++)
            {
                DataRow dataRow = dt.Rows[i];
                // A missing or unreadable create_time becomes CState.dateNullDefault instead of
                // failing the row.
                bool bCreate = DateTime.TryParse(string.Format("{0}", dataRow["create_time"]), out DateTime dtCreate);
                // tag_list is stored as JSON text by CreateTListOperationLog and is turned back
                // into tags through CMethod.DeserializeJson. The describe and position columns are
                // never written by that method, so they read back here as empty strings.
                ModelListLog model = new ModelListLog()
                {
                    id = Convert.ToInt32(string.Format("{0}", dataRow["ID"])),
                    uid = Convert.ToInt32(string.Format("{0}", dataRow["uid"])),
                    list_id = string.Format("{0}", dataRow["list_id"]),
                    content = string.Format("{0}", dataRow["content"]),
                    plan_id = string.Format("{0}", dataRow["plan_id"]),
                    tag_list = CMethod.DeserializeJson(string.Format("{0}", dataRow["tag_list"])),
                    state = Convert.ToInt32(string.Format("{0}", dataRow["state"])),
                    target_date = string.Format("{0}", dataRow["target_date"]),
                    remind_date = string.Format("{0}", dataRow["remind_date"]),
                    remind_time = string.Format("{0}", dataRow["remind_time"]),
                    list_begin_time = string.Format("{0}", dataRow["list_begin_time"]),
                    list_end_time = string.Format("{0}", dataRow["list_end_time"]),
                    list_all_day = string.Format("{0}", dataRow["list_all_day"]),
                    describe = string.Format("{0}", dataRow["describe"]),
                    position = string.Format("{0}", dataRow["position"]),
                    create_timeEx = bCreate ? dtCreate : CState.dateNullDefault,
                    operation = Convert.ToInt32(string.Format("{0}", dataRow["operation"])),
                    submitState = Convert.ToInt32(string.Format("{0}", dataRow["submit_state"]))
                };
                listLogs.Add(model);
            }
        }

        /// <summary>
        /// Builds the log row from a ModelList plus the operation code and submit state passed in,
        /// using the session uid. Returns HandleDB's result.
        /// </summary>
        public bool CreateTListOperationLog(ModelList item, int operation, int submitState = 0)
        {
            StringBuilder sb = new StringBuilder();
            StringBuilder sb2 = new StringBuilder();
            StringBuilder sb3 = new StringBuilder();
            Dictionary<string, string> dicValue = new Dictionary<string, string>();
            sb.AppendFormat("insert into TListOperationLog ");

            dicValue.Add(ModelListLog.TableColumns.uid, string.Format("'{0}'", CState.loginShare.myUid));
            dicValue.Add(ModelListLog.TableColumns.list_id, string.Format("'{0}'", item.list_id?.Replace("'", "''")));
            // content is read without a null check, so a null content throws
            // NullReferenceException before the insert. Its quotes are doubled so the text stays
            // inside its literal.
            string content = item.content.Replace("'", "''");
            dicValue.Add(ModelListLog.TableColumns.content, string.Format("'{0}'", string.Format("{0}", content)));
            dicValue.Add(ModelListLog.TableColumns.state, string.Format("'{0}'", item.state));

            dicValue.Add(ModelListLog.TableColumns.plan_id, string.Format("'{0}'", item.plan_id?.Replace("'", "''")));
            // Tags are serialised to JSON and then quote-doubled, because JSON text can contain
            // single quotes inside its strings.
            dicValue.Add(ModelListLog.TableColumns.tag_list, string.Format("'{0}'", CMethod.SerializeJson(item.tag_list).Replace("'", "''")));
            dicValue.Add(ModelListLog.TableColumns.target_date, string.Format("'{0}'", item.target_date?.Replace("'", "''")));
            dicValue.Add(ModelListLog.TableColumns.remind_date, string.Format("'{0}'", item.remind_date?.Replace("'", "''")));
            dicValue.Add(ModelListLog.TableColumns.remind_time, string.Format("'{0}'", item.remind_time?.Replace("'", "''")));
            dicValue.Add(ModelListLog.TableColumns.list_begin_time, string.Format("'{0}'", item.list_begin_time?.Replace("'", "''")));
            dicValue.Add(ModelListLog.TableColumns.list_end_time, string.Format("'{0}'", item.list_end_time?.Replace("'", "''")));
            dicValue.Add(ModelListLog.TableColumns.list_all_day, string.Format("'{0}'", item.list_all_day?.Replace("'", "''")));
            dicValue.Add(ModelListLog.TableColumns.create_time, string.Format("'{0}'", item.create_timeEx == null ? "" : item.create_timeEx.ToDateTimeStr(true)));

            dicValue.Add(ModelListLog.TableColumns.operation, string.Format("'{0}'", operation));
            // The default submitState of 0 marks the row as pending, which is the value
            // DeletePendingLog and GetPendingOperationType look for.
            dicValue.Add(ModelListLog.TableColumns.submit_state, string.Format("'{0}'", submitState));

            foreach (var kv in dicValue)
            {
                if (sb2.Length > 0)
                {
                    sb2.AppendFormat(",");
                    sb3.AppendFormat(",");
                }
                sb2.Append(kv.Key);
                sb3.Append(kv.Value);
            }
            sb.AppendFormat("({0}) values ({1})", sb2, sb3);
            return HandleDB(sb.ToString());
        }

        /// <summary>
        /// 删除指定待办的所有未提交日志
        /// </summary>
        public bool DeletePendingLog(string listId)
        {
            string sql = string.Format("delete from TListOperationLog where list_id='{0}' and uid={1} and submit_state=0",
                listId?.Replace("'", "''"), CState.loginShare.myUid);
            return HandleDB(sql);
        }

        /// <summary>
        /// 获取该待办在 Pending 队列中的操作类型，返回 null 表示无 Pending 记录
        /// </summary>
        public int? GetPendingOperationType(string listId)
        {
            DataTable dt = HandleDBSelect(string.Format("select operation from TListOperationLog where list_id='{0}' and uid={1} and submit_state=0",
                listId?.Replace("'", "''"), CState.loginShare.myUid));
            if (dt != null && dt.Rows.Count > 0)
            {
                return Convert.ToInt32(dt.Rows[0]["operation"]);
            }
            return null;
        }

        /// <summary>
        /// Deletes every log row of the given uid, pending or not.
        /// </summary>
        public bool ClearTListOperationLog(long uid)
        {
            string sql = string.Format("delete from TListOperationLog where uid={0}", uid);
            return HandleDB(sql);
        }
    }
}
