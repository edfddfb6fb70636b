/*
 * Stores tag records in the local TTag table through LocalDbBase's static helpers: HandleDB for
 * single writes, BatchHandleDB for lists of statements, HandleDBSelect for reads, and GetPair for
 * column=value fragments. Every statement is assembled as a string, and text placed inside
 * literals here has each single quote doubled first. Reads are limited to rows with uid 0 plus,
 * when CState.loginShare is valid, the signed-in user's uid. Inserts and full updates stamp the
 * current myUid rather than the model's uid. CreateTbl has to have run before any other call,
 * since none of them create the table.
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
    public class TTagTbl : LocalDbBase
    {
        /// <summary>
        /// 创建表
        /// 使用CREATE table IF NOT EXISTS 'TTag'语句，如果表存在则不创建，不存在则创建
        /// </summary>
        public void CreateTbl()
        {
            // The table has no primary key or unique constraint, so two rows may share a tag_id;
            // the readers below keep only the first row they see for an id.
            string strSql = "CREATE table IF NOT EXISTS 'TTag' ('uid' INTEGER, 'tag_id' TEXT, 'tag_name' TEXT, " +
                "'state' INTEGER, 'create_time' TEXT, 'modify_time' TEXT);";

            // The success flag returned by HandleDB is dropped here.
            LocalDbBase.HandleDB(strSql);
        }

        /// <summary>
        /// 改变表结构
        /// </summary>
        public void UpdateTbl()
        {


        }

        /// <summary>
        /// 同步数据时，修改Time，修改Time为与服务器时间同步
        /// </summary>
        /// <param name="tagId"></param>
        /// <param name="serverTime"></param>
        /// <param name="isCreate"></param>
        /// <returns></returns>
        public bool UpdateTimeFromServer(string tagId, string serverTime, bool isCreate = false)
        {
            string strSql = "";
            // With isCreate set, both create_time and modify_time take serverTime; otherwise only
            // modify_time changes. In both cases every row with this tag_id is updated, whatever
            // its uid.
            if (isCreate)
            {
                strSql = "update TTag set " +
                            LocalDbBase.GetPair("create_time", serverTime) + "," +
                            LocalDbBase.GetPair("modify_time", serverTime) +
                                string.Format(" where tag_id='{0}'", tagId?.Replace("'", "''"));

            }
            else
            {
                strSql = "update TTag set " +
                        LocalDbBase.GetPair("modify_time", serverTime) +
                            string.Format(" where tag_id='{0}'", tagId?.Replace("'", "''"));

            }
            return LocalDbBase.HandleDB(strSql); ;
        }



        /// <summary>
        /// 返回TTag表中uid为0和当前用户的所有tag列表
        /// </summary>
        /// <returns></returns>
        public void GetAllTag(out Dictionary<string, ModelTag> dicModel)
        {
            // The dictionary is created before querying, so callers get an empty dictionary rather
            // than null when HandleDBSelect returns null.
            dicModel = new Dictionary<string, ModelTag>();
            StringBuilder strb = new StringBuilder();
            strb.Append("Select uid,tag_id,tag_name,state,create_time,modify_time from TTag where ");

            // The always-true condition lets each following filter begin with " and".
            strb.Append("1=1");
            // For a valid login with myUid 42 the filter becomes "uid in (0,42)"; without a valid
            // login only uid 0 rows are returned.
            if (CState.loginShare.IsValid())
            {
                strb.AppendFormat(" and uid in (0,{0})", CState.loginShare.myUid);
            }
            else
            {
                strb.AppendFormat(" and uid in (0)");
            }

            var dt = LocalDbBase.HandleDBSelect(strb.ToString());
            if (dt == null)
            {
                return;
            }

            for (int i = 0; i < dt.Rows.Count; i++)
            {
                DataRow dr = dt.Rows[i];
                string tagId = string.Format("{0}", dr["tag_id"]);
                // A repeated tag_id is skipped, so the first row read wins; the query has no ORDER
                // BY, so which row comes first is not fixed.
                if (!dicModel.ContainsKey(tagId))
                {
                    // Empty or unparseable time text falls back to CState.dateNullDefault instead
                    // of throwing. The uid and state columns, by contrast, must hold integer text
                    // for Convert.ToInt32 to succeed.
                    bool bValidCreateTime = DateTime.TryParse(string.Format("{0}", dr["create_time"]), out var vCreateTime);
                    bool bValidModifyTime = DateTime.TryParse(string.Format("{0}", dr["modify_time"]), out var vModifyTime);

                    dicModel.Add(tagId, new ModelTag
                    {
                        uid = Convert.ToInt32(string.Format("{0}", dr["uid"])),
                        state = Convert.ToInt32(string.Format("{0}", dr["state"])),
                        tag_id = tagId,
                        tag_name = string.Format("{0}", dr["tag_name"]),
                        create_timeEx = bValidCreateTime ? vCreateTime : CState.dateNullDefault,
                        modify_timeEx = bValidModifyTime ? vModifyTime : CState.dateNullDefault
                    });
                }
            }
        }

        /// <summary>
        /// 根据ID返回model
        /// </summary>
        /// <param name="tagId"></param>
        /// <param name="model"></param>
        /// <returns></returns>
        public bool GetTagById(string tagId, out ModelTag model)
        {
            // model stays null whenever the method returns false.
            model = null;

            StringBuilder strb = new StringBuilder();
            strb.Append("Select uid,tag_id,tag_name,state,create_time,modify_time from TTag where ");

            // Quote doubling turns an id such as a'b into 'a''b'; a null tagId formats as tag_id =
            // ''.
            strb.AppendFormat(" tag_id = '{0}'", tagId?.Replace("'", "''"));

            if (CState.loginShare.IsValid())
            {
                strb.AppendFormat(" and uid in (0,{0})", CState.loginShare.myUid);
            }
            else
            {
                strb.Append(" and uid in (0)");
            }

            var dt = LocalDbBase.HandleDBSelect(strb.ToString());
            if (dt == null || dt.Rows.Count == 0)
            {
                return false;
            }
            else
            {
                // Only the first matching row is used if several share the id within the visible
                // uids.
                DataRow dr = dt.Rows[0];
                bool bValidCreateTime = DateTime.TryParse(string.Format("{0}", dr["create_time"]), out var vCreateTime);
                bool bValidModifyTime = DateTime.TryParse(string.Format("{0}", dr["modify_time"]), out var vModifyTime);

                model = new ModelTag
                {
                    uid = Convert.ToInt32(string.Format("{0}", dr["uid"])),
                    tag_id = string.Format("{0}", dr["tag_id"]),
                    tag_name = string.Format("{0}", dr["tag_name"]),
                    state = Convert.ToInt32(string.Format("{0}", dr["state"])),
                    create_timeEx = bValidCreateTime ? vCreateTime : CState.dateNullDefault,
                    modify_timeEx = bValidModifyTime ? vModifyTime : CState.dateNullDefault
                };
                return true;
            }

        }

        /// <summary>
        /// 判断记录是否存在
        /// </summary>
        /// <returns></returns>
        public bool IsExistData(string tagId)
        {
            StringBuilder strb = new StringBuilder();
            strb.Append("Select count(*) as count from TTag where 1=1");
            // The same uid scoping as GetAllTag applies, so a tag owned by another uid counts as
            // absent.
            strb.AppendFormat(" and tag_id = '{0}'", tagId?.Replace("'", "''"));

            if (CState.loginShare.IsValid())
            {
                strb.AppendFormat(" and uid in (0,{0})", CState.loginShare.myUid);
            }
            else
            {
                strb.AppendFormat(" and uid in (0)");
            }

            var dt = LocalDbBase.HandleDBSelect(strb.ToString());

            // A null table or an empty result both report false; otherwise the answer is whether
            // the count is one or more.
            if (dt == null)
            {
                return false;
            }
            if (dt.Rows.Count == 0)
            {
                return false;
            }

            DataRow dr = dt.Rows[0];

            return Convert.ToInt32(string.Format("{0}", dr["count"])) > 0;
        }

        /// <summary>
        /// 新增标签记录
        /// </summary>
        /// <returns></returns>
        public bool CreateTag(ModelTag item)
        {
            StringBuilder strb = new StringBuilder();
            StringBuilder strName = new StringBuilder();
            StringBuilder strValue = new StringBuilder();
            Dictionary<string, string> dic = new Dictionary<string, string>();

            strb.AppendFormat("insert into TTag ");

            #region 获取字段

            // uid always comes from the current login, not from item.uid. Column names and values
            // are built from the same dictionary enumeration, so they stay in matching order.
            dic.Add("uid", string.Format("'{0}'", CState.loginShare.myUid));
            dic.Add("tag_id", string.Format("'{0}'", item.tag_id?.Replace("'", "''")));
            // A null time is written as an empty string, which GetAllTag and GetTagById later read
            // back as CState.dateNullDefault.
            dic.Add("create_time", string.Format("'{0}'", item.create_timeEx == null ? "" : TimeCov.ToDateTimeStr(item.create_timeEx, true)));
            dic.Add("modify_time", string.Format("'{0}'", item.modify_timeEx == null ? "" : TimeCov.ToDateTimeStr(item.modify_timeEx, true)));
            // tag_name has no null-conditional, so the model must carry a non-null name.
            dic.Add("tag_name", string.Format("'{0}'", item.tag_name.Replace("'", "''")));
            dic.Add("state", string.Format("'{0}'", item.state));

            foreach (KeyValuePair<string, string> kvp in dic)
            {
                // A comma goes before every pair except the first, giving for example
                // "uid,tag_id,create_time,modify_time,tag_name,state".
                if (strName.Length > 0)
                {
                    strName.AppendFormat(",");
                    strValue.AppendFormat(",");
                }
                strName.AppendFormat("{0}", kvp.Key);
                strValue.AppendFormat("{0}", kvp.Value);
            }

            #endregion

            //写入数据库语句
            strb.AppendFormat("({0}) values ({1})", strName, strValue);

            // Returns HandleDB's success flag for this single insert.
            return LocalDbBase.HandleDB(strb.ToString());
        }

        /// <summary>
        /// Builds the same insert as CreateTag for each value in the dictionary, ignoring its keys,
        /// and passes all statements to BatchHandleDB in one call. A null or empty dictionary
        /// returns without touching the database, and no result is reported.
        /// </summary>
        public void CreateTags(Dictionary<string, ModelTag> items)
        {
            if (items == null || items.Count == 0)
            {
                return;
            }

            List<string> listSql = new List<string>();
            foreach (var item in items.Values)
            {
                StringBuilder strb = new StringBuilder();
                StringBuilder strName = new StringBuilder();
                StringBuilder strValue = new StringBuilder();
                Dictionary<string, string> dic = new Dictionary<string, string>();

                strb.AppendFormat("insert into TTag ");

                #region 获取字段

                // Unlike CreateTag, the uid is written here without surrounding quotes.
                dic.Add("uid", string.Format("{0}", CState.loginShare.myUid));
                dic.Add("tag_id", string.Format("'{0}'", item.tag_id?.Replace("'", "''")));
                dic.Add("create_time", string.Format("'{0}'", item.create_timeEx == null ? "" : TimeCov.ToDateTimeStr(item.create_timeEx, true)));
                dic.Add("modify_time", string.Format("'{0}'", item.modify_timeEx == null ? "" : TimeCov.ToDateTimeStr(item.modify_timeEx, true)));
                dic.Add("tag_name", string.Format("'{0}'", item.tag_name.Replace("'", "''")));
                dic.Add("state", string.Format("'{0}'", item.state));

                foreach (KeyValuePair<string, string> kvp in dic)
                {
                    if (strName.Length > 0)
                    {
                        strName.AppendFormat(",");
                        strValue.AppendFormat(",");
                    }
                    strName.AppendFormat("{0}", kvp.Key);
                    strValue.AppendFormat("{0}", kvp.Value);
                }

                #endregion

                //写入数据库语句
                strb.AppendFormat("({0}) values ({1})", strName, strValue);
                listSql.Add(strb.ToString());
            }
            // The outcome of BatchHandleDB is not passed back to the caller.
            LocalDbBase.BatchHandleDB(listSql);
        }

        /// <summary>
        /// 修改标签
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public bool ModifyTag(ModelTag item)
        {
            // Rewrites every column except tag_id and also reassigns uid to the current user.
            // Because the WHERE clause matches on tag_id alone, rows with that id under any uid
            // are changed.
            string strSql = "update TTag set " +
                                    LocalDbBase.GetPair("uid", CState.loginShare.myUid) + "," +
                                    LocalDbBase.GetPair("create_time", item.create_timeEx) + "," +
                                    LocalDbBase.GetPair("modify_time", item.modify_timeEx) + "," +
                                    LocalDbBase.GetPair("tag_name", item.tag_name) + "," +
                                    LocalDbBase.GetPair("state", item.state) +
                                    string.Format(" where tag_id='{0}'", item.tag_id?.Replace("'", "''"));
            return LocalDbBase.HandleDB(strSql);
        }

        /// <summary>
        /// Batch form of ModifyTag: one update per dictionary value, all sent through
        /// BatchHandleDB, with no result returned; a null or empty dictionary returns at once.
        /// </summary>
        public void ModifyTags(Dictionary<string, ModelTag> items)
        {
            if (items == null || items.Count == 0)
            {
                return;
            }

            List<string> listSql = new List<string>();
            foreach (var item in items.Values)
            {
                string strSql = "update TTag set " +
                                            LocalDbBase.GetPair("uid", CState.loginShare.myUid) + "," +
                                            LocalDbBase.GetPair("create_time", item.create_timeEx) + "," +
                                            LocalDbBase.GetPair("modify_time", item.modify_timeEx) + "," +
                                            LocalDbBase.GetPair("tag_name", item.tag_name) + "," +
                                            LocalDbBase.GetPair("state", item.state) +
                                            string.Format(" where tag_id='{0}'", item.tag_id?.Replace("'", "''"));

                listSql.Add(strSql);
            }

            LocalDbBase.BatchHandleDB(listSql);
        }

        /// <summary>
        /// 删除记录
        /// </summary>
        /// <returns></returns>
        public bool DeleteTag(ModelTag item, bool isDelLoc)
        {
            string strSql = "";
            // isDelLoc removes the rows outright. Otherwise the rows stay and take the item's
            // modify_time and state, so the caller has to set state on the model beforehand.
            if (isDelLoc)
            {
                strSql = string.Format("delete from TTag where tag_id='{0}'", item.tag_id?.Replace("'", "''"));
            }
            else
            {
                strSql = "update TTag set " +
                            LocalDbBase.GetPair("modify_time", item.modify_timeEx) + "," +
                            LocalDbBase.GetPair("state", item.state) +
                            string.Format(" where tag_id='{0}'", item.tag_id?.Replace("'", "''"));
            }
            return LocalDbBase.HandleDB(strSql);
        }

        public bool DeleteTags(List<string> idList)
        {
            // A null or empty list counts as success without running a statement.
            if (idList == null || idList.Count == 0)
            {
                return true;
            }

            // Ids a and b'c produce "tag_id in ('a','b''c')"; a null id becomes ''.
            return LocalDbBase.HandleDB(string.Format("delete from TTag where tag_id in ('{0}')", string.Join("','", idList.Select(id => id?.Replace("'", "''")))));
        }

        /// <summary>
        /// 清空该uid下的标签列表
        /// </summary>
        /// <param name="uid"></param>
        /// <returns></returns>
        public bool ClearTag(long uid)
        {
            // uid is a long formatted directly, so only that uid's rows go, and uid 0 rows are
            // removed only when 0 is passed.
            string sqlClear = string.Format("delete from TTag where uid={0}", uid);
            return LocalDbBase.HandleDB(sqlClear);
        }

    }
}
