/*
 * Stores board records in the local TBoard table by building SQL text and running it through the
 * LocalDbBase helpers HandleDB, HandleDBSelect and BatchHandleDB. CreateTbl must run before any
 * other call so that the table exists. The readers split rows by type. GetAllBoard returns rows
 * whose type is not 9, keyed by board_id, and GetFixBoard returns the current user's type 9 rows,
 * keyed by board_name. GetAllBoard, GetBoardById and IsExistData also see rows with uid 0
 * alongside the current user's rows. Writers stamp rows with CState.loginShare.myUid, and text
 * values built directly here have their single quotes doubled.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows.Documents;
using System.Windows.Media.Media3D;
using LorroRix.Common;
using LorroRix.Model;

namespace LorroRix.Local
{
    public class TBoardTbl : LocalDbBase
    {
        #region 初始化

        /// <summary>
        /// 创建表
        /// </summary>
        public void CreateTbl()
        {
            // The table has no primary key or unique constraint, so several rows can share a
            // board_id; GetAllBoard and GetFixBoard keep only the first one they meet. IF NOT
            // EXISTS makes repeated calls harmless once the table exists.
            string sqlCreate = "CREATE table IF NOT EXISTS 'TBoard' ('uid' INTEGER, 'board_id' TEXT, 'board_name' TEXT, 'board_filter_rule' TEXT, 'list_sort_result' TEXT, 'create_time' TEXT, 'modify_time' TEXT, 'state' INTEGER, 'type' INTEGER);";
            HandleDB(sqlCreate);
        }

        /// <summary>
        /// 更新表
        /// </summary>
        public void UpdateTbl()
        {

        }

        /// <summary>
        /// Overwrites the stored timestamps with the server's value on every row matching boardId,
        /// whatever its uid. With isCreate true, both create_time and modify_time receive
        /// serverTime; otherwise only modify_time changes. The result is whatever HandleDB reports
        /// for the update.
        /// </summary>
        public bool UpdateTimeFromServer(string boardId, string serverTime, bool isCreate = false)
        {
            string sql;
            if (isCreate)
            {
                sql = "update TBoard set " + GetPair("create_time", serverTime) + "," + GetPair("modify_time", serverTime)
                    + String.Format(" where board_id='{0}'", EscapeSql(boardId));
            }
            else
            {
                sql = "update TBoard set " + GetPair("modify_time", serverTime)
                    + String.Format(" where board_id='{0}'", EscapeSql(boardId));

            }
            return HandleDB(sql);
        }
        #endregion

        #region 选择
        /// <summary>
        /// 返回所有非固定象限
        /// </summary>
        /// <param name="dicModel"></param>
        public void GetAllBoard(out Dictionary<string, ModelBoard> dicModel)
        {
            // The dictionary is created before the query, so callers get an empty, non-null result
            // even when the select returns null.
            dicModel = new Dictionary<string, ModelBoard>();

            StringBuilder st = new StringBuilder();
            st.Append("Select uid,board_id,board_name,board_filter_rule,list_sort_result,create_time,modify_time,state,type from TBoard where ");
            st.Append(" 1=1");
            // Type 9 rows are left to GetFixBoard. Rows with uid 0 are visible to everyone, and a
            // valid login adds the current user's rows. With myUid 42 the filter reads uid in
            // (0,42); without a valid login, only uid 0 rows match.
            st.Append(" and type != 9");
            if (CState.loginShare.IsValid()) st.AppendFormat(" and uid in (0,{0})", CState.loginShare.myUid);
            else { st.AppendFormat(" and uid in (0)"); }
            // create_time is a TEXT column, so this orders by string comparison. That matches time
            // order only when all stored values share one fixed-width format.
            st.Append(" order by create_time ASC");
            DataTable dt = HandleDBSelect(st.ToString());
            if (dt == null) return;
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                DataRow dr = dt.Rows[i];
                string board_id = string.Format("{0}", dr["board_id"]);
                // A repeated board_id is skipped, so the earliest row in create_time order wins
                // and the Add below never meets a duplicate key.
                if (dicModel.ContainsKey(board_id)) continue;
                DateTime dtxTmp, dtmTmp;
                // A NULL column formats as an empty string; that and any other unparsable time
                // fall back to CState.dateNullDefault instead of throwing.
                var isOKA = DateTime.TryParse(String.Format("{0}", dr["create_time"]), out dtxTmp);
                var isOKB = DateTime.TryParse(String.Format("{0}", dr["modify_time"]), out dtmTmp);
                // Integer columns go through Convert.ToInt32 on their text form, so a NULL uid,
                // state or type becomes an empty string and raises FormatException, which stops
                // the whole load.
                ModelBoard mModel = new ModelBoard()
                {
                    uid = Convert.ToInt32(string.Format("{0}", dr["uid"])),
                    board_id = board_id,
                    board_name = String.Format("{0}", dr["board_name"]),
                    board_filter_rule = String.Format("{0}", dr["board_filter_rule"]),
                    list_sort_result = String.Format("{0}", dr["list_sort_result"]),
                    create_timeEx = isOKA ? dtxTmp : CState.dateNullDefault,
                    modify_timeEx = isOKB ? dtmTmp : CState.dateNullDefault,
                    state = Convert.ToInt32(String.Format("{0}", dr["state"])),
                    type = Convert.ToInt32(string.Format("{0}", dr["type"])),
                };
                dicModel.Add(board_id, mModel);
            }
        }

        /// <summary>
        /// Looks up one board under the same uid visibility rule as GetAllBoard but with no type
        /// filter, so type 9 rows are found too. Returns false with a null model when nothing
        /// matches or the select fails.
        /// </summary>
        public bool GetBoardById(string boardId, out ModelBoard model)
        {
            model = null;
            StringBuilder st = new StringBuilder();
            st.Append("Select uid,board_id,board_name,board_filter_rule,list_sort_result,create_time,modify_time,state,type from TBoard where ");
            st.AppendFormat(" board_id = '{0}'", EscapeSql(boardId));
            if (CState.loginShare.IsValid()) st.AppendFormat(" and uid in (0,{0})", CState.loginShare.myUid);
            else { st.Append(" and uid in (0)"); }
            DataTable dt = HandleDBSelect(st.ToString());
            if (dt == null || dt.Rows.Count == 0) return false;
            // With no ORDER BY, when duplicate board_id rows exist the database decides which one
            // comes first and gets returned.
            DataRow dr = dt.Rows[0];
            DateTime dtxTmp, dtmTmp;
            // Times that fail to parse fall back to CState.dateNullDefault, as in GetAllBoard.
            var isOKA = DateTime.TryParse(String.Format("{0}", dr["create_time"]), out dtxTmp);
            var isOKB = DateTime.TryParse(String.Format("{0}", dr["modify_time"]), out dtmTmp);
            model = new ModelBoard()
            {
                uid = Convert.ToInt32(string.Format("{0}", dr["uid"])),
                board_id = String.Format("{0}", dr["board_id"]),
                board_name = String.Format("{0}", dr["board_name"]),
                board_filter_rule = String.Format("{0}", dr["board_filter_rule"]),
                list_sort_result = String.Format("{0}", dr["list_sort_result"]),
                create_timeEx = isOKA ? dtxTmp : CState.dateNullDefault,
                modify_timeEx = isOKB ? dtmTmp : CState.dateNullDefault,
                state = Convert.ToInt32(String.Format("{0}", dr["state"])),
                type = Convert.ToInt32(string.Format("{0}", dr["type"])),
            };
            return true;
        }

        /// <summary>
        /// 判断是否存在指定的象限
        /// </summary>
        /// <param name="boardId"></param>
        /// <returns></returns>
        public bool IsExistData(string boardId)
        {
            // count(*) yields exactly one row even when nothing matches, so the answer rests on
            // count > 0; the null and empty-table checks only cover a failed select. No type
            // filter applies, so type 9 rows count as existing.
            StringBuilder st = new StringBuilder();
            st.Append("Select count(*) as count from TBoard where ");
            st.Append("1=1");
            st.AppendFormat(" and board_id = '{0}'", EscapeSql(boardId));
            if (CState.loginShare.IsValid()) st.AppendFormat(" and uid in (0,{0})", CState.loginShare.myUid);
            else { st.AppendFormat(" and uid in (0)"); }
            DataTable dt = HandleDBSelect(st.ToString());
            if (dt == null) return false;
            if (dt.Rows.Count == 0) return false;
            DataRow dr = dt.Rows[0];
            int count = Convert.ToInt32(String.Format("{0}", dr["count"]));
            return count > 0;
        }

        #endregion

        #region 创建与修改
        /// <summary>
        /// 创建象限
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public bool CreateBoard(ModelBoard item)
        {
            // Builds an insert whose column list and value list are filled in the same pass over
            // dicParam, so each column stays paired with its value in whatever order the
            // dictionary enumerates. The uid comes from the current login, not from item.uid. With
            // myUid 5 and board_id b1, the text starts insert into TBoard
            // (uid,board_id,create_time,...) values ('5','b1',...
            StringBuilder strKey = new StringBuilder();
            StringBuilder strValue = new StringBuilder();
            StringBuilder str = new StringBuilder();

            Dictionary<string, string> dicParam = new Dictionary<string, string>();
            str.AppendFormat(@"insert into TBoard ");
            dicParam.Add("uid", String.Format("'{0}'", CState.loginShare.myUid));
            dicParam.Add("board_id", String.Format("'{0}'", EscapeSql(item.board_id)));
            dicParam.Add("create_time", String.Format("'{0}'", item.create_timeEx == null ? "" : TimeCov.ToDateTimeStr(item.create_timeEx, true)));
            dicParam.Add("modify_time", String.Format("'{0}'", item.modify_timeEx == null ? "" : TimeCov.ToDateTimeStr(item.modify_timeEx, true)));
            // board_name and board_filter_rule call Replace directly, so they must be non-null or
            // a NullReferenceException is thrown. list_sort_result goes through String.Format
            // first, so a null there is stored as an empty string.
            dicParam.Add("board_name", String.Format("'{0}'", item.board_name.Replace("'", "''")));
            dicParam.Add("board_filter_rule", String.Format("'{0}'", item.board_filter_rule.Replace("'", "''")));
            dicParam.Add("list_sort_result", String.Format("'{0}'", String.Format("{0}", item.list_sort_result).Replace("'", "''")));
            dicParam.Add("state", String.Format("'{0}'", item.state));
            dicParam.Add("type", String.Format("'{0}'", item.type));

            foreach (KeyValuePair<string, string> keypair in dicParam)
            {
                // A comma goes before every pair except the first. Only strKey is tested because
                // both builders always grow together.
                if (strKey.Length > 0)
                {
                    strKey.AppendFormat(",");
                    strValue.AppendFormat(",");
                }
                strKey.Append(keypair.Key);
                strValue.Append(keypair.Value);
            }
            str.AppendFormat(@"({0}) values ({1})", strKey, strValue);
            return HandleDB(str.ToString());
        }

        /// <summary>
        /// 批量创建象限
        /// </summary>
        /// <param name="items"></param>
        public void CreateBoards(Dictionary<string, ModelBoard> items)
        {
            // Null or empty input returns without touching the database. Each board becomes its
            // own insert, built as in CreateBoard, and the whole list goes to BatchHandleDB in one
            // call. Existing rows are not checked, so a board_id already present gains a second
            // row.
            if (items == null || items.Count == 0) return;
            List<string> sqlList = new List<string>();
            foreach (ModelBoard item in items.Values)
            {
                StringBuilder strKey = new StringBuilder();
                StringBuilder strValue = new StringBuilder();
                StringBuilder str = new StringBuilder();

                Dictionary<string, string> dicParam = new Dictionary<string, string>();
                str.AppendFormat(@"insert into TBoard ");
                dicParam.Add("uid", String.Format("{0}", CState.loginShare.myUid));
                dicParam.Add("board_id", String.Format("'{0}'", EscapeSql(item.board_id)));
                dicParam.Add("create_time", String.Format("'{0}'", item.create_timeEx == null ? "" : TimeCov.ToDateTimeStr(item.create_timeEx, true)));
                dicParam.Add("modify_time", String.Format("'{0}'", item.modify_timeEx == null ? "" : TimeCov.ToDateTimeStr(item.modify_timeEx, true)));
                dicParam.Add("board_name", String.Format("'{0}'", item.board_name.Replace("'", "''")));
                dicParam.Add("board_filter_rule", String.Format("'{0}'", item.board_filter_rule.Replace("'", "''")));
                dicParam.Add("list_sort_result", String.Format("'{0}'", String.Format("{0}", item.list_sort_result).Replace("'", "''")));
                dicParam.Add("state", String.Format("'{0}'", item.state));
                dicParam.Add("type", String.Format("'{0}'", item.type));

                foreach (KeyValuePair<string, string> keypair in dicParam)
                {
                    if (strKey.Length > 0)
                    {
                        strKey.AppendFormat(",");
                        strValue.AppendFormat(",");
                    }
                    strKey.Append(keypair.Key);
                    strValue.Append(keypair.Value);
                }

                str.AppendFormat(@"({0}) values ({1})", strKey, strValue);

                sqlList.Add(str.ToString());
            }
            BatchHandleDB(sqlList);
        }


        /// <summary>
        /// 修改象限
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public bool ModifyBoard(ModelBoard item)
        {
            // Rewrites every column except board_id and type on all rows whose board_id matches,
            // whatever their current uid, and reassigns those rows to the current user. GetPair
            // builds each column=value pair, so these values are not escaped here.
            string sql = "update TBoard set "
                + GetPair("uid", CState.loginShare.myUid) + ","
                + GetPair("create_time", item.create_timeEx) + ","
                + GetPair("modify_time", item.modify_timeEx) + ","
                + GetPair("board_name", item.board_name) + ","
                + GetPair("board_filter_rule", item.board_filter_rule) + ","
                + GetPair("list_sort_result", item.list_sort_result) + ","
                + GetPair("state", item.state)
                + String.Format(" where board_id='{0}'", EscapeSql(item.board_id));
            return HandleDB(sql);
        }

        /// <summary>
        /// 批量修改象限
        /// </summary>
        /// <param name="items"></param>
        public void ModifyBoards(Dictionary<string, ModelBoard> items)
        {
            // Builds the same update as ModifyBoard for each value in items and runs them through
            // one BatchHandleDB call; null or empty input does nothing. The dictionary keys are
            // ignored, and each where clause uses the item's own board_id.
            if (items == null || items.Count == 0) return;
            List<string> sqlList = new List<string>();
            foreach (ModelBoard item in items.Values)
            {
                string sql = "update TBoard set "
                + GetPair("uid", CState.loginShare.myUid) + ","
                + GetPair("create_time", item.create_timeEx) + ","
                + GetPair("modify_time", item.modify_timeEx) + ","
                + GetPair("board_name", item.board_name) + ","
                + GetPair("board_filter_rule", item.board_filter_rule) + ","
                + GetPair("list_sort_result", item.list_sort_result) + ","
                + GetPair("state", item.state)
                + String.Format(" where board_id='{0}'", EscapeSql(item.board_id));
                sqlList.Add(sql);
            }
            BatchHandleDB(sqlList);
        }
        #endregion

        #region 删除

        /// <summary>
        /// 删除象限
        /// </summary>
        /// <param name="item"></param>
        /// <param name="isDelLoc"></param>
        /// <returns></returns>
        public bool DeleteBoard(ModelBoard item, bool isDelLoc)
        {
            // With isDelLoc true the rows are removed. Otherwise they stay, and only modify_time
            // and state are written from item, so the caller must set item.state to the value it
            // wants stored. Either way, every row with that board_id is affected, for any uid.
            string sql;
            if (isDelLoc)
            {
                sql = String.Format("delete from TBoard where board_id='{0}'", EscapeSql(item.board_id));
            }
            else
            {
                sql = "update TBoard set "
                + GetPair("modify_time", item.modify_timeEx) + ","
                + GetPair("state", item.state)
                + String.Format(" where board_id='{0}'", EscapeSql(item.board_id));
            }
            return HandleDB(sql);
        }

        /// <summary>
        /// 批量删除象限
        /// </summary>
        /// <param name="idList"></param>
        /// <returns></returns>
        public bool DeleteBoards(List<string> idList)
        {
            // A null or empty list counts as success without a query. Each id is escaped, and the
            // ids are joined with ',' inside one pair of outer quotes, so ids a and b give
            // board_id in ('a','b').
            if (idList == null || idList.Count == 0) return true;
            string sql = String.Format("delete from TBoard where board_id in ('{0}')", string.Join("','", idList.Select(id => EscapeSql(id))));
            return HandleDB(sql);
        }
        #endregion


        #region 固定象限所用，但计划也使用到
        /// <summary>
        /// 返回所有固定象限
        /// </summary>
        /// <param name="dicModel"></param>
        public void GetFixBoard(out Dictionary<string, ModelBoard> dicModel)
        {
            // Unlike GetAllBoard, this matches uid equal to myUid only, with no uid 0 rows and no
            // login validity check. It keys the result by board_name, so a second row with the
            // same name is skipped and the first one returned wins.
            dicModel = new Dictionary<string, ModelBoard>();

            StringBuilder st = new StringBuilder();
            // Both time columns pass through format() in the select. The aliases keep the names
            // create_time and modify_time, which the loop below reads.
            st.Append("Select uid,board_id,board_name,board_filter_rule,list_sort_result,format(create_time,'yyyy-mm-dd HH:mm:ss') as create_time,format(modify_time,'yyyy-mm-dd HH:mm:ss') as modify_time,state,type from TBoard where ");
            st.Append(" 1=1 and type = 9");
            st.AppendFormat(" and uid = '{0}'", CState.loginShare.myUid);
            DataTable dt = HandleDBSelect(st.ToString());
            if (dt == null) return;
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                DataRow dr = dt.Rows[i];
                string board_id = string.Format("{0}", dr["board_id"]);
                string board_name = string.Format("{0}", dr["board_name"]);
                if (dicModel.ContainsKey(board_name)) continue;
                DateTime dtxTmp, dtmTmp;
                // Times that fail to parse fall back to CState.dateNullDefault, as in the other
                // readers.
                var isOKA = DateTime.TryParse(String.Format("{0}", dr["create_time"]), out dtxTmp);
                var isOKB = DateTime.TryParse(String.Format("{0}", dr["modify_time"]), out dtmTmp);
                ModelBoard mModel = new ModelBoard()
                {
                    uid = Convert.ToInt32(string.Format("{0}", dr["uid"])),
                    board_id = board_id,
                    board_name = board_name,
                    board_filter_rule = String.Format("{0}", dr["board_filter_rule"]),
                    list_sort_result = String.Format("{0}", dr["list_sort_result"]),
                    create_timeEx = isOKA ? dtxTmp : CState.dateNullDefault,
                    modify_timeEx = isOKB ? dtmTmp : CState.dateNullDefault,
                    state = Convert.ToInt32(String.Format("{0}", dr["state"])),
                    type = Convert.ToInt32(string.Format("{0}", dr["type"])),
                };
                dicModel.Add(board_name, mModel);
            }
        }
        /// <summary>
        /// 创建固定象限
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public bool CreateFixBoard(ModelBoard item)
        {
            // Inserts one board the same way CreateBoards does, with uid from the current login
            // and type taken from item. The row only shows up in GetFixBoard if the caller sets
            // item.type to 9.
            StringBuilder strKey = new StringBuilder();
            StringBuilder strValue = new StringBuilder();
            StringBuilder str = new StringBuilder();

            Dictionary<string, string> dicParam = new Dictionary<string, string>();
            str.AppendFormat(@"insert into TBoard ");
            dicParam.Add("uid", String.Format("{0}", CState.loginShare.myUid));
            dicParam.Add("board_id", String.Format("'{0}'", EscapeSql(item.board_id)));
            dicParam.Add("create_time", String.Format("'{0}'", item.create_timeEx == null ? "" : TimeCov.ToDateTimeStr(item.create_timeEx, true)));
            dicParam.Add("modify_time", String.Format("'{0}'", item.modify_timeEx == null ? "" : TimeCov.ToDateTimeStr(item.modify_timeEx, true)));
            dicParam.Add("board_name", String.Format("'{0}'", item.board_name.Replace("'", "''")));
            dicParam.Add("board_filter_rule", String.Format("'{0}'", item.board_filter_rule.Replace("'", "''")));
            dicParam.Add("list_sort_result", String.Format("'{0}'", String.Format("{0}", item.list_sort_result).Replace("'", "''")));
            dicParam.Add("state", String.Format("'{0}'", item.state));
            dicParam.Add("type", String.Format("'{0}'", item.type));

            foreach (KeyValuePair<string, string> keypair in dicParam)
            {
                if (strKey.Length > 0)
                {
                    strKey.AppendFormat(",");
                    strValue.AppendFormat(",");
                }
                strKey.Append(keypair.Key);
                strValue.Append(keypair.Value);
            }
            str.AppendFormat(@"({0}) values ({1})", strKey, strValue);
            return HandleDB(str.ToString());
        }
        /// <summary>
        /// Differs from ModifyBoard by leaving uid untouched, so the rows keep their owner.
        /// board_id and type are not written either, and all rows with that board_id are updated.
        /// </summary>
        public bool ModifyFixBoard(ModelBoard item)
        {
            string sql = "update TBoard set "
                + GetPair("create_time", item.create_timeEx) + ","
                + GetPair("modify_time", item.modify_timeEx) + ","
                + GetPair("board_name", item.board_name) + ","
                + GetPair("board_filter_rule", item.board_filter_rule) + ","
                + GetPair("list_sort_result", item.list_sort_result) + ","
                + GetPair("state", item.state)
                + String.Format(" where board_id='{0}'", EscapeSql(item.board_id));
            return HandleDB(sql);
        }

        #endregion



        /// <summary>
        /// 删除指定用户的所有象限数据
        /// </summary>
        /// <param name="uid"></param>
        /// <returns></returns>
        public bool ClearTBoardAll(long uid)
        {
            // Removes all of that user's rows whatever their type or state; rows with uid 0 are
            // kept unless 0 is passed.
            string sql = String.Format("delete from TBoard where uid='{0}'", uid);
            return HandleDB(sql);
        }

        /// <summary>
        /// Doubles each single quote so the value can sit between single quotes in SQL text, so
        /// it's becomes it''s. A null comes back as null, which String.Format then writes as an
        /// empty string.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

    }

}
