/*
 * Queues changes to the board ordering for the current user in TBoardSortOperationLog. Each insert
 * stores the sort list serialized to JSON with submit_state 0, which marks it as pending.
 * Completing an entry by its ID sets submit_state to 1, which drops it from the count and from the
 * oldest-first pending list. Both of those queries filter on the logged-in uid.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using LorroRix.Common;
using LorroRix.Model;

namespace LorroRix.Local
{
    public class TBoardSortOperationLogTbl : LocalDbBase
    {
        public void CreateTbl()
        {
            // The autoincrement ID identifies the row that CompleteTBoardSortOperationLog marks as
            // submitted.
            HandleDB("CREATE table IF NOT EXISTS 'TBoardSortOperationLog' ('ID' INTEGER PRIMARY KEY AUTOINCREMENT, 'uid' INTEGER, 'board_sort_result' TEXT, 'create_time' TEXT, 'operation' INTEGER, 'submit_state' INTEGER);");
        }

        public void UpdateTbl()
        {
        }

        /// <summary>
        /// COUNT yields one row even when nothing matches, so cnt 0 returns false. A failed select
        /// or an empty result also returns false.
        /// </summary>
        public bool HasNotSuccessRecord()
        {
            var sqlBuilder = new StringBuilder();
            sqlBuilder.Append("Select COUNT(ID) as cnt from TBoardSortOperationLog where ");
            sqlBuilder.Append("1=1");
            sqlBuilder.AppendFormat(" and uid = {0}", CState.loginShare.myUid);
            sqlBuilder.AppendFormat(" and submit_state = {0}", 0);
            var dt = HandleDBSelect(sqlBuilder.ToString());
            if (dt == null) return false;
            if (dt.Rows.Count == 0) return false;
            System.Data.DataRow r = dt.Rows[0];
            return Convert.ToInt32(string.Format("{0}", r["cnt"])) > 0;
        }

        /// <summary>
        /// The out list is empty when the select fails. Rows are ordered oldest create_time first
        /// as text.
        /// </summary>
        public void GetNotSuccessList(out List<ModelBoardSortLog> boardSortLogs)
        {
            boardSortLogs = new List<ModelBoardSortLog>();
            var sqlBuilder = new StringBuilder();
            sqlBuilder.Append("Select ID,uid,board_sort_result,create_time,operation,submit_state from TBoardSortOperationLog where ");
            sqlBuilder.Append("1=1");
            sqlBuilder.AppendFormat(" and uid = {0}", CState.loginShare.myUid);
            sqlBuilder.AppendFormat(" and submit_state = {0}", 0);
            sqlBuilder.Append(" order by create_time ASC");
            var dt = HandleDBSelect(sqlBuilder.ToString());
            if (dt == null) return;
            for (var i = 0; i < dt.Rows.Count; ++i)
            {
                System.Data.DataRow r = dt.Rows[i];
                boardSortLogs.Add(new ModelBoardSortLog
                {
                    id = Convert.ToInt32(string.Format("{0}", r["ID"])),
                    uid = string.Format("{0}", r["uid"]),
                    board_sort_result = string.Format("{0}", r["board_sort_result"]),
                    operation = Convert.ToInt32(string.Format("{0}", r["operation"])),
                    submitState = Convert.ToInt32(string.Format("{0}", r["submit_state"]))
                });
            }
        }

        /// <summary>
        /// The list is serialized with CMethod.SerializeJson and its single quotes are doubled
        /// before quoting. This table does not use the plain board_sort_result string.
        /// </summary>
        public bool CreateTBoardSortOperationLog(ModelBoardSort item, int operation, int submitState)
        {
            var strSql = new StringBuilder();
            var strColumn = new StringBuilder();
            var strValue = new StringBuilder();
            var variableDic = new Dictionary<string, string>();
            strSql.AppendFormat("insert into TBoardSortOperationLog ");
            variableDic.Add("uid", string.Format("'{0}'", CState.loginShare.myUid));
            variableDic.Add("board_sort_result ", string.Format("'{0}'", CMethod.SerializeJson(item.board_sort_result_list).Replace("'", "''")));
            // create_time is stored as text produced by TimeCov.ToDateTimeStr.
            variableDic.Add("create_time", string.Format("'{0}'", TimeCov.ToDateTimeStr(item.create_time, true)));
            variableDic.Add("operation", string.Format("'{0}'", operation));
            variableDic.Add("submit_state", string.Format("'{0}'", submitState));

            foreach (KeyValuePair<string, string> kv in variableDic)
            {
                if (strColumn.Length > 0)
                {
                    strColumn.AppendFormat(",");
                    strValue.AppendFormat(",");
                }
                strColumn.Append(kv.Key);
                strValue.Append(kv.Value);
            }
            strSql.AppendFormat("({0}) values ({1})", strColumn, strValue);
            return HandleDB(strSql.ToString());
        }

        /// <summary>
        /// Sets submit_state to 1 for the row with this ID, so queries testing submit_state = 0 no
        /// longer return it.
        /// </summary>
        public bool CompleteTBoardSortOperationLog(long id)
        {
            string strSql = "update TBoardSortOperationLog set ";
            strSql += GetPair("submit_state", 1);
            strSql += string.Format(" where ID='{0}'", id);
            return HandleDB(strSql);
        }

        public bool ClearTBoardSortOperationLog(long uid)
        {
            // Removes every row for this uid, pending or submitted.
            return HandleDB(string.Format("delete from TBoardSortOperationLog where uid='{0}'", uid));
        }
    }
}
