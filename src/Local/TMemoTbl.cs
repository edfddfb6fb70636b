/*
 * Stores memos in a local SQLite table named TMemo and converts its rows to and from ModelMemo.
 * Statements are built as SQL text and run through the inherited HandleDB, HandleDBSelect or
 * BatchHandleDB. String values sit inside single quotes after EscapeSql doubles any embedded
 * quotes. The read methods return only rows with uid 0, plus the logged-in uid when the login is
 * valid, while the update and delete methods match on memo_id alone. None of the other methods
 * create the table, so CreateTbl is expected to have run first.
 */
using System;
using System.Collections.Generic;
using LorroRix.Common;
using LorroRix.Model;

namespace LorroRix.Local
{
    /// <summary>
    /// Inherits the statement runners that every method below relies on.
    /// </summary>
    public class TMemoTbl : LocalDbBase
    {
        #region 数据库操作
        /// <summary>
        /// 创建数据库表
        /// </summary>
        public void CreateTbl()
        {
            #region sql
            // The table declares no primary key or unique constraint, so several rows can share a
            // memo_id. GetAllMemo keeps the first such row returned, and GetMemoById reads only
            // the first row. Running this again is harmless because of IF NOT EXISTS.
            string sql = "";
            sql = sql + "CREATE table IF NOT EXISTS 'TMemo' (";
            sql = sql + @"'uid' INTEGER, 
                            'memo_id' TEXT, 
                            'board_id' TEXT, 
                            'content' TEXT, 
                            'create_time' TEXT, 
                            'modify_time' TEXT, 
                            'memo_type' INTEGER, 
                            'state' INTEGER,
                            'memo_name' TEXT,
                            'tag_list' TEXT,
                            'stick_time' TEXT,
                            'done_time' TEXT);";
            #endregion
            // The result of HandleDB is discarded, so a failed create is not reported to the
            // caller.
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
            // Doubling quotes lets the value sit inside a '...' literal, so it's becomes it''s.
            // Null turns into an empty string, so a null id matches rows whose memo_id is empty.
            return value == null ? "" : value.Replace("'", "''");
        }

        #region 服务器同步时相关
        /// <summary>
        /// 更新 创建 修改时间 (从服务器同步过来的)
        /// </summary>
        /// <param name="memoId"></param>
        /// <param name="serverTime"></param>
        /// <param name="isCreate">true=同时更新创建时间，false=只更新修改时间</param>
        /// <returns></returns>
        public bool UpdateTimeFromServer(string memoId, string serverTime, bool isCreate = false)
        {
            string sql = "";
            // When isCreate is true, both create_time and modify_time take serverTime; otherwise
            // only modify_time changes. The match is on memo_id only, with no uid filter, so every
            // row with that id is updated.
            if (isCreate == true)
            {
                sql = "update TMemo set "
                      + GetPair("create_time", serverTime)
                      + ","
                      + GetPair("modify_time", serverTime)
                      + $" where memo_id='{EscapeSql(memoId)}'";
            }
            else
            {
                sql = "update TMemo set "
                      + GetPair("modify_time", serverTime)
                      + $" where memo_id='{EscapeSql(memoId)}'";
            }

            // Returns the success flag from HandleDB.
            return (HandleDB(sql));
        }

        /// <summary>
        /// 更新 置顶 修改时间 (从服务器同步过来的)
        /// </summary>
        /// <param name="memoId"></param>
        /// <param name="serverTime"></param>
        /// <returns></returns>
        public bool UpdateStickTimeFromServer(string memoId, string serverTime)
        {
            string sql = "";
            // stick_time and modify_time both receive the same server time in one statement, and
            // the row is matched by memo_id only.
            sql = "update TMemo set "
                  + GetPair("stick_time", serverTime)
                  + ","
                  + GetPair("modify_time", serverTime)
                  + $" where memo_id='{EscapeSql(memoId)}'";

            return (HandleDB(sql));
        }

        /// <summary>
        /// 更新 完成 修改时间 (从服务器同步过来的)
        /// </summary>
        /// <param name="memoId"></param>
        /// <param name="serverTime"></param>
        /// <returns></returns>
        public bool UpdateDoneTimeFromServer(string memoId, string serverTime)
        {
            string sql = "";
            // As with the stick time, done_time and modify_time get the same server value in a
            // single update.
            sql = "update TMemo set "
                  + GetPair("done_time", serverTime)
                  + ","
                  + GetPair("modify_time", serverTime)
                  + $" where memo_id='{EscapeSql(memoId)}'";

            return (HandleDB(sql));
        }
        #endregion

        #region 查询
        /// <summary>
        /// 得到备忘录中的所有备忘
        /// </summary>
        /// <param name="dicModel"></param>
        public void GetAllMemo(out Dictionary<string, ModelMemo> dicModel)
        {
            // The out dictionary is assigned first, so callers get an empty, non-null dictionary
            // even when the query returns nothing or fails.
            dicModel = new Dictionary<string, ModelMemo>();

            System.Text.StringBuilder strBuilder = new System.Text.StringBuilder();
            strBuilder.Append(@"Select uid,memo_id,board_id,content,create_time,modify_time,memo_type,state,memo_name,tag_list,done_time,stick_time from TMemo where ");
            // The 1=1 condition lets each filter that follows begin with " and" without checking
            // whether it is the first.
            strBuilder.Append(@"1=1");
            //uid       只能看到自己的和未登录时的
            if (CState.loginShare.IsValid())
            {
                // When logged in, rows with uid 0 and rows with the user's uid are both visible;
                // when logged out, only uid 0 rows are. For example, myUid 42 gives " and uid in
                // (0,42)".
                strBuilder.AppendFormat(@" and uid in (0,{0})", CState.loginShare.myUid);
            }
            else
            {
                strBuilder.AppendFormat(@" and uid in (0)");
            }


            // A null table is treated as no data.
            System.Data.DataTable dt = LocalDbBase.HandleDBSelect(strBuilder.ToString());
            if (dt == null)
            {
                return;
            }

            // dtTmp is a typed null that gives the conditionals below the type DateTime?, so a
            // failed parse of the done or stick time yields null.
            DateTime? dtTmp = null;
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                System.Data.DataRow currentRow = dt.Rows[i];
                string memoId = $"{currentRow["memo_id"]}";

                // A row whose id is already in the dictionary is skipped, so the first row
                // returned for a duplicated memo_id wins.
                if (dicModel.ContainsKey(memoId) == false)
                {
                    DateTime createTime, modifyTime, doneTime, stickTime;
                    // Each time column is parsed on its own, so a NULL or malformed value fails
                    // only its own TryParse and does not stop the row from loading.
                    var b1 = DateTime.TryParse($"{currentRow["create_time"]}", out createTime);
                    var b2 = DateTime.TryParse($"{currentRow["modify_time"]}", out modifyTime);
                    var b3 = DateTime.TryParse($"{currentRow["done_time"]}", out doneTime);
                    var b4 = DateTime.TryParse($"{currentRow["stick_time"]}", out stickTime);

                    // A failed create or modify parse gives an empty display string and
                    // CState.dateNullDefault, while failed done and stick times become null. uid,
                    // memo_type and state go through Convert.ToInt32 on their text form. A NULL in
                    // any of them formats as an empty string, so it throws FormatException and
                    // stops the load.
                    dicModel.Add(memoId, new ModelMemo()
                    {
                        uid = Convert.ToInt32($"{currentRow["uid"]}"),
                        memo_id = memoId,
                        board_id = $"{currentRow["board_id"]}",
                        content = $"{currentRow["content"]}",
                        memo_type = Convert.ToInt32($"{currentRow["memo_type"]}"),
                        state = Convert.ToInt32($"{currentRow["state"]}"),

                        create_time = (b1 ? createTime.ToString("yyyy-MM-dd HH:mm:ss") : ""),
                        modify_time = (b2 ? modifyTime.ToString("yyyy-MM-dd HH:mm:ss") : ""),
                        create_timeEx = (b1 ? createTime : CState.dateNullDefault),
                        modify_timeEx = (b2 ? modifyTime : CState.dateNullDefault),
                        done_timeEx = (b3 ? doneTime : dtTmp),
                        stick_timeEx = (b4 ? stickTime : dtTmp),

                        memo_name = $"{currentRow["memo_name"]}",
                        tag_list = CMethod.DeserializeJson($"{currentRow["tag_list"]}"),
                    });
                }
            }
        }


        /// <summary>
        /// 根据memoId 得到备忘
        /// </summary>
        /// <param name="memoId"></param>
        /// <param name="model"></param>
        /// <returns></returns>
        public bool GetMemoById(string memoId, out ModelMemo model)
        {
            // model stays null whenever false is returned.
            model = null;
            System.Text.StringBuilder strBuilder = new System.Text.StringBuilder();
            strBuilder.Append(@"Select uid,memo_id,board_id,content,create_time,modify_time,memo_type,state,memo_name,tag_list,done_time,stick_time from TMemo where ");
            // The id is escaped, and the same uid visibility rule as in GetAllMemo applies, so a
            // memo stored under another uid is reported as not found.
            strBuilder.AppendFormat(@" memo_id = '{0}'", EscapeSql(memoId));

            //uid       只能看到自己的和未登录时的
            if (CState.loginShare.IsValid())
            {
                strBuilder.AppendFormat(@" and uid in (0,{0})", CState.loginShare.myUid);
            }
            else
            {
                strBuilder.Append(@" and uid in (0)");
            }

            System.Data.DataTable dt = LocalDbBase.HandleDBSelect(strBuilder.ToString());
            // A missing table and an empty result both count as not found.
            if (dt == null || dt.Rows.Count == 0)
            {
                return false;
            }
            // Only the first row is used and any duplicates of the id are ignored; parsing and
            // defaults match GetAllMemo.
            System.Data.DataRow currentRow = dt.Rows[0];
            {
                DateTime createTime, modifyTime, doneTime, stickTime;
                var b1 = DateTime.TryParse($"{currentRow["create_time"]}", out createTime);
                var b2 = DateTime.TryParse($"{currentRow["modify_time"]}", out modifyTime);
                var b3 = DateTime.TryParse($"{currentRow["done_time"]}", out doneTime);
                var b4 = DateTime.TryParse($"{currentRow["stick_time"]}", out stickTime);


                DateTime? dtTmp = null;
                model = new ModelMemo()
                {
                    uid = Convert.ToInt32($"{currentRow["uid"]}"),
                    memo_id = $"{currentRow["memo_id"]}",
                    board_id = $"{currentRow["board_id"]}",
                    content = $"{currentRow["content"]}",
                    memo_type = Convert.ToInt32($"{currentRow["memo_type"]}"),
                    state = Convert.ToInt32($"{currentRow["state"]}"),

                    create_time = (b1 ? createTime.ToString("yyyy-MM-dd HH:mm:ss") : ""),
                    modify_time = (b2 ? modifyTime.ToString("yyyy-MM-dd HH:mm:ss") : ""),
                    create_timeEx = (b1 ? createTime : CState.dateNullDefault),
                    modify_timeEx = (b2 ? modifyTime : CState.dateNullDefault),
                    done_timeEx = (b3 ? doneTime : dtTmp),
                    stick_timeEx = (b4 ? stickTime : dtTmp),

                    memo_name = $"{currentRow["memo_name"]}",
                    tag_list = CMethod.DeserializeJson($"{currentRow["tag_list"]}"),
                };
                return true;
            }
        }

        /// <summary>
        /// 指定memo_id是否已存在
        /// </summary>
        /// <param name="memoId"></param>
        public bool IsExistData(string memoId)
        {
            // count(*) returns exactly one row even when nothing matches, so the row checks below
            // only catch a failed query.
            System.Text.StringBuilder strBuilder = new System.Text.StringBuilder();
            strBuilder.Append(@"Select count(*) as count from TMemo where ");
            strBuilder.Append(@"1=1");

            strBuilder.AppendFormat(@" and memo_id = '{0}'", EscapeSql(memoId));

            //uid       只能看到自己的和未登录时的
            if (CState.loginShare.IsValid())
            {
                // Existence uses the same uid visibility as the readers, so an id stored under a
                // different uid counts as absent.
                strBuilder.AppendFormat(@" and uid in (0,{0})", CState.loginShare.myUid);
            }
            else
            {
                strBuilder.AppendFormat(@" and uid in (0)");
            }

            System.Data.DataTable dt = LocalDbBase.HandleDBSelect(strBuilder.ToString());
            if (dt == null)
            {
                return false;
            }
            if (dt.Rows.Count == 0)
            {
                return false;
            }

            System.Data.DataRow currentRow = dt.Rows[0];

            // Any positive count, duplicates included, means the id exists.
            return Convert.ToInt32($"{currentRow["count"]}") > 0;
        }
        #endregion

        #region 创建 修改 删除
        /// <summary>
        /// 创建
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public bool CreateMemo(ModelMemo item)
        {
            // The statement takes the form "insert into TMemo (cols) values (vals)". Names and
            // values are appended in one pass over keyDic, so each value stays paired with its
            // column.
            System.Text.StringBuilder strKeyTmp = new System.Text.StringBuilder();
            System.Text.StringBuilder strKeys = new System.Text.StringBuilder();
            System.Text.StringBuilder strValues = new System.Text.StringBuilder();
            strKeyTmp.AppendFormat(@"insert into TMemo ");

            Dictionary<string, string> keyDic = new Dictionary<string, string>();
            // uid comes from the current login, not from item.uid. Every value, the integer
            // columns included, is written as a quoted literal, and SQLite's INTEGER affinity
            // stores numeric-looking text as an integer.
            keyDic.Add("uid", $"'{CState.loginShare.myUid}'");
            keyDic.Add("memo_id", $"'{EscapeSql(item.memo_id)}'");
            keyDic.Add("board_id", $"'{EscapeSql(item.board_id)}'");
            // A null time is stored as an empty string, which TryParse later rejects, so it reads
            // back as empty or null.
            keyDic.Add("create_time", $"'{(item.create_timeEx == null ? "" : TimeCov.ToDateTimeStr(item.create_timeEx, true))}'");
            keyDic.Add("modify_time", $"'{(item.modify_timeEx == null ? "" : TimeCov.ToDateTimeStr(item.modify_timeEx, true))}'");
            keyDic.Add("done_time", $"'{(item.done_timeEx == null ? "" : TimeCov.ToDateTimeStr(item.done_timeEx, true))}'");
            keyDic.Add("stick_time", $"'{(item.stick_timeEx == null ? "" : TimeCov.ToDateTimeStr(item.stick_timeEx, true))}'");
            // content is escaped inline instead of through EscapeSql, so it must not be null here.
            keyDic.Add("content", $"'{item.content.Replace("'", "''")}'");
            keyDic.Add("memo_type", $"'{item.memo_type}'");
            keyDic.Add("state", $"'{item.state}'");
            // tag_list is stored as JSON text and read back with CMethod.DeserializeJson.
            keyDic.Add("tag_list", $"'{EscapeSql(CMethod.SerializeJson(item.tag_list))}'");
            keyDic.Add("memo_name", $"'{EscapeSql(item.memo_name)}'");

            foreach (var keyValue in keyDic)
            {
                // A comma goes before every pair except the first. For example, two pairs give the
                // keys "uid,memo_id" and the values "'42','m1'".
                if (strKeys.Length > 0)
                {
                    strKeys.AppendFormat(",");
                    strValues.AppendFormat(",");
                }

                strKeys.Append(keyValue.Key);
                strValues.Append(keyValue.Value);
            }

            strKeyTmp.AppendFormat("({0}) values ({1})", strKeys, strValues);

            // Returns the success flag from HandleDB. Existing ids are not looked up first, so
            // inserting the same memo_id again adds another row.
            return HandleDB(strKeyTmp.ToString());
        }
        /// <summary>
        /// 批量创建
        /// </summary>
        /// <param name="items"></param>
        public void CreateMemos(Dictionary<string, ModelMemo> items)
        {
            // A null or empty dictionary writes nothing.
            if (items == null)
            {
                return;
            }
            if (items.Count == 0)
            {
                return;
            }
            List<string> t_arr = new List<string>();
            // Only the values are used; the dictionary keys play no part in the SQL. Each memo
            // yields one INSERT built as in CreateMemo, except that uid is written without quotes.
            foreach (var item in items.Values)
            {
                System.Text.StringBuilder strKeyTmp = new System.Text.StringBuilder();
                System.Text.StringBuilder strKeys = new System.Text.StringBuilder();
                System.Text.StringBuilder strValues = new System.Text.StringBuilder();
                strKeyTmp.AppendFormat(@"insert into TMemo ");

                Dictionary<string, string> keyDic = new Dictionary<string, string>();
                keyDic.Add("uid", $"{CState.loginShare.myUid}");
                keyDic.Add("memo_id", $"'{EscapeSql(item.memo_id)}'");
                keyDic.Add("board_id", $"'{EscapeSql(item.board_id)}'");
                keyDic.Add("create_time", $"'{(item.create_timeEx == null ? "" : TimeCov.ToDateTimeStr(item.create_timeEx, true))}'");
                keyDic.Add("modify_time", $"'{(item.modify_timeEx == null ? "" : TimeCov.ToDateTimeStr(item.modify_timeEx, true))}'");
                keyDic.Add("done_time", $"'{(item.done_timeEx == null ? "" : TimeCov.ToDateTimeStr(item.done_timeEx, true))}'");
                keyDic.Add("stick_time", $"'{(item.stick_timeEx == null ? "" : TimeCov.ToDateTimeStr(item.stick_timeEx, true))}'");
                keyDic.Add("content", $"'{item.content.Replace("'", "''")}'");
                keyDic.Add("memo_type", $"'{item.memo_type}'");
                keyDic.Add("state", $"'{item.state}'");
                keyDic.Add("tag_list", $"'{EscapeSql(CMethod.SerializeJson(item.tag_list))}'");
                keyDic.Add("memo_name", $"'{EscapeSql(item.memo_name)}'");

                foreach (var keyValue in keyDic)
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

                t_arr.Add(strKeyTmp.ToString());
            }

            // All statements go to BatchHandleDB together after the loop, so nothing is sent until
            // every statement has been built.
            BatchHandleDB(t_arr);
        }

        /// <summary>
        /// 清空数据
        /// </summary>
        /// <param name="uid">用户uid 只能清除自己的</param>
        /// <returns></returns>
        public bool ClearMemo(long uid)
        {
            // Only rows with exactly this uid are removed; uid 0 rows remain unless 0 is passed.
            return HandleDB(string.Format("delete from TMemo where uid={0}", uid));
        }


        /// <summary>
        /// 更新备忘录(不改变顺序号)
        /// </summary>
        /// <param name="item"></param>
        public bool ModifyMemo(ModelMemo item)
        {
            // Every column except uid and memo_id is overwritten from item, so fields the caller
            // left unset replace the stored values. GetPair formats each value, and the times are
            // passed as the nullable Ex fields. The row is matched on memo_id only.
            string sql = "update TMemo set "
                         + GetPair("board_id", item.board_id)
                         + ","
                         + GetPair("create_time", item.create_timeEx)
                         + ","
                         + GetPair("modify_time", item.modify_timeEx)
                         + ","
                         + GetPair("done_time", item.done_timeEx)
                         + ","
                         + GetPair("stick_time", item.stick_timeEx)
                         + ","
                         + GetPair("content", item.content)
                         + ","
                         + GetPair("memo_type", item.memo_type)
                         + ","
                         + GetPair("state", item.state)
                         + ","
                         + GetPair("memo_name", item.memo_name)
                         + ","
                         + GetPair("tag_list", CMethod.SerializeJson(item.tag_list))
                         + string.Format(" where memo_id='{0}'", EscapeSql(item.memo_id));

            // Returns the success flag from HandleDB.
            return HandleDB(sql);
        }
        /// <summary>
        /// 批量修改
        /// </summary>
        /// <param name="items"></param>
        public void ModifyMemos(Dictionary<string, ModelMemo> items)
        {
            // Null or empty input does nothing.
            if (items == null)
            {
                return;
            }
            if (items.Count == 0)
            {
                return;
            }
            List<string> t_arr = new List<string>();
            // Builds one UPDATE per memo, the same as ModifyMemo, and sends them all through
            // BatchHandleDB after the loop.
            foreach (var item in items.Values)
            {
                string sql = "update TMemo set "
                         + GetPair("board_id", item.board_id)
                         + ","
                         + GetPair("create_time", item.create_timeEx)
                         + ","
                         + GetPair("modify_time", item.modify_timeEx)
                         + ","
                         + GetPair("done_time", item.done_timeEx)
                         + ","
                         + GetPair("stick_time", item.stick_timeEx)
                         + ","
                         + GetPair("content", item.content)
                         + ","
                         + GetPair("memo_type", item.memo_type)
                         + ","
                         + GetPair("state", item.state)
                         + ","
                         + GetPair("memo_name", item.memo_name)
                         + ","
                         + GetPair("tag_list", CMethod.SerializeJson(item.tag_list))
                         + string.Format(" where memo_id='{0}'", EscapeSql(item.memo_id));

                t_arr.Add(sql);
            }

            BatchHandleDB(t_arr);
        }

        /// <summary>
        /// 删除备忘录
        /// </summary>
        /// <param name="item"></param>
        /// <param name="isDelLoc">是否删除本地记录 因为 未登录可以查看本地 登录后需要先删除云端 成功后再删除本地的</param>
        public bool DeleteMemo(ModelMemo item, bool isDelLoc)
        {
            string sql = "";
            // When isDelLoc is true, every row with this memo_id is removed. Otherwise the row is
            // kept and only modify_time and state are written from item, so the caller sets on
            // item whatever state marks the deletion.
            if (isDelLoc == true)
            {
                sql = string.Format("delete from TMemo where memo_id='{0}'", EscapeSql(item.memo_id));
            }
            else
            {
                sql = "update TMemo set "
                      + GetPair("modify_time", item.modify_timeEx)
                      + ","
                      + GetPair("state", item.state)
                      + string.Format(" where memo_id='{0}'", EscapeSql(item.memo_id));
            }

            return HandleDB(sql);
        }

        /// <summary>
        /// 批量删除备忘录记录
        /// </summary>
        /// <param name="idList"></param>
        public bool DeleteMemos(List<string> idList)
        {
            // A null or empty list returns true at once without touching the database.
            if (idList == null || idList.Count == 0)
            {
                return true;
            }
            // Each id is escaped and the list is joined into one IN clause; for example, ids a and
            // b give memo_id in ('a','b').
            return HandleDB(string.Format("delete from TMemo where memo_id in ('{0}')", string.Join("','", idList.ConvertAll(id => EscapeSql(id)))));
        }
        #endregion
    }
}
