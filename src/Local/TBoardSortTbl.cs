/*
 * Holds the board ordering as serialized text per uid in TBoardSort. Writing through
 * UpdateBoardSort deletes the current user's rows and inserts one fresh row. Reading picks the
 * logged-in user's row ahead of a uid 0 row. Timestamps can be overwritten afterwards with a time
 * from the server.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using LorroRix.Common;
using LorroRix.Model;

namespace LorroRix.Local
{
    public class TBoardSortTbl : LocalDbBase
    {
        public void CreateTbl()
        {
            // uid has no key, and CreateBoardSort appends without deleting, so one uid can end up
            // with several rows.
            HandleDB("CREATE table IF NOT EXISTS 'TBoardSort' ('uid' INTEGER, 'board_sort_result' TEXT, 'create_time' TEXT, 'modify_time' TEXT);");
        }

        public void UpdateTbl()
        {
        }

        /// <summary>
        /// isCreate sets both create_time and modify_time; otherwise only modify_time changes.
        /// Every row of the current uid is updated.
        /// </summary>
        public bool UpdateTimeFromServer(string serverTime, bool isCreate = false)
        {
            string strSql = "";
            if (isCreate)
                strSql = "update TBoardSort set " + GetPair("create_time", serverTime) + "," + GetPair("modify_time", serverTime) + string.Format(" where uid='{0}'", CState.loginShare.myUid);
            else
                strSql = "update TBoardSort set " + GetPair("modify_time", serverTime) + string.Format(" where uid='{0}'", CState.loginShare.myUid);
            return HandleDB(strSql);
        }

        /// <summary>
        /// Reads rows for uid 0 and, when logged in, the current user; with several matches the
        /// current user's row is taken before the uid 0 row. With no row, m stays a default model.
        /// </summary>
        public void GetBoardSort(out ModelBoardSort m)
        {
            m = new ModelBoardSort();
            var sqlBuilder = new StringBuilder();
            sqlBuilder.Append("Select uid,board_sort_result,create_time,modify_time from TBoardSort where ");
            sqlBuilder.Append(" 1=1");
            if (CState.loginShare.IsValid())
                sqlBuilder.AppendFormat(" and uid in (0,{0})", CState.loginShare.myUid);
            else
                sqlBuilder.AppendFormat(" and uid in (0)");
            // (uid = 0) evaluates to 0 for the user's row and 1 for the uid 0 row. Ascending order
            // therefore puts, say, uid 7 before uid 0, and Rows[0] takes it.
            sqlBuilder.Append(" order by (uid = 0)");
            var dt = HandleDBSelect(sqlBuilder.ToString());
            if (dt == null) return;
            if (dt.Rows.Count > 0)
            {
                System.Data.DataRow r = dt.Rows[0];
                // When parsing fails, modify_time is DateTime.MinValue. create_time is selected
                // but not read into the model.
                DateTime.TryParse(string.Format("{0}", r["modify_time"]), out DateTime modify_time);
                m.board_sort_result = string.Format("{0}", r["board_sort_result"]);
                m.modify_time = modify_time;
            }
        }

        /// <summary>
        /// Stores the board_sort_result string as given, with a null value written as ''. No
        /// existing row is removed first.
        /// </summary>
        public bool CreateBoardSort(ModelBoardSort item)
        {
            var strSql = new StringBuilder();
            var strColumn = new StringBuilder();
            var strValue = new StringBuilder();
            var variableDic = new Dictionary<string, string>();
            strSql.AppendFormat("insert into TBoardSort ");
            variableDic.Add("uid", string.Format("'{0}'", CState.loginShare.myUid));
            variableDic.Add("board_sort_result", string.Format("'{0}'", string.Format("{0}", item.board_sort_result).Replace("'", "''")));
            variableDic.Add("create_time", string.Format("'{0}'", TimeCov.ToDateTimeStr(item.create_time, true)));
            variableDic.Add("modify_time", string.Format("'{0}'", TimeCov.ToDateTimeStr(item.modify_time, true)));

            foreach (var kv in variableDic)
            {
                if (strColumn.Length > 0)
                {
                    strColumn.AppendFormat(",");
                    strValue.AppendFormat(",");
                }
                strColumn.AppendFormat(kv.Key);
                strValue.Append(kv.Value);
            }

            strSql.AppendFormat("({0}) values ({1})", strColumn, strValue);
            return HandleDB(strSql.ToString());
        }

        /// <summary>
        /// Returns false and writes nothing when the list is null. The stored text comes from
        /// serializing board_sort_result_list, not from board_sort_result.
        /// </summary>
        public bool UpdateBoardSort(ModelBoardSort item)
        {
            if (item.board_sort_result_list != null)
            {
                var strSql = new StringBuilder();
                var strColumn = new StringBuilder();
                var strValue = new StringBuilder();
                var variableDic = new Dictionary<string, string>();
                strSql.AppendFormat("insert into TBoardSort ");
                variableDic.Add("uid", string.Format("{0}", CState.loginShare.myUid));
                variableDic.Add("create_time", string.Format("'{0}'", TimeCov.ToDateTimeStr(item.create_time, true)));
                variableDic.Add("modify_time", string.Format("'{0}'", TimeCov.ToDateTimeStr(item.modify_time, true)));
                variableDic.Add("board_sort_result ", string.Format("'{0}'", CMethod.SerializeJson(item.board_sort_result_list).Replace("'", "''")));

                foreach (var kv in variableDic)
                {
                    if (strColumn.Length > 0)
                    {
                        strColumn.AppendFormat(",");
                        strValue.AppendFormat(",");
                    }
                    strColumn.AppendFormat(kv.Key);
                    strValue.Append(kv.Value);
                }

                strSql.AppendFormat("({0}) values ({1})", strColumn, strValue);
                // The delete runs first and its result is ignored. If the insert then fails, the
                // user has no row, and GetBoardSort falls back to the uid 0 row.
                HandleDB(string.Format("delete from TBoardSort where uid={0}", CState.loginShare.myUid));
                return HandleDB(strSql.ToString());
            }
            return false;
        }

        public bool ClearBoardSort(long uid)
        {
            // Deletes every sort row for the given uid.
            return HandleDB(string.Format("delete from TBoardSort where uid='{0}'", uid));
        }
    }
}
