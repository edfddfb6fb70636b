/*
 * Keeps a local queue of note board operations in the SQLite table TNoteOperationLog. Each row
 * records a board snapshot, an operation code and a submit_state. CreateTNoteOperationLog adds
 * rows with submit_state 0 by default. The readers fetch the current user's rows still at 0, and
 * DeletePendingLog or ClearTNoteOperationLog removes them. Reads and pending deletes use the
 * logged-in uid, and string values are quoted with their single quotes doubled.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using LorroRix.Common;
using LorroRix.Model;

namespace LorroRix.Local
{
    public class TNoteOperationLogTbl : LocalDbBase
    {
        #region 数据库操作
        /// <summary>
        /// 创建数据库表
        /// </summary>
        public void CreateTbl()
        {
            #region sql
            string sql = "";
            sql = sql + "CREATE table IF NOT EXISTS 'TNoteOperationLog' (";
            // ID autoincrements, giving each logged operation its own key even when board_id
            // repeats.
            sql = sql + @"'ID' INTEGER PRIMARY KEY AUTOINCREMENT, 
                            'uid' INTEGER, 
                            'board_id' TEXT, 
                            'board_name' TEXT, 
                            'board_filter_rule' TEXT,
                            'list_sort_result' TEXT,
                            'state' INTEGER,
                            'create_time' TEXT, 
                            'operation' INTEGER,
                            'submit_state' INTEGER);";
            #endregion
            // The result of HandleDB is discarded.
            HandleDB(sql);
        }
        /// <summary>
        /// 更新数据库表 新建字段时使用 建议在字段变更时 注意判断字段是否已存在 否则其他人程序会出现问题
        /// </summary>
        public void UpdateTbl()
        {
        }
        #endregion

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static string EscapeSql(string value)
        {
            // Uses the same quote doubling as the memo table, and null becomes an empty string.
            return value == null ? "" : value.Replace("'", "''");
        }


        #region 查询
        /// <summary>
        /// 获取未上传云端成功的记录集合
        /// </summary>
        /// <param name="idList"></param>
        public void GetNotSuccessIdList(out List<string> idList)
        {
            idList = new List<string>();
            StringBuilder strBuilder = new StringBuilder();
            strBuilder.Append(@"Select DISTINCT board_id from TNoteOperationLog where ");
            // The 1=1 condition lets each filter that follows begin with " and".
            strBuilder.Append(@"1=1");
            //uid       只能看到自己的
            strBuilder.AppendFormat(@" and uid = {0}", CState.loginShare.myUid);
            // submit_state 0 selects entries not yet submitted. DISTINCT means a board with
            // several pending entries is listed once.
            strBuilder.AppendFormat(@" and submit_state = {0}", 0);

            DataTable dt = LocalDbBase.HandleDBSelect(strBuilder.ToString());
            if (dt == null)
            {
                return;
            }

            // A null table leaves idList empty.
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                DataRow currentRow = dt.Rows[i];

                idList.Add($"{currentRow["board_id"]}");
            }
        }

        /// <summary>
        /// 获取未上传云端成功的记录集合
        /// </summary>
        /// <param name="noteLogs"></param>
        public void GetNotSuccessList(out List<ModelNoteLog> noteLogs)
        {
            noteLogs = new List<ModelNoteLog>();
            StringBuilder strBuilder = new StringBuilder();
            strBuilder.Append(@"Select ID,uid,board_id,board_name,board_filter_rule,list_sort_result,state,create_time,operation,submit_state from TNoteOperationLog where ");
            strBuilder.Append(@"1=1");
            //uid       只能看到自己的
            strBuilder.AppendFormat(@" and uid = {0}", CState.loginShare.myUid);
            strBuilder.AppendFormat(@" and submit_state = {0}", 0);
            // Orders rows by comparing the stored create_time text, ascending.
            strBuilder.AppendFormat(@" order by create_time ASC");

            DataTable dt = LocalDbBase.HandleDBSelect(strBuilder.ToString());
            if (dt == null)
            {
                return;
            }

            for (int i = 0; i < dt.Rows.Count; i++)
            {
                DataRow currentRow = dt.Rows[i];

                // An unparseable create_time becomes CState.dateNullDefault. A NULL in ID, uid,
                // state, operation or submit_state makes Convert.ToInt32 throw FormatException.
                var b1 = DateTime.TryParse($"{currentRow["create_time"]}", out var dt1);
                noteLogs.Add(new ModelNoteLog()
                {
                    id = Convert.ToInt32($"{currentRow["ID"]}"),
                    uid = Convert.ToInt32($"{currentRow["uid"]}"),
                    board_id = $"{currentRow["board_id"]}",
                    board_name = $"{currentRow["board_name"]}",
                    board_filter_rule = $"{currentRow["board_filter_rule"]}",
                    list_sort_result = $"{currentRow["list_sort_result"]}",

                    state = Convert.ToInt32($"{currentRow["state"]}"),

                    create_timeEx = (b1 ? dt1 : CState.dateNullDefault),

                    operation = Convert.ToInt32($"{currentRow["operation"]}"),
                    submitState = Convert.ToInt32($"{currentRow["submit_state"]}"),
                });
            }
        }
        #endregion


        #region 创建 修改 删除
        /// <summary>
        /// 保存操作记录
        /// </summary>
        /// <param name="item"></param>
        /// <param name="operation"></param>
        /// <param name="submitState"></param>
        /// <returns></returns>
        public bool CreateTNoteOperationLog(ModelNote item, int operation, int submitState = 0)
        {
            StringBuilder strKeyTmp = new StringBuilder();
            StringBuilder strKeys = new StringBuilder();
            StringBuilder strValues = new StringBuilder();
            strKeyTmp.AppendFormat(@"insert into TNoteOperationLog ");

            Dictionary<string, string> keyDic = new Dictionary<string, string>();
            // uid is taken from the current login. board_name and board_filter_rule are escaped
            // inline, so they must be non-null. list_sort_result is formatted as a string first,
            // so null becomes empty.
            keyDic.Add("uid", $"'{CState.loginShare.myUid}'");
            keyDic.Add("board_id", $"'{EscapeSql(item.board_id)}'");
            keyDic.Add("board_name", $"'{item.board_name.Replace("'", "''")}'");
            keyDic.Add("board_filter_rule", $"'{item.board_filter_rule.Replace("'", "''")}'");
            keyDic.Add("list_sort_result", $"'{$"{item.list_sort_result}".Replace("'", "''")}'");
            keyDic.Add("state", $"'{item.state}'");
            // A null create time is stored as an empty string.
            keyDic.Add("create_time", $"'{(item.create_timeEx == null ? "" : TimeCov.ToDateTimeStr(item.create_timeEx, true))}'");
            keyDic.Add("operation", $"'{operation}'");
            keyDic.Add("submit_state", $"'{submitState}'");

            // Column names and values are appended in one pass, so they stay paired.
            foreach (KeyValuePair<string, string> keyValue in keyDic)
            {
                if (strKeys.Length > 0)
                {
                    strKeys.AppendFormat(",");
                    strValues.AppendFormat(",");
                }

                strKeys.Append(keyValue.Key);
                strValues.Append(keyValue.Value);
            }

            strKeyTmp.AppendFormat("({0}) values ({1})", strKeys, strValues);

            // Returns the success flag from HandleDB. submitState defaults to 0, which makes the
            // entry pending.
            return (HandleDB(strKeyTmp.ToString()));
        }

        /// <summary>
        /// 删除指定本地记录的操作记录表
        /// </summary>
        /// <param name="boardId"></param>
        /// <returns></returns>
        public bool DeletePendingLog(string boardId)
        {
            // Removes only this user's pending rows for the board; submitted entries stay.
            return HandleDB(string.Format("delete from TNoteOperationLog where board_id='{0}' and uid={1} and submit_state=0", EscapeSql(boardId), CState.loginShare.myUid));
        }

        /// <summary>
        /// 获取指定本地记录的待同步操作类型
        /// 返回 null 表示没有待同步记录
        /// </summary>
        /// <param name="boardId"></param>
        /// <returns></returns>
        public int? GetPendingOperationType(string boardId)
        {
            // Looks only at the current user's pending rows.
            DataTable dt = LocalDbBase.HandleDBSelect(string.Format(
                "select operation from TNoteOperationLog where board_id='{0}' and uid={1} and submit_state=0",
                EscapeSql(boardId), CState.loginShare.myUid));
            if (dt != null && dt.Rows.Count > 0)
            {
                // The query has no ORDER BY, so with several pending rows the returned operation
                // comes from whichever row is first.
                return Convert.ToInt32(dt.Rows[0]["operation"]);
            }
            // null covers both no pending rows and a failed query.
            return null;
        }

        /// <summary>
        /// 清空数据
        /// </summary>
        /// <param name="uid">用户uid 只能清除自己的</param>
        /// <returns></returns>
        public bool ClearTNoteOperationLog(long uid)
        {
            // Removes every entry for the uid, pending or submitted.
            return HandleDB(string.Format("delete from TNoteOperationLog where uid={0}", uid));
        }
        #endregion
    }
}
