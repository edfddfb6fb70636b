/*
 * Keeps a per-user queue of board changes in the local TBoardOperationLog table. Each insert
 * stores a snapshot of a board together with an operation code and a submit state. Rows with
 * submit_state 0 count as pending. Every read and pending-row delete filters on
 * CState.loginShare.myUid at call time, so results follow whichever user is logged in. Pending
 * rows come back oldest create_time first. CreateTbl has to run before any other call can find the
 * table.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using LorroRix.Common;
using LorroRix.Model;

namespace LorroRix.Local
{
    public class TBoardOperationLogTbl : LocalDbBase
    {
        public void CreateTbl()
        {
            // ID is an autoincrement key, so each insert adds a new row and one board can hold
            // several pending rows at once.
            HandleDB("CREATE table IF NOT EXISTS 'TBoardOperationLog' ('ID' INTEGER PRIMARY KEY AUTOINCREMENT, 'uid' INTEGER, 'board_id' TEXT, 'board_name' TEXT, 'board_filter_rule' TEXT, 'list_sort_result' TEXT, 'state' INTEGER, 'type' INTEGER, 'create_time' TEXT, 'operation' INTEGER, 'submit_state' INTEGER);");
        }

        public void UpdateTbl()
        {
        }

        /// <summary>
        /// On a null select result the out list stays empty. DISTINCT collapses repeats: three
        /// pending rows for board "a" give one "a".
        /// </summary>
        public void GetNotSuccessIdList(out List<string> idList)
        {
            idList = new List<string>();
            var sqlBuilder = new StringBuilder();
            sqlBuilder.Append("Select DISTINCT board_id from TBoardOperationLog where ");
            // "1=1" lets every following condition begin with " and" without a special case for
            // the first one.
            sqlBuilder.Append("1=1");
            sqlBuilder.AppendFormat(" and uid = {0}", CState.loginShare.myUid);
            sqlBuilder.AppendFormat(" and submit_state = {0}", 0);
            var dt = HandleDBSelect(sqlBuilder.ToString());
            if (dt == null) return;
            for (var i = 0; i < dt.Rows.Count; ++i)
            {
                System.Data.DataRow r = dt.Rows[i];
                // Formatting through "{0}" turns a DBNull column into an empty string instead of a
                // null entry.
                idList.Add(string.Format("{0}", r["board_id"]));
            }
        }

        /// <summary>
        /// Rows are sorted by create_time as text, and create_time is not copied into the model.
        /// </summary>
        public void GetNotSuccessList(out List<ModelBoardLog> boardLogs)
        {
            boardLogs = new List<ModelBoardLog>();
            var sqlBuilder = new StringBuilder();
            sqlBuilder.Append("Select ID,uid,board_id,board_name,board_filter_rule,list_sort_result,state,type,create_time,operation,submit_state from TBoardOperationLog where ");
            sqlBuilder.Append("1=1");
            sqlBuilder.AppendFormat(" and uid = {0}", CState.loginShare.myUid);
            sqlBuilder.AppendFormat(" and submit_state = {0}", 0);
            sqlBuilder.Append(" order by create_time ASC");
            var dt = HandleDBSelect(sqlBuilder.ToString());
            if (dt == null) return;
            for (var i = 0; i < dt.Rows.Count; ++i)
            {
                System.Data.DataRow r = dt.Rows[i];
                boardLogs.Add(new ModelBoardLog
                {
                    id = Convert.ToInt32(string.Format("{0}", r["ID"])),
                    uid = Convert.ToInt32(string.Format("{0}", r["uid"])),
                    board_id = string.Format("{0}", r["board_id"]),
                    board_name = string.Format("{0}", r["board_name"]),
                    board_filter_rule = string.Format("{0}", r["board_filter_rule"]),
                    list_sort_result = string.Format("{0}", r["list_sort_result"]),
                    state = Convert.ToInt32(string.Format("{0}", r["state"])),
                    type = Convert.ToInt32(string.Format("{0}", r["type"])),
                    operation = Convert.ToInt32(string.Format("{0}", r["operation"])),
                    submitState = Convert.ToInt32(string.Format("{0}", r["submit_state"]))
                });
            }
        }

        /// <summary>
        /// Builds the INSERT from a map of column names to ready-quoted literals. Columns and
        /// values are appended in the same loop, so they stay paired in any enumeration order.
        /// item.board_name and item.board_filter_rule must be non-null, because Replace is called
        /// on them directly.
        /// </summary>
        public bool CreateTBoardOperationLog(ModelBoard item, int operation, int submitState)
        {
            var strSql = new StringBuilder();
            var strColumn = new StringBuilder();
            var strValue = new StringBuilder();
            var variableDic = new Dictionary<string, string>();
            strSql.AppendFormat("insert into TBoardOperationLog ");
            variableDic.Add("uid", string.Format("'{0}'", CState.loginShare.myUid));
            // Doubling single quotes keeps the text inside its literal: O'Neil becomes 'O''Neil'.
            // Wrapping in "{0}" turns a null id into ''.
            variableDic.Add("board_id", string.Format("'{0}'", string.Format("{0}", item.board_id).Replace("'", "''")));
            variableDic.Add("board_name", string.Format("'{0}'", item.board_name.Replace("'", "''")));
            variableDic.Add("board_filter_rule", string.Format("'{0}'", item.board_filter_rule.Replace("'", "''")));
            variableDic.Add("list_sort_result", string.Format("'{0}'", string.Format("{0}", item.list_sort_result).Replace("'", "''")));
            variableDic.Add("state", string.Format("'{0}'", item.state));
            variableDic.Add("type", string.Format("'{0}'", item.type));
            // A null create_timeEx stores an empty string, which sorts before any non-empty text
            // under the ascending create_time order.
            variableDic.Add("create_time", string.Format("'{0}'", item.create_timeEx == null ? "" : TimeCov.ToDateTimeStr(item.create_timeEx, true)));
            variableDic.Add("operation", string.Format("'{0}'", operation));
            variableDic.Add("submit_state", string.Format("'{0}'", submitState));

            foreach (KeyValuePair<string, string> kv in variableDic)
            {
                // A comma goes in front of every pair except the first, so keys a, b, c give
                // "a,b,c".
                if (strColumn.Length > 0)
                {
                    strColumn.AppendFormat(",");
                    strValue.AppendFormat(",");
                }
                strColumn.Append(kv.Key);
                strValue.Append(kv.Value);
            }
            // Produces "insert into TBoardOperationLog (uid,board_id,...) values ('7','x',...)".
            strSql.AppendFormat("({0}) values ({1})", strColumn, strValue);
            return HandleDB(strSql.ToString());
        }

        /// <summary>
        /// Only pending rows of this board for the current user are removed; submitted rows stay.
        /// </summary>
        public bool DeletePendingLog(string boardId)
        {
            return HandleDB(string.Format("delete from TBoardOperationLog where board_id='{0}' and uid={1} and submit_state=0", string.Format("{0}", boardId).Replace("'", "''"), CState.loginShare.myUid));
        }

        /// <summary>
        /// Returns null when the select fails or no pending row exists. The query has no ORDER BY,
        /// so with several pending rows the returned operation depends on row order.
        /// </summary>
        public int? GetPendingOperationType(string boardId)
        {
            var dt = HandleDBSelect(string.Format("select operation from TBoardOperationLog where board_id='{0}' and uid={1} and submit_state=0", string.Format("{0}", boardId).Replace("'", "''"), CState.loginShare.myUid));
            if (dt != null && dt.Rows.Count > 0)
            {
                return Convert.ToInt32(dt.Rows[0]["operation"]);
            }
            return null;
        }

        /// <summary>
        /// Removes every row of the given uid whatever its submit state, independent of the
        /// logged-in user.
        /// </summary>
        public bool ClearTBoardOperationLog(long uid)
        {
            return HandleDB(string.Format("delete from TBoardOperationLog where uid='{0}'", uid));
        }
    }
}
