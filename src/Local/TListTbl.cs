/*
 * Stores to-do list items in a local TList table and reads them back as ModelList objects, by
 * building SQL text and passing it to the inherited HandleDB, HandleDBSelect and BatchHandleDB.
 * Inserts and lookups double the single quotes in text values, mostly through EscapeLiteral,
 * before placing them inside quoted literals. Reads keep only rows whose uid is 0 or the logged-in
 * user's uid from CState.loginShare. Updates and deletes that match on list_id carry no uid
 * condition. CreateTbl has to run before the other methods, since they all assume its table and
 * column names.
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
    /// 清单表 - Local database operations for TList table
    /// </summary>
    public class TListTbl : LocalDbBase
    {
        #region 表操作

        /// <summary>
        /// 创建表清单
        /// </summary>
        public void CreateTbl()
        {
            // The table has no primary key or unique constraint, so list_id can repeat, and IF NOT
            // EXISTS leaves an existing table and its rows untouched when this runs again.
            string sqlStr = @"CREATE table IF NOT EXISTS 'TList' (" +
                            "'uid' INTEGER" +
                            ", 'list_id' TEXT" +
                            ", 'content' TEXT" +
                            ", 'plan_id' TEXT" +
                            ", 'tag_list' TEXT" +
                            ", 'create_time' TEXT" +
                            ", 'modify_time' TEXT" +
                            ", 'state' INTEGER" +
                            ", 'stick_time' TEXT" +
                            ", 'done_time' TEXT" +
                            ", 'target_date' TEXT" +
                            ", 'remind_date' TEXT" +
                            ", 'remind_time' TEXT" +
                            ", 'list_begin_time' TEXT" +
                            ", 'list_end_time' TEXT" +
                            ", 'list_all_day' TEXT" +
                            ", 'describe' TEXT" +
                            ", 'position' TEXT" +
                            ", 'list_color' TEXT" +
                            ");";

            // The success flag from HandleDB is discarded here, so a failed CREATE is not reported
            // to the caller.
            HandleDB(sqlStr);
        }

        /// <summary>
        /// 更新表清单
        /// </summary>
        public void UpdateTbl()
        {
        }

        #endregion

        /// <summary>
        /// 更新清单创建、更新时间
        /// </summary>
        /// <param name="listId"></param>
        /// <param name="serverTime"></param>
        /// <param name="isCreate"></param>
        /// <returns></returns>
        public bool UpdateTimeFromServer(string listId, string serverTime, bool isCreate = false)
        {
            // Both inputs are escaped before they reach any literal; a null stays null and is then
            // passed to GetPair as is.
            listId = EscapeLiteral(listId);
            serverTime = EscapeLiteral(serverTime);
            string strMySql;
            // With isCreate both timestamps get the same server value; otherwise only modify_time
            // changes and create_time keeps its stored value.
            if (isCreate)
            {
                strMySql = $"update TList set " + GetPair("create_time", serverTime) + "," + GetPair("modify_time", serverTime) + $" where list_id='{listId}'";
            }
            else
            {
                strMySql = $"update TList set " + GetPair("modify_time", serverTime) + $" where list_id='{listId}'";
            }
            return HandleDB(strMySql);
        }

        /// <summary>
        /// 更新清单完成停留时间
        /// </summary>
        /// <param name="listId"></param>
        /// <param name="serverTime"></param>
        /// <returns></returns>
        public bool UpdateStickTimeFromServer(string listId, string serverTime)
        {
            listId = EscapeLiteral(listId);
            serverTime = EscapeLiteral(serverTime);
            // stick_time and modify_time both receive the one server time, so the row's last
            // change matches the pin time.
            string strMySql = $"update TList set " + GetPair("stick_time", serverTime) + "," + GetPair("modify_time", serverTime) + $" where list_id='{listId}'";
            return HandleDB(strMySql);
        }

        /// <summary>
        /// 更新清单完成时间
        /// </summary>
        /// <param name="listId"></param>
        /// <param name="serverTime"></param>
        /// <returns></returns>
        public bool UpdateDoneTimeFromServer(string listId, string serverTime)
        {
            listId = EscapeLiteral(listId);
            serverTime = EscapeLiteral(serverTime);
            // done_time and modify_time are set together from the same server value, the same way
            // UpdateStickTimeFromServer handles stick_time.
            string strMySql = $"update TList set " + GetPair("done_time", serverTime) + "," + GetPair("modify_time", serverTime) + $" where list_id='{listId}'";
            return HandleDB(strMySql);
        }

        /// <summary>
        /// 获取所有清单
        /// </summary>
        /// <param name="dicModel"></param>
        public void GetAllList(out Dictionary<string, ModelList> dicModel)
        {
            // The dictionary is created before any query, so callers always get a non-null,
            // possibly empty, result, even when the select fails.
            dicModel = new Dictionary<string, ModelList>();

            StringBuilder strSql = new StringBuilder();
            strSql.Append("Select uid,list_id,content,plan_id,tag_list,state,create_time,modify_time,done_time,stick_time,target_date,remind_date,remind_time,list_begin_time,list_end_time,list_all_day,describe,position,list_color from TList where ");
            // The 1=1 makes every later clause start with "and"; rows with an empty list_id are
            // skipped because they could not act as dictionary keys.
            strSql.Append(" 1=1 and list_id<>'' ");
            // Rows with uid 0 are read for every session; a valid login adds that user's uid,
            // giving for example "uid in (0,42)" for uid 42.
            if (CState.loginShare.IsValid())
            {
                strSql.AppendFormat(" and uid in (0,{0})", CState.loginShare.myUid);
            }
            else
            {
                strSql.AppendFormat(" and uid in (0)");
            }

            DataTable dt = HandleDBSelect(strSql.ToString());
            // A null table means the select failed, and the caller then gets the empty dictionary
            // created above.
            if (dt == null)
            {
                return;
            }

            #region 字段解析
            // Typed as a nullable DateTime so the conditional expressions below have a shared type
            // when a date does not parse.
            Nullable<DateTime> cannotNull = null;
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                DataRow row = dt.Rows[i];

                string list_id = $"{row["list_id"]}";
                // list_id is not unique in the table, so when rows repeat, only the first one
                // returned is kept and later duplicates are dropped.
                if (!dicModel.ContainsKey(list_id))
                {
                    DateTime createTime, modifyTime, doneTime, stickTime;
                    // Interpolating a DBNull gives an empty string, which fails to parse; create
                    // and modify then fall back to CState.dateNullDefault, while done and stick
                    // become null.
                    bool b1 = DateTime.TryParse($"{row["create_time"]}", out createTime);
                    bool b2 = DateTime.TryParse($"{row["modify_time"]}", out modifyTime);
                    bool b3 = DateTime.TryParse($"{row["done_time"]}", out doneTime);
                    bool b4 = DateTime.TryParse($"{row["stick_time"]}", out stickTime);

                    // uid and state go through Convert.ToInt32 on their string form, so a NULL or
                    // non-numeric value in either column throws FormatException instead of
                    // skipping the row.
                    dicModel.Add(list_id, new ModelList()
                    {
                        uid = Convert.ToInt32($"{row["uid"]}"),
                        list_id = list_id,
                        content = $"{row["content"]}",
                        plan_id = $"{row["plan_id"]}",
                        tag_list = CMethod.DeserializeJson($"{row["tag_list"]}"),
                        state = Convert.ToInt32($"{row["state"]}"),
                        create_timeEx = b1 ? createTime : CState.dateNullDefault,
                        modify_timeEx = b2 ? modifyTime : CState.dateNullDefault,
                        done_timeEx = b3 ? (Nullable<DateTime>)doneTime : cannotNull,
                        stick_timeEx = b4 ? (Nullable<DateTime>)stickTime : cannotNull,

                        target_date = $"{row["target_date"]}",
                        remind_date = $"{row["remind_date"]}",
                        remind_time = $"{row["remind_time"]}",
                        list_begin_time = $"{row["list_begin_time"]}",
                        list_end_time = $"{row["list_end_time"]}",
                        list_all_day = $"{row["list_all_day"]}",
                        describe = $"{row["describe"]}",
                        position = $"{row["position"]}",
                        list_color = $"{row["list_color"]}"
                    });
                }
            }
            #endregion
        }

        /// <summary>
        /// Loads one item by list_id under the same uid filter as GetAllList; returns false with
        /// model set to null when nothing matches or the query fails.
        /// </summary>
        public bool GetListById(string listId, out ModelList model)
        {
            model = null;
            StringBuilder strSql = new StringBuilder();
            strSql.Append("Select uid,list_id,content,plan_id,tag_list,state,create_time,modify_time,done_time,stick_time,target_date,remind_date,remind_time,list_begin_time,list_end_time,list_all_day,describe,position,list_color from TList where ");
            // The id is escaped so a quote inside it cannot end the literal; for example it's
            // becomes it''s.
            strSql.AppendFormat(" list_id = '{0}'", EscapeLiteral(listId));

            if (CState.loginShare.IsValid())
            {
                strSql.AppendFormat(" and uid in (0,{0})", CState.loginShare.myUid);
            }
            else
            {
                strSql.Append(" and uid in (0)");
            }

            DataTable dt = HandleDBSelect(strSql.ToString());
            // A failed query and a missing row are treated the same way, and the caller cannot
            // tell them apart.
            if (dt == null || dt.Rows.Count == 0)
            {
                return false;
            }

            #region 字段解析
            // Only the first row is read; with duplicate list_id values, which row comes first
            // depends on the order the database returns them.
            DataRow row = dt.Rows[0];
            DateTime createTime, modifyTime, doneTime, stickTime;
            bool b1 = DateTime.TryParse($"{row["create_time"]}", out createTime);
            bool b2 = DateTime.TryParse($"{row["modify_time"]}", out modifyTime);
            bool b3 = DateTime.TryParse($"{row["done_time"]}", out doneTime);
            bool b4 = DateTime.TryParse($"{row["stick_time"]}", out stickTime);
            Nullable<DateTime> cannotNull = null;

            model = new ModelList()
            {
                uid = Convert.ToInt32($"{row["uid"]}"),
                list_id = $"{row["list_id"]}",
                content = $"{row["content"]}",
                plan_id = $"{row["plan_id"]}",
                tag_list = CMethod.DeserializeJson($"{row["tag_list"]}"),
                state = Convert.ToInt32($"{row["state"]}"),
                create_timeEx = b1 ? createTime : CState.dateNullDefault,
                modify_timeEx = b2 ? modifyTime : CState.dateNullDefault,
                done_timeEx = b3 ? (Nullable<DateTime>)doneTime : cannotNull,
                stick_timeEx = b4 ? (Nullable<DateTime>)stickTime : cannotNull,
                target_date = $"{row["target_date"]}",
                remind_date = $"{row["remind_date"]}",
                remind_time = $"{row["remind_time"]}",
                list_begin_time = $"{row["list_begin_time"]}",
                list_end_time = $"{row["list_end_time"]}",
                list_all_day = $"{row["list_all_day"]}",
                describe = $"{row["describe"]}",
                position = $"{row["position"]}",
                list_color = $"{row["list_color"]}"
            };
            #endregion

            // The field mapping above matches GetAllList, so both paths produce the same ModelList
            // for the same row.
            return true;
        }

        /// <summary>
        /// 判断数据是否存在
        /// </summary>
        /// <param name="listId"></param>
        /// <returns></returns>
        public bool IsExistData(string listId)
        {
            // Counts rows for this list_id that are visible to the current session, using the same
            // uid rule as the reads.
            StringBuilder strSql = new StringBuilder();
            strSql.Append("Select count(*) as count from TList where ");
            strSql.Append("1=1");
            strSql.AppendFormat(" and list_id = '{0}'", EscapeLiteral(listId));

            if (CState.loginShare.IsValid())
            {
                strSql.AppendFormat(" and uid in (0,{0})", CState.loginShare.myUid);
            }
            else
            {
                strSql.AppendFormat(" and uid in (0)");
            }
            DataTable dt = HandleDBSelect(strSql.ToString());
            if (dt == null)
            {
                return false;
            }

            if (dt.Rows.Count == 0)
            {
                return false;
            }
            DataRow row = dt.Rows[0];

            // COUNT always yields one row, so the checks above only guard against a failed query;
            // any positive count means the item exists.
            return Convert.ToInt32($"{row["count"]}") > 0;
        }

        #region 操作 - 单条

        /// <summary>
        /// 创建清单单条数据
        /// </summary>
        /// <param name="item">清单</param>
        /// <returns></returns>
        public bool CreateList(ModelList item, bool isBatch = false)
        {
            // sqlSB holds the whole statement, sqlSB1 the column list and sqlSB2 the matching
            // value list.
            StringBuilder sqlSB = new StringBuilder();
            StringBuilder sqlSB1 = new StringBuilder();
            StringBuilder sqlSB2 = new StringBuilder();

            Dictionary<string, string> dicKeyValue = new Dictionary<string, string>();

            sqlSB.AppendFormat($"insert into TList ");
            // Batch inserts keep the uid carried by the item, as in data copied from elsewhere;
            // single inserts stamp the current login's uid instead.
            if (isBatch)
            {
                dicKeyValue.Add("uid", string.Format("{0}", item.uid));
            }
            else
            {
                dicKeyValue.Add("uid", string.Format("{0}", CState.loginShare.myUid));
            }
            dicKeyValue.Add("list_id", string.Format("'{0}'", EscapeLiteral(item.list_id)));
            // A null timestamp is stored as an empty string, which GetAllList later fails to parse
            // and maps back to the default or to null.
            dicKeyValue.Add("create_time", string.Format("'{0}'", !item.create_timeEx.HasValue ? "" : item.create_timeEx.ToDateTimeStr(true)));
            dicKeyValue.Add("modify_time", string.Format("'{0}'", !item.modify_timeEx.HasValue ? "" : item.modify_timeEx.ToDateTimeStr(true)));
            dicKeyValue.Add("done_time", string.Format("'{0}'", !item.done_timeEx.HasValue ? "" : item.done_timeEx.ToDateTimeStr(true)));
            dicKeyValue.Add("stick_time", string.Format("'{0}'", !item.stick_timeEx.HasValue ? "" : item.stick_timeEx.ToDateTimeStr(true)));
            // Doubling quotes keeps the SQL literal intact. This line throws if content is null.
            string str = item.content.Replace("'", "''");
            dicKeyValue.Add("content", string.Format("'{0}'", $"{str}"));
            // state is written as a quoted literal; SQLite's INTEGER column affinity stores it as
            // a number.
            dicKeyValue.Add("state", string.Format("'{0}'", item.state));
            dicKeyValue.Add("plan_id", string.Format("'{0}'", EscapeLiteral(item.plan_id)));
            dicKeyValue.Add("tag_list ", string.Format("'{0}'", CMethod.SerializeJson(item.tag_list).Replace("'", "''")));

            dicKeyValue.Add("target_date", string.Format("'{0}'", EscapeLiteral(item.target_date)));
            dicKeyValue.Add("remind_date", string.Format("'{0}'", EscapeLiteral(item.remind_date)));
            dicKeyValue.Add("remind_time", string.Format("'{0}'", EscapeLiteral(item.remind_time)));
            dicKeyValue.Add("list_begin_time", string.Format("'{0}'", EscapeLiteral(item.list_begin_time)));
            dicKeyValue.Add("list_end_time", string.Format("'{0}'", EscapeLiteral(item.list_end_time)));
            dicKeyValue.Add("list_all_day", string.Format("'{0}'", EscapeLiteral(item.list_all_day)));
            dicKeyValue.Add("list_color", string.Format("'{0}'", EscapeLiteral(item.list_color)));
            // A null or empty describe becomes an empty literal instead of throwing, unlike
            // content above.
            string describe = string.Empty;
            if (!string.IsNullOrEmpty(item.describe))
            {
                describe = item.describe.Replace("'", "''");
            }
            dicKeyValue.Add("describe", string.Format("'{0}'", describe));
            string position = string.Empty;
            if (!string.IsNullOrEmpty(item.position))
            {
                position = item.position.Replace("'", "''");
            }
            dicKeyValue.Add("position", string.Format("'{0}'", position));

            // Keys and values are appended in the same pass, so each column stays paired with its
            // value whatever order the dictionary enumerates them in.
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

            // With only two pairs, uid=5 and list_id='a', this would give: insert into TList
            // (uid,list_id) values (5,'a').
            sqlSB.AppendFormat("({0}) values ({1})", sqlSB1, sqlSB2);

            return HandleDB(sqlSB.ToString());
        }

        #endregion

        #region 操作 - 批量

        /// <summary>
        /// 创建清单多条数据
        /// </summary>
        /// <param name="items"></param>
        public void CreateLists(Dictionary<string, ModelList> items)
        {
            // A null or empty input returns before any statement is built, so BatchHandleDB is
            // never called with an empty list.
            if (items == null || items.Count == 0)
            {
                return;
            }

            List<string> sqlList = new List<string>();

            // Only the values are used; the dictionary keys play no part in the SQL, and each
            // row's list_id comes from the item itself.
            foreach (var item in items.Values)
            {
                StringBuilder sqlSB = new StringBuilder();
                StringBuilder sqlSB1 = new StringBuilder();
                StringBuilder sqlSB2 = new StringBuilder();

                Dictionary<string, string> dicKeyValue = new Dictionary<string, string>();

                sqlSB.AppendFormat($"insert into TList ");

                // Every row keeps its own uid, the same way CreateList does when isBatch is true.
                dicKeyValue.Add("uid", string.Format("{0}", item.uid));
                dicKeyValue.Add("list_id", string.Format("'{0}'", EscapeLiteral(item.list_id)));
                dicKeyValue.Add("create_time", string.Format("'{0}'", !item.create_timeEx.HasValue ? "" : item.create_timeEx.ToDateTimeStr(true)));
                dicKeyValue.Add("modify_time", string.Format("'{0}'", !item.modify_timeEx.HasValue ? "" : item.modify_timeEx.ToDateTimeStr(true)));
                dicKeyValue.Add("done_time", string.Format("'{0}'", !item.done_timeEx.HasValue ? "" : item.done_timeEx.ToDateTimeStr(true)));
                dicKeyValue.Add("stick_time", string.Format("'{0}'", !item.stick_timeEx.HasValue ? "" : item.stick_timeEx.ToDateTimeStr(true)));
                string str = item.content.Replace("'", "''");
                dicKeyValue.Add("content", string.Format("'{0}'", $"{str}"));
                dicKeyValue.Add("state", string.Format("'{0}'", item.state));
                dicKeyValue.Add("plan_id", string.Format("'{0}'", EscapeLiteral(item.plan_id)));
                dicKeyValue.Add("tag_list ", string.Format("'{0}'", CMethod.SerializeJson(item.tag_list).Replace("'", "''")));

                dicKeyValue.Add("target_date", string.Format("'{0}'", EscapeLiteral(item.target_date)));
                dicKeyValue.Add("remind_date", string.Format("'{0}'", EscapeLiteral(item.remind_date)));
                dicKeyValue.Add("remind_time", string.Format("'{0}'", EscapeLiteral(item.remind_time)));
                dicKeyValue.Add("list_begin_time", string.Format("'{0}'", EscapeLiteral(item.list_begin_time)));
                dicKeyValue.Add("list_end_time", string.Format("'{0}'", EscapeLiteral(item.list_end_time)));
                dicKeyValue.Add("list_all_day", string.Format("'{0}'", EscapeLiteral(item.list_all_day)));
                dicKeyValue.Add("list_color", string.Format("'{0}'", EscapeLiteral(item.list_color)));
                string describe = string.Empty;
                if (!string.IsNullOrEmpty(item.describe))
                {
                    describe = item.describe.Replace("'", "''");
                }
                dicKeyValue.Add("describe", string.Format("'{0}'", describe));
                string position = string.Empty;
                if (!string.IsNullOrEmpty(item.position))
                {
                    position = item.position.Replace("'", "''");
                }
                dicKeyValue.Add("position", string.Format("'{0}'", position));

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
                // Each item becomes its own insert statement, and all of them are handed to
                // BatchHandleDB together after the loop.
                sqlList.Add(sqlSB.ToString());
            }
            // Nothing is returned, so callers of this overload cannot see whether the batch
            // succeeded.
            BatchHandleDB(sqlList);
        }

        /// <summary>
        /// 创建清单多条数据
        /// </summary>
        /// <param name="items"></param>
        public void CreateLists(List<ModelList> items)
        {
            // Unlike the dictionary overload, this one runs one HandleDB call per item through
            // CreateList, and the per-item results are ignored.
            if (items == null || items.Count == 0)
            {
                return;
            }

            for (int i = 0; i < items.Count; i++)
            {
                ModelList item = items[i];

                // Passing true keeps each item's own uid instead of the current login's.
                CreateList(item, true);
            }
        }
        #endregion

        #region 修改 - 单条

        /// <summary>
        /// 修改清单记录
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public bool ModifyList(ModelList item)
        {
            // A null item returns false without touching the database.
            if (item == null) { return false; }

            string content = item.content;
            string describe = string.Empty;
            if (!string.IsNullOrEmpty(item.describe))
            {
                describe = item.describe;
            }
            string position = string.Empty;
            if (!string.IsNullOrEmpty(item.position))
            {
                position = item.position;
            }
            // Every column except list_id is overwritten, and uid is reset to the current login's
            // uid; describe and position are bracket-quoted as identifiers here.
            string strMySql = "update TList set " +
                GetPair("uid", CState.loginShare.myUid) + "," +
                GetPair("create_time", item.create_timeEx) + "," +
                GetPair("modify_time", item.modify_timeEx) + "," +
                GetPair("done_time", item.done_timeEx) + "," +
                GetPair("stick_time", item.stick_timeEx) + "," +
                GetPair("content", content) + "," +
                GetPair("state", item.state) + "," +
                GetPair("plan_id", EscapeLiteral(item.plan_id)) + "," +
                GetPair("tag_list", CMethod.SerializeJson(item.tag_list)) + "," +
                GetPair("target_date", EscapeLiteral(item.target_date)) + "," +
                GetPair("remind_date", EscapeLiteral(item.remind_date)) + "," +
                GetPair("remind_time", EscapeLiteral(item.remind_time)) + "," +
                GetPair("list_begin_time", EscapeLiteral(item.list_begin_time)) + "," +
                GetPair("list_end_time", EscapeLiteral(item.list_end_time)) + "," +
                GetPair("list_all_day", EscapeLiteral(item.list_all_day)) + "," +
                GetPair("[describe]", describe) + "," +
                GetPair("[position]", position) + $" where list_id='{EscapeLiteral(item.list_id)}'";

            // The WHERE clause matches on list_id alone, so a row belonging to another uid with
            // the same id is updated too.
            return HandleDB(strMySql);
        }

        #endregion

        #region 修改 - 批量
        /// <summary>
        /// 批量修改清单数据
        /// </summary>
        /// <param name="items"></param>
        public void ModifyLists(Dictionary<string, ModelList> items)
        {
            // A null or empty input returns without running anything, mirroring CreateLists.
            if (items == null || items.Count == 0)
            {
                return;
            }

            List<string> sqlList = new List<string>();
            foreach (var model in items.Values)
            {
                string content = model.content;
                string describe = string.Empty;
                if (!string.IsNullOrEmpty(model.describe))
                {
                    describe = model.describe;
                }
                string position = string.Empty;
                if (!string.IsNullOrEmpty(model.position))
                {
                    position = model.position;
                }
                // Builds the same full-row update as ModifyList, but describe and position are not
                // bracket-quoted here; all statements run together through BatchHandleDB.
                string sql = "update TList set " +
                    GetPair("uid", CState.loginShare.myUid) + "," +
                    GetPair("create_time", model.create_timeEx) + "," +
                    GetPair("modify_time", model.modify_timeEx) + "," +
                    GetPair("done_time", model.done_timeEx) + "," +
                    GetPair("stick_time", model.stick_timeEx) + "," +
                    GetPair("content", content) + "," +
                    GetPair("state", model.state) + "," +
                    GetPair("plan_id", EscapeLiteral(model.plan_id)) + "," +
                    GetPair("tag_list", CMethod.SerializeJson(model.tag_list)) + "," +
                    GetPair("target_date", EscapeLiteral(model.target_date)) + "," +
                    GetPair("remind_date", EscapeLiteral(model.remind_date)) + "," +
                    GetPair("remind_time", EscapeLiteral(model.remind_time)) + "," +
                    GetPair("list_begin_time", EscapeLiteral(model.list_begin_time)) + "," +
                    GetPair("list_end_time", EscapeLiteral(model.list_end_time)) + "," +
                    GetPair("list_all_day", EscapeLiteral(model.list_all_day)) + "," +
                    GetPair("describe", describe) + "," +
                    GetPair("position", position) + $" where list_id='{EscapeLiteral(model.list_id)}'";
                sqlList.Add(sql);
            }
            BatchHandleDB(sqlList);
        }
        #endregion

        /// <summary>
        /// 更新清单color
        /// </summary>
        /// <param name="item"></param>
        public bool ModifyListColor(ModelList item)
        {
            // Changes only list_color; modify_time is left as it was.
            string strMySql = "update TList set " +
                GetPair("list_color", EscapeLiteral(item.list_color)) + $" where list_id='{EscapeLiteral(item.list_id)}'";
            return HandleDB(strMySql);
        }

        #region 删除

        /// <summary>
        /// 删除清单记录
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public bool DeleteList(ModelList item, bool isDelLoc)
        {
            string strMySql;
            // isDelLoc removes the row outright; otherwise the row stays and only modify_time and
            // state are written from the item, which lets a caller mark the item through its
            // state.
            if (isDelLoc)
            {
                strMySql = $"delete from TList where list_id='{EscapeLiteral(item.list_id)}'";
            }
            else
            {
                strMySql = "update TList set " +
                                GetPair("modify_time", item.modify_timeEx) + "," + GetPair("state", item.state) +
                                $" where list_id='{EscapeLiteral(item.list_id)}'";
            }
            return HandleDB(strMySql);
        }

        /// <summary>
        /// 通过ID集合批量删除清单数据
        /// </summary>
        /// <param name="idList"></param>
        public bool DeleteLists(List<string> idList)
        {
            // Nothing to delete counts as success, and the database is not touched.
            if (idList == null || idList.Count == 0)
            {
                return true;
            }

            // Every id is escaped and quoted; for example a and b'c produce list_id in
            // ('a','b''c'). The delete carries no uid filter.
            string strMySql = $"delete from TList where list_id in ('{string.Join("','", idList.ConvertAll(EscapeLiteral))}')";
            return HandleDB(strMySql);
        }
        #endregion
        #region 计划

        /// <summary>
        /// 判断计划是否存在
        /// </summary>
        /// <param name="planId"></param>
        /// <returns></returns>
        public bool IsExistPlan(string planId)
        {
            // A null or empty plan id returns false without a query.
            if (string.IsNullOrEmpty(planId))
            {
                return false;
            }

            // Counts items linked to the plan for every uid, since there is no uid condition here.
            DataTable dt = HandleDBSelect(string.Format("select count(list_id) as listCount from TList where plan_id = '{0}'", EscapeLiteral(planId)));
            if (dt == null)
            {
                return false;
            }

            // COUNT returns a single row, so a positive value there means at least one item uses
            // this plan.
            return dt.Rows.Count == 1 && Convert.ToInt32(dt.Rows[0]["listCount"]) > 0;
        }

        /// <summary>
        /// 判断计划是否已推送任务
        /// </summary>
        /// <param name="planId"></param>
        /// <param name="dateTime"></param>
        /// <returns></returns>
        public bool IsExistPlanTodo(string planId, DateTime dateTime)
        {
            // Answers whether an item from the given plan falls on the given calendar day; the
            // time of day is ignored.
            if (string.IsNullOrEmpty(planId))
            {
                return false;
            }

            Dictionary<string, ModelList> dicModel;
            // Loads every visible item and filters in memory, so the uid rule of GetAllList
            // applies here too.
            GetAllList(out dicModel);

            foreach (var item in dicModel)
            {
                if (item.Value.plan_id == planId)
                {
                    DateTime? now = null;
                    // begin_time wins when present; create_timeEx is used only when there is no
                    // begin_time.
                    if (item.Value.begin_time.HasValue)
                    {
                        if (item.Value.begin_time.HasValue)
                        {
                            now = item.Value.begin_time.Value;
                        }
                    }
                    else if (item.Value.create_timeEx.HasValue)
                    {
                        if (item.Value.create_timeEx.HasValue)
                        {
                            now = item.Value.create_timeEx.Value;
                        }
                    }
                    if (now.HasValue)
                    {
                        // Compares only year, month and day: an item at 2024-05-01 23:59 matches a
                        // dateTime of 2024-05-01 08:00.
                        if (now.Value.Year == dateTime.Year && now.Value.Month == dateTime.Month && now.Value.Day == dateTime.Day)
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }
        #endregion

        #region 退出登录清理

        /// <summary>
        /// Deletes rows of the given uid only; rows with uid 0 remain and stay visible to later
        /// sessions.
        /// </summary>
        public bool ClearList(long uid)
        {
            string strSql = $"delete from TList where uid={uid}";

            return HandleDB(strSql);
        }
        #endregion

        /// <summary>
        /// Doubles single quotes so the value can sit inside a quoted SQL literal, and returns null
        /// for null instead of throwing.
        /// </summary>
        private static string EscapeLiteral(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
