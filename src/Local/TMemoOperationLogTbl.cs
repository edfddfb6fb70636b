/*
 * Keeps a local log of memo operations in the TMemoOperationLog table, where submit_state 0 marks
 * an entry still waiting to be submitted. CreateTMemoOperationLog appends one row per operation
 * for the logged-in user from CState.loginShare, and the read methods return that user's pending
 * rows as memo ids or as full ModelMemoLog entries. DeletePendingLog and GetPendingOperationType
 * handle a single memo's pending rows, and ClearTMemoOperationLog removes every row of a uid. SQL
 * is built as text and run through the inherited HandleDB and HandleDBSelect, with single quotes
 * doubled before values go inside literals.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using LorroRix;
using LorroRix.Common;
using LorroRix.Model;

namespace LorroRix.Local
{
    /// <summary>
    /// TMemoOperationLog表动作 - Local database operations for memo operation log
    /// </summary>
    public class TMemoOperationLogTbl : LocalDbBase
    {
        #region 表操作

        /// <summary>
        /// 创建表备忘
        /// </summary>
        public void CreateTbl()
        {
            // ID autoincrements, so each new row gets a larger ID than earlier ones, which the
            // ordered read below relies on.
            string sqlStr = @"CREATE table IF NOT EXISTS 'TMemoOperationLog' (" +
                            "'ID' INTEGER PRIMARY KEY AUTOINCREMENT" +
                            ", 'uid' INTEGER" +
                            ", 'memo_id' TEXT" +
                            ", 'board_id' TEXT" +
                            ", 'content' TEXT" +
                            ", 'memo_type' INTEGER" +
                            ", 'state' INTEGER" +
                            ", 'memo_name' TEXT" +
                            ", 'tag_list' TEXT" +
                            ", 'create_time' TEXT" +
                            ", 'operation' INTEGER" +
                            ", 'submit_state' INTEGER" +
                            ");";

            HandleDB(sqlStr);
        }

        /// <summary>
        /// 更新表备忘
        /// </summary>
        public void UpdateTbl()
        {
        }
        #endregion

        /// <summary>
        /// 获取所有没有提交成功的id集合
        /// </summary>
        /// <param name="idList"></param>
        public void GetNotSuccessIdList(out List<string> idList)
        {
            // The list is created first, so callers get an empty, non-null list when the query
            // fails.
            idList = new List<string>();
            StringBuilder strSql = new StringBuilder();
            strSql.Append("Select DISTINCT memo_id from TMemoOperationLog where ");
            strSql.Append("1=1");
            // Only the current login's rows with submit_state 0 are selected; DISTINCT collapses
            // several pending operations on one memo into a single id.
            strSql.AppendFormat(" and uid = {0}", CState.loginShare.myUid);
            strSql.AppendFormat(" and submit_state = {0}", 0);

            DataTable dt = HandleDBSelect(strSql.ToString());
            if (dt == null)
            {
                return;
            }
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                DataRow row = dt.Rows[i];
                idList.Add($"{row["memo_id"]}");
            }
        }

        /// <summary>
        /// 获取所有没有提交成功的数据
        /// </summary>
        /// <param name="memoLogs"></param>
        public void GetNotSuccessList(out List<ModelMemoLog> memoLogs)
        {
            // As in the id query, failure leaves an empty list and only the current user's pending
            // rows are read.
            memoLogs = new List<ModelMemoLog>();
            StringBuilder strSql = new StringBuilder();
            // The result is ordered by ID, ascending, so retries replay in the order the
            // operations happened.
            strSql.Append("Select ID,uid,memo_id,board_id,content,memo_type,memo_name,tag_list,state,format(create_time,'yyyy-mm-dd HH:mm:ss') as create_time,operation,submit_state from TMemoOperationLog where ");
            strSql.Append("1=1");
            strSql.AppendFormat(" and uid = {0}", CState.loginShare.myUid);
            strSql.AppendFormat(" and submit_state = {0}", 0);
            strSql.Append(" order by ID ASC");

            DataTable dt = HandleDBSelect(strSql.ToString());
            if (dt == null)
            {
                return;
            }

            #region 字段解析

            for (int i = 0; i < dt.Rows.Count; i++)
            {
                DataRow row = dt.Rows[i];

                DateTime now;
                // When create_time fails to parse, CState.dateNullDefault is stored instead of
                // throwing.
                bool b1 = DateTime.TryParse($"{row["create_time"]}", out now);

                memoLogs.Add(new ModelMemoLog()
                {
                    id = Convert.ToInt32($"{row["ID"]}"),
                    uid = Convert.ToInt32($"{row["uid"]}"),
                    memo_id = $"{row["memo_id"]}",
                    board_id = $"{row["board_id"]}",
                    content = $"{row["content"]}",
                    memo_type = Convert.ToInt32($"{row["memo_type"]}"),
                    state = Convert.ToInt32($"{row["state"]}"),
                    memo_name = $"{row["memo_name"]}",
                    tag_list = CMethod.DeserializeJson($"{row["tag_list"]}"),
                    create_timeEx = b1 ? now : CState.dateNullDefault,
                    operation = Convert.ToInt32($"{row["operation"]}"),
                    submitState = Convert.ToInt32($"{row["submit_state"]}")
                });
            }
            #endregion
        }
        #region 操作 - 单条
        /// <summary>
        /// 创建一条备忘操作记录
        /// </summary>
        /// <param name="item"></param>
        /// <param name="operation"></param>
        /// <param name="submitState"></param>
        /// <returns></returns>
        public bool CreateTMemoOperationLog(ModelMemo item, int operation, int submitState = 0)
        {
            // Builds the insert the same way as TListTbl.CreateList: column and value lists are
            // filled in the same pass so they stay aligned.
            StringBuilder sqlSB = new StringBuilder();
            StringBuilder sqlSB1 = new StringBuilder();
            StringBuilder sqlSB2 = new StringBuilder();

            Dictionary<string, string> dicKeyValue = new Dictionary<string, string>();

            sqlSB.AppendFormat($"insert into TMemoOperationLog ");

            // uid and the numeric fields are written as quoted text; the INTEGER column affinity
            // in SQLite stores them as numbers.
            dicKeyValue.Add("uid", string.Format("'{0}'", CState.loginShare.myUid));

            dicKeyValue.Add("memo_id", string.Format("'{0}'", EscapeLiteral(item.memo_id)));
            dicKeyValue.Add("board_id", string.Format("'{0}'", EscapeLiteral(item.board_id)));
            // content is escaped directly, so a null content throws here, while memo_name below
            // allows null.
            dicKeyValue.Add("content", string.Format("'{0}'", item.content.Replace("'", "''")));
            dicKeyValue.Add("memo_type", string.Format("'{0}'", item.memo_type));
            dicKeyValue.Add("state", string.Format("'{0}'", item.state));
            dicKeyValue.Add("tag_list", string.Format("'{0}'", CMethod.SerializeJson(item.tag_list).Replace("'", "''")));
            // A null memo_name is formatted as an empty string, so the column gets '' instead of
            // NULL.
            dicKeyValue.Add("memo_name", string.Format("'{0}'", item.memo_name == null ? null : item.memo_name.Replace("'", "''")));
            // A missing create time is stored as an empty string, which GetNotSuccessList then
            // maps to CState.dateNullDefault.
            dicKeyValue.Add("create_time", string.Format("'{0}'", !item.create_timeEx.HasValue ? "" : item.create_timeEx.ToDateTimeStr(true)));

            dicKeyValue.Add("operation", string.Format("'{0}'", operation));
            dicKeyValue.Add("submit_state", string.Format("'{0}'", submitState));

            foreach (var kv in dicKeyValue)
            {
                if (sqlSB1.Length > 0)
                {
                    sqlSB1.AppendFormat($",");
                    sqlSB2.AppendFormat($",");
                }
                sqlSB1.Append(kv.Key);
                sqlSB2.Append(kv.Value);
            }

            sqlSB.AppendFormat("({0}) values ({1})", sqlSB1, sqlSB2);

            return HandleDB(sqlSB.ToString());
        }
        #endregion

        #region 撤销时清理pending记录

        /// <summary>
        /// 删除指定备忘的所有pending记录（submit_state=0）
        /// </summary>
        public bool DeletePendingLog(string memoId)
        {
            // Removes only this user's pending rows for the memo; rows with other submit_state
            // values are kept.
            string strSql = $"delete from TMemoOperationLog where memo_id='{EscapeLiteral(memoId)}' and uid={CState.loginShare.myUid} and submit_state=0";
            return HandleDB(strSql);
        }

        /// <summary>
        /// 获取指定备忘pending记录的operation类型
        /// </summary>
        public int? GetPendingOperationType(string memoId)
        {
            // Has no ORDER BY, so when several pending rows exist, which operation comes back
            // first depends on the database.
            DataTable dt = HandleDBSelect($"select operation from TMemoOperationLog where memo_id='{EscapeLiteral(memoId)}' and uid={CState.loginShare.myUid} and submit_state=0");
            if (dt != null && dt.Rows.Count > 0)
            {
                return Convert.ToInt32(dt.Rows[0]["operation"]);
            }
            // null means the memo has no pending row for this user, or the query failed.
            return null;
        }
        #endregion

        #region 退出登录清理
        /// <summary>
        /// 清理当前用户的增删改日志
        /// </summary>
        public bool ClearTMemoOperationLog(long uid)
        {
            // Uses the uid passed in, not the current login, so it can clear a user who has just
            // logged out.
            string strSql = $"delete from TMemoOperationLog where uid={uid}";

            return HandleDB(strSql);
        }
        #endregion

        /// <summary>
        /// Same helper as in TListTbl: single quotes are doubled and null passes through as null.
        /// </summary>
        private static string EscapeLiteral(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
