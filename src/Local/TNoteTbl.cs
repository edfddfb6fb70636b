/*
 * Stores one note per board in a local TNote table by building SQL text and passing it to the
 * inherited HandleDB, HandleDBSelect and BatchHandleDB. Reads turn rows back into ModelNote
 * objects, and time text that does not parse becomes CState.dateNullDefault. Inserts stamp rows
 * with CState.loginShare.myUid, while updates and deletes match on board_id alone. The table must
 * exist, which CreateTbl ensures, before the other calls can find it.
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
    public class TNoteTbl : LocalDbBase
    {
        /// <summary>
        /// Doubles each single quote so the value fits inside a '...' literal, so a'b becomes a''b;
        /// a null value gives empty text instead of throwing.
        /// </summary>
        private static string SqlText(object value)
        {
            return String.Format("{0}", value).Replace("'", "''");
        }

        /// <summary>
        /// 创建表
        /// </summary>
        public void CreateTbl()
        {
            // IF NOT EXISTS makes repeated calls harmless; the table has no key or unique
            // constraint, so the schema itself lets two rows share a board_id.
            HandleDB("CREATE table IF NOT EXISTS 'TNote' ('uid' INTEGER, 'board_id' TEXT, 'board_name' TEXT, 'board_filter_rule' TEXT, 'list_sort_result' TEXT, 'create_time' TEXT, 'modify_time' TEXT, 'state' INTEGER);");
        }
        public void UpdateTbl()
        {
        }

        /// <summary>
        /// 从服务器返回的时间更新本地时间，一般更新 create_time 与 modify_time
        /// </summary>
        public bool UpdateTimeFromServer(string boardId, string serverTime, bool isCreate = false)
        {
            string str;
            // With isCreate both timestamps take the server value; otherwise only modify_time
            // changes and create_time keeps what is stored. Either way the where clause matches
            // board_id only, so every row with that id is updated whatever its uid.
            if (isCreate)
            {
                str = "update TNote set " + GetPair("create_time", serverTime)
                    + "," + GetPair("modify_time", serverTime)
                    + String.Format(" where board_id='{0}'", SqlText(boardId));
            }
            else
            {
                str = "update TNote set " + GetPair("modify_time", serverTime)
                    + String.Format(" where board_id='{0}'", SqlText(boardId));
            }

            bool isSucc = HandleDB(str);
            return isSucc;
        }

        /// <summary>
        /// Collects the current user's notes keyed by board_id; rows with uid 0 are not included
        /// here, unlike in GetNoteById and IsExistData.
        /// </summary>
        public void GetAllNote(out Dictionary<string, ModelNote> dicModel)
        {
            // Assigned before the query so callers get an empty dictionary, not null, when
            // HandleDBSelect returns null.
            dicModel = new Dictionary<string, ModelNote>();
            StringBuilder bufferStr = new StringBuilder();
            bufferStr.Append("select * from TNote where ");
            bufferStr.Append("1=1");
            bufferStr.AppendFormat(" and uid = {0}", CState.loginShare.myUid);

            DataTable ds = HandleDBSelect(bufferStr.ToString());
            if (ds == null)
            {
                return;
            }
            for (int i = 0; i < ds.Rows.Count; i++)
            {
                DataRow row = ds.Rows[i];
                string board_id = String.Format("{0}", row["board_id"]);
                // When several rows share a board_id the first one returned is kept and the rest
                // are skipped, so Add never meets a duplicate key.
                if (!dicModel.ContainsKey(board_id))
                {
                    // Empty or unparseable time text leaves the flag false, and the note then gets
                    // CState.dateNullDefault.
                    bool isSucc1 = DateTime.TryParse(String.Format("{0}", row["create_time"]), out DateTime create_time);
                    bool isSucc2 = DateTime.TryParse(String.Format("{0}", row["modify_time"]), out DateTime modify_time);

                    // uid and state must hold integer text, since Convert.ToInt32 throws on empty
                    // or non-numeric values.
                    dicModel.Add(board_id, new ModelNote
                    {
                        uid = Convert.ToInt32(String.Format("{0}", row["uid"])),
                        board_id = board_id,
                        board_name = String.Format("{0}", row["board_name"]),
                        board_filter_rule = String.Format("{0}", row["board_filter_rule"]),
                        list_sort_result = String.Format("{0}", row["list_sort_result"]),
                        create_timeEx = isSucc1 ? create_time : CState.dateNullDefault,  //不能为 DateTime? create_time:  否则会要求装箱
                        modify_timeEx = isSucc2 ? modify_time : CState.dateNullDefault,
                        state = Convert.ToInt32(String.Format("{0}", row["state"])),
                    });
                }
            }
        }

        /// <summary>
        /// Finds one note by board_id among rows owned by uid 0 or, with a valid login, by the
        /// current user; returns false with model left null when nothing matches.
        /// </summary>
        public bool GetNoteById(string boardId, out ModelNote model)
        {
            model = null;

            StringBuilder bufferStr = new StringBuilder();
            bufferStr.Append("Select uid,board_id,board_name,board_filter_rule,list_sort_result,create_time,modify_time,state from TNote where ");
            bufferStr.AppendFormat(" board_id = '{0}'", SqlText(boardId));
            if (CState.loginShare.IsValid())
            {
                // uid 0 rows match with or without a login; a valid login also matches its own
                // uid.
                bufferStr.AppendFormat(" and uid in (0,{0})", CState.loginShare.myUid);
            }
            else
            {   
                bufferStr.Append(" and uid in (0)"); //不计算与uid的关系
            }
            
            DataTable ds = HandleDBSelect(bufferStr.ToString());
            if (ds == null || ds.Rows.Count == 0)
            {
                return false;
            }

            // Without an order by clause, which row comes first when several match is up to the
            // database.
            DataRow row = ds.Rows[0];
            bool isSucc1 = DateTime.TryParse(String.Format("{0}", row["create_time"]), out DateTime create_time);
            bool isSucc2 = DateTime.TryParse(String.Format("{0}", row["modify_time"]), out DateTime modify_time);

            model = new ModelNote
            {
                uid = Convert.ToInt32(String.Format("{0}", row["uid"])),
                board_id = String.Format("{0}", row["board_id"]),
                board_name = String.Format("{0}", row["board_name"]),
                board_filter_rule = String.Format("{0}", row["board_filter_rule"]),
                list_sort_result = String.Format("{0}", row["list_sort_result"]),
                create_timeEx = isSucc1 ? create_time : CState.dateNullDefault,  //不能为 DateTime? create_time:  否则会要求装箱
                modify_timeEx = isSucc2 ? modify_time : CState.dateNullDefault,
                state = Convert.ToInt32(String.Format("{0}", row["state"])),
            };

            return true;
        }

        /// <summary>
        /// Reports whether any row with this board_id exists under the same uid rules as
        /// GetNoteById; a null result or no rows gives false.
        /// </summary>
        public bool IsExistData(string boardId)
        {
            StringBuilder bufferStr = new StringBuilder();
            bufferStr.Append("Select count(*) as count from TNote where ");
            bufferStr.Append("1=1");
            bufferStr.AppendFormat(" and board_id = '{0}'", SqlText(boardId));
            if (CState.loginShare.IsValid())
            {
                bufferStr.AppendFormat(" and uid in (0,{0})", CState.loginShare.myUid);
            }
            else
            {
                bufferStr.AppendFormat(" and uid in (0)"); //不计算与uid的关系
            }

            DataTable ds = HandleDBSelect(bufferStr.ToString());
            if (ds == null)
            {
                return false;
            }

            if (ds.Rows.Count == 0)
            {
                return false;
            }
            else
            {
                DataRow row = ds.Rows[0];
                // count(*) yields one row, so its single value decides the answer: 0 gives false,
                // 2 gives true.
                return Convert.ToInt32(String.Format("{0}", row["count"])) > 0;
            }
        }

        /// <summary>
        /// Inserts one row under the current user's uid and returns HandleDB's result; it does not
        /// look for an existing board_id, so calling it for one that exists adds a second row.
        /// </summary>
        public bool CreateNote(ModelNote item)
        {
            StringBuilder bufferStr = new StringBuilder();
            StringBuilder bufferTitle = new StringBuilder();
            StringBuilder bufferValue = new StringBuilder();
            // Each pair holds a column name and its quoted SQL value; the loop writes names and
            // values from the same pairs, so they stay aligned whatever the order.
            Dictionary<string, string> keyvalue = new Dictionary<string, string>();

            bufferStr.AppendFormat("insert into TNote ");
            keyvalue.Add("uid", String.Format("'{0}'", CState.loginShare.myUid));
            keyvalue.Add("board_id", String.Format("'{0}'", SqlText(item.board_id)));
            // The reads parse this text with DateTime.TryParse, so a ToDateTimeStr form it cannot
            // read comes back as CState.dateNullDefault.
            keyvalue.Add("create_time", String.Format("'{0}'", item.create_timeEx == null ? "" : item.create_timeEx.ToDateTimeStr(true))); //DateTime? 返回的是string 而不是DateTime. 且为空则返回""，而不是null
            keyvalue.Add("modify_time", String.Format("'{0}'", item.modify_timeEx == null ? "" : item.modify_timeEx.ToDateTimeStr(true)));
            // board_name and board_filter_rule are dereferenced directly, so null throws;
            // list_sort_result goes through String.Format first, so null is written as ''.
            keyvalue.Add("board_name", String.Format("'{0}'", item.board_name.Replace("'", "''")));
            keyvalue.Add("board_filter_rule", String.Format("'{0}'", item.board_filter_rule.Replace("'", "''")));
            keyvalue.Add("list_sort_result", String.Format("'{0}'", String.Format("{0}", item.list_sort_result).Replace("'", "''")));
            keyvalue.Add("state", String.Format("'{0}'", item.state));

            foreach (var kv in keyvalue)
            {
                // A comma goes before every entry but the first, so uid then board_id give
                // uid,board_id and '7','b1'.
                if (bufferTitle.Length > 0)
                {
                    bufferTitle.AppendFormat(",");
                    bufferValue.AppendFormat(",");
                }
                bufferTitle.Append(kv.Key);
                bufferValue.Append(kv.Value);
            }

            bufferStr.AppendFormat("({0}) values ({1})", bufferTitle, bufferValue);
            bool isSucc = HandleDB(bufferStr.ToString());
            return isSucc;
        }

        /// <summary>
        /// Builds one insert per dictionary value with the same columns as CreateNote and hands the
        /// whole list to BatchHandleDB in one call; the dictionary keys are not used and no result
        /// is returned.
        /// </summary>
        public void CreateNotes(Dictionary<string, ModelNote> items)
        {
            // Null or empty input returns before any SQL is built.
            if (items == null || items.Count == 0)
            {
                return;
            }

            List<string> bufferList = new List<string>();
            foreach (var item in items.Values)
            {
                StringBuilder bufferStr = new StringBuilder();
                StringBuilder bufferTitle = new StringBuilder();
                StringBuilder bufferValue = new StringBuilder();
                Dictionary<string, string> keyvalue= new Dictionary<string, string>();
                bufferStr.AppendFormat("insert into TNote ");
                keyvalue.Add("uid", String.Format("{0}", CState.loginShare.myUid));
                keyvalue.Add("board_id", String.Format("'{0}'", SqlText(item.board_id)));
                keyvalue.Add("create_time", String.Format("'{0}'", item.create_timeEx == null ? "" : item.create_timeEx.ToDateTimeStr(true)));
                keyvalue.Add("modify_time", String.Format("'{0}'", item.modify_timeEx == null ? "" : item.modify_timeEx.ToDateTimeStr(true)));
                keyvalue.Add("board_name", String.Format("'{0}'", item.board_name.Replace("'", "''")));
                keyvalue.Add("board_filter_rule", String.Format("'{0}'", item.board_filter_rule.Replace("'", "''")));
                keyvalue.Add("list_sort_result", String.Format("'{0}'", String.Format("{0}", item.list_sort_result).Replace("'", "''")));
                keyvalue.Add("state", String.Format("'{0}'", item.state));
                foreach (var kv in keyvalue)
                {
                    if (bufferTitle.Length > 0)
                    {
                        bufferTitle.AppendFormat(",");
                        bufferValue.AppendFormat(",");
                    }
                    bufferTitle.Append(kv.Key);
                    bufferValue.Append(kv.Value);
                }

                bufferStr.AppendFormat("({0}) values ({1})", bufferTitle, bufferValue);
                bufferList.Add(bufferStr.ToString());
            }

            BatchHandleDB(bufferList);
        }

        /// <summary>
        /// Rewrites every column but board_id on rows matching item.board_id, setting uid to the
        /// current user's uid; an id with no row changes nothing, since an update does not insert.
        /// </summary>
        public bool ModifyNote(ModelNote item)
        {
            //不能修改uid
            string sql = "update TNote set " + GetPair("uid", CState.loginShare.myUid)
                + "," + GetPair("create_time", item.create_timeEx)
                + "," + GetPair("modify_time", item.modify_timeEx)
                + "," + GetPair("board_name", item.board_name)
                + "," + GetPair("board_filter_rule", item.board_filter_rule)
                + "," + GetPair("list_sort_result", item.list_sort_result)
                + "," + GetPair("state", item.state)
                + String.Format(" where board_id='{0}'", SqlText(item.board_id));

            bool isSucc = HandleDB(sql);
            return isSucc;
        }

        /// <summary>
        /// Applies ModifyNote's update text to each value and sends the collected statements to
        /// BatchHandleDB together.
        /// </summary>
        public void ModifyNotes(Dictionary<string, ModelNote> items)
        {
            if (items == null || items.Count == 0)
            {
                return;
            }

            List<string> bufferList = new List<string>();
            foreach (var item in items.Values)
            {
                //不能修改uid
                string sql = "update TNote set " + GetPair("uid", CState.loginShare.myUid)
                    + "," + GetPair("create_time", item.create_timeEx)
                    + "," + GetPair("modify_time", item.modify_timeEx)
                    + "," + GetPair("board_name", item.board_name)
                    + "," + GetPair("board_filter_rule", item.board_filter_rule)
                    + "," + GetPair("list_sort_result", item.list_sort_result)
                    + "," + GetPair("state", item.state)
                    + String.Format(" where board_id='{0}'", SqlText(item.board_id));

                bufferList.Add(sql);
            }

            BatchHandleDB(bufferList);
        }

        /// <summary>
        /// With isDelLoc the rows are removed; otherwise they stay and only modify_time and state
        /// are copied from item, so the caller sets the state value that marks the change.
        /// </summary>
        public bool DeleteNote(ModelNote item, bool isDelLoc)
        {
            string sql;
            if (isDelLoc)
            {
                sql = String.Format("delete from TNote where board_id='{0}'", SqlText(item.board_id));
            }
            else
            {
                sql = "update TNote set " + GetPair("modify_time", item.modify_timeEx)
                    + "," + GetPair("state", item.state)
                    + String.Format(" where board_id='{0}'", SqlText(item.board_id));
            }

            bool isSucc = HandleDB(sql);
            return isSucc;
        }

        /// <summary>
        /// Deletes all listed ids in one statement; each id is escaped and the list joined, so [a,
        /// b] becomes board_id in ('a','b'). Null or empty input returns true without touching the
        /// table.
        /// </summary>
        public bool DeleteNotes(List<string> idList)
        {
            if (idList == null || idList.Count == 0)
            {
                return true;
            }

            bool isSucc = HandleDB(string.Format("delete from TNote where board_id in ('{0}')", String.Join("','", idList.Select(SqlText))));
            return isSucc;
        }

        /// <summary>
        /// Removes every row for the given uid, which need not be the logged-in user.
        /// </summary>
        public bool ClearNote(long uid)
        {
            bool isSucc = HandleDB(string.Format("delete from TNote where uid={0}", uid));
            return isSucc;
        }
    }
}
