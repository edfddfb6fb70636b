/*
 * Keeps a local queue of tag operations in TTagOperationLog, with one row per recorded operation
 * and an auto-numbered ID. Rows with submit_state 0 are pending. The Get methods list pending rows
 * for the current user, DeletePendingLog removes them for one tag, and GetPendingOperationType
 * reports the operation of one of them. The caller of CreateTTagOperationLog supplies
 * submit_state, and no method here changes it afterwards. ClearTTagOperationLog drops every row of
 * a given uid.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using LorroRix.Common;
using LorroRix.Model;

namespace LorroRix.Local
{
    public class TTagOperationLogTbl : LocalDbBase
    {
        #region 创建 更新 表
        /// <summary>
        /// ID is AUTOINCREMENT, so inserts leave it out, and GetNotSuccessList reads it back as
        /// ModelTagLog.id.
        /// </summary>
        public void CreateTbl()
        {
            StringBuilder sqlTable = new StringBuilder();
            sqlTable.Append("CREATE table IF NOT EXISTS 'TTagOperationLog' ");
            sqlTable.Append("('ID' INTEGER PRIMARY KEY AUTOINCREMENT, ");
            sqlTable.Append("'uid' INTEGER, ");
            sqlTable.Append("'tag_id' TEXT, ");
            sqlTable.Append("'tag_name' TEXT, ");
            sqlTable.Append("'state' INTEGER, ");
            sqlTable.Append("'create_time' TEXT, ");
            sqlTable.Append("'operation' INTEGER, ");
            sqlTable.Append("'submit_state' INTEGER);");
            LocalDbBase.HandleDB(sqlTable.ToString());
        }

        public void UpdateTbl()
        {
        }
        #endregion

        /// <summary>
        /// Doubles single quotes so that a tag id such as a'b is written as 'a''b' inside the
        /// literal. A null value becomes an empty string.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return (value ?? string.Empty).Replace("'", "''");
        }

        /// <summary>
        /// Lists each pending tag_id once, however many pending rows it has. The list is allocated
        /// before the query, so a failed query yields an empty list.
        /// </summary>
        public void GetNotSuccessIdList(out List<string> idList)
        {
            idList = new List<string>();
            StringBuilder sqlTable = new StringBuilder();
            sqlTable.Append("Select DISTINCT tag_id from TTagOperationLog where ");
            sqlTable.Append("1=1"/*This is Not State*/);
            sqlTable.AppendFormat(" and uid = {0}", CState.loginShare.myUid);
            sqlTable.AppendFormat(" and submit_state = {0}", 0);

            DataTable dt = LocalDbBase.HandleDBSelect(sqlTable.ToString());
            if (dt == null)
            {
                return;
            }
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                DataRow dr = dt.Rows[i];
                idList.Add(string.Format("{0}", dr["tag_id"]));
            }
        }

        //获取所有待提交的记录
        public void GetNotSuccessList(out List<ModelTagLog> tagLogs)
        {
            // Returns the current user's pending rows, oldest first by the text order of
            // create_time. The list stays empty if the query fails.
            tagLogs = new List<ModelTagLog>();
            StringBuilder sqlTable = new StringBuilder();
            sqlTable.Append("Select ID,uid,tag_id,tag_name,state,create_time,operation,submit_state from TTagOperationLog where ");
            sqlTable.Append("1=1"/*This is Not State*/);
            sqlTable.AppendFormat(" and uid = {0}", CState.loginShare.myUid);
            sqlTable.AppendFormat(" and submit_state = {0}", 0);
            sqlTable.Append(" order by create_time ASC");

            DataTable dt = LocalDbBase.HandleDBSelect(sqlTable.ToString());
            if (dt == null)
            {
                return;
            }
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                DataRow dr = dt.Rows[i];
                DateTime createTime;
                // A create_time that DateTime.TryParse rejects, including the empty string stored
                // for a missing time, becomes CState.dateNullDefault instead of throwing.
                bool createTimeEx = DateTime.TryParse(string.Format("{0}", dr["create_time"]), out createTime);
                tagLogs.Add(new ModelTagLog
                {
                    id = Convert.ToInt32(string.Format("{0}", dr["ID"])),
                    uid = Convert.ToInt32(string.Format("{0}", dr["uid"])),
                    tag_id = string.Format("{0}", dr["tag_id"]),
                    tag_name = string.Format("{0}", dr["tag_name"]),
                    state = Convert.ToInt32(string.Format("{0}", dr["state"])),
                    create_timeEx = createTimeEx ? createTime : CState.dateNullDefault,
                    operation = Convert.ToInt32(string.Format("{0}", dr["operation"])),
                    submitState = Convert.ToInt32(string.Format("{0}", dr["submit_state"]))
                });
            }
        }

        /// <summary>
        /// Inserts one log row for item under the current login. The caller supplies operation and
        /// submitState, and passing 0 for submitState puts the row in the pending set.
        /// </summary>
        public bool CreateTTagOperationLog(ModelTag item, int operation, int submitState)
        {
            StringBuilder sqlTableName = new StringBuilder();
            StringBuilder sqlTableField = new StringBuilder();
            StringBuilder sqlTableValue = new StringBuilder();
            sqlTableName.AppendFormat("insert into TTagOperationLog ");
            Dictionary<string, string> dictValue = new Dictionary<string, string>();
            dictValue.Add("uid", string.Format("'{0}'", CState.loginShare.myUid));
            dictValue.Add("tag_id", string.Format("'{0}'", EscapeSql(item.tag_id)));
            // Quotes are doubled inline here rather than through EscapeSql, so item.tag_name must
            // not be null.
            dictValue.Add("tag_name", string.Format("'{0}'", item.tag_name.Replace("'", "''")));
            dictValue.Add("state", string.Format("'{0}'", item.state));
            // A missing create_timeEx is stored as an empty string, which the TryParse step in
            // GetNotSuccessList turns into CState.dateNullDefault.
            dictValue.Add("create_time", string.Format("'{0}'", item.create_timeEx.HasValue ? TimeCov.ToDateTimeStr(item.create_timeEx, true) : ""));
            dictValue.Add("operation", string.Format("'{0}'", operation));
            dictValue.Add("submit_state", string.Format("'{0}'", submitState));
            // Builds the column list and the value list in one pass, and the first pair gets no
            // leading comma.
            foreach (KeyValuePair<string, string> itemValue in dictValue)
            {
                if (sqlTableField.Length > 0)
                {
                    sqlTableField.AppendFormat(",");
                    sqlTableValue.AppendFormat(",");
                }
                sqlTableField.Append(itemValue.Key);
                sqlTableValue.Append(itemValue.Value);
            }
            sqlTableName.AppendFormat("({0}) values ({1})", sqlTableField, sqlTableValue);
            return LocalDbBase.HandleDB(sqlTableName.ToString());
        }

        /// <summary>
        /// Removes only this user's pending rows for the tag and leaves submitted rows in place.
        /// </summary>
        public bool DeletePendingLog(string tagId)
        {
            return LocalDbBase.HandleDB(string.Format("delete from TTagOperationLog where tag_id='{0}' and uid={1} and submit_state=0", EscapeSql(tagId), CState.loginShare.myUid));
        }

        /// <summary>
        /// Returns the operation of the first pending row the query yields, or null when there is
        /// none or the query fails. The query has no ORDER BY, so with several pending rows the
        /// database decides which one comes first.
        /// </summary>
        public int? GetPendingOperationType(string tagId)
        {
            DataTable dt = LocalDbBase.HandleDBSelect(string.Format("select operation from TTagOperationLog where tag_id='{0}' and uid={1} and submit_state=0", EscapeSql(tagId), CState.loginShare.myUid));
            if (dt != null && dt.Rows.Count > 0)
                return Convert.ToInt32(dt.Rows[0]["operation"]);
            return null;
        }

        /// <summary>
        /// Deletes every row for the given uid, pending and submitted alike.
        /// </summary>
        public bool ClearTTagOperationLog(long uid)
        {
            return LocalDbBase.HandleDB(string.Format("delete from TTagOperationLog where uid={0}", uid));
        }
    }
}
