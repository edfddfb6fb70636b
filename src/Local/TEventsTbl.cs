/*
 * Keeps calendar events for the logged-in user in the local TEvent table and maps its rows to
 * ModelEvents objects, composing SQL text for HandleDB and HandleDBSelect. CreateTbl builds the
 * table without event_color, and UpdateTbl adds that column when ExistColumn reports it absent.
 * Both must therefore run before GetAllEvents, whose select names event_color. Every delete and
 * update here is limited to the session uid, except ClearEvents, which takes the uid as an
 * argument.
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
    /// <summary>
    /// 日历事件关联
    /// </summary>
    public class TEventsTbl : LocalDbBase
    {
        public void CreateTbl()
        {
            // There is no key or unique constraint, so inserting the same list_id twice leaves two
            // rows, and DeleteEventsById removes both of them.
            string sql = "CREATE table IF NOT EXISTS 'TEvent' ('uid' INTEGER, 'list_id' TEXT, 'source' TEXT, 'content' TEXT, 'create_time' TEXT, 'modify_time' TEXT, 'state' INTEGER,"
            + " 'target_date' TEXT, 'remind_date' TEXT, 'remind_time' TEXT, 'list_begin_time' TEXT, 'list_end_time' TEXT, 'list_all_day' TEXT, 'describe' TEXT, 'position' TEXT, 'freq' TEXT);";
            HandleDB(sql);
        }

        public void UpdateTbl()
        {
            // Checking first keeps the ALTER from running on a table that already has the column,
            // so this method can be called at every start.
            if (!ExistColumn("TEvent", "event_color"))
            {
                HandleDB("ALTER TABLE TEvent ADD COLUMN event_color TEXT");
            }
        }

        /// <summary>
        /// Deletes the current user's events whose source equals type. There is no login check, so
        /// with an invalid login it uses whatever value myUid holds.
        /// </summary>
        public void DeleteEventsByType(string type)
        {
            HandleDB(string.Format("delete from TEvent where uid={0} and source='{1}'", CState.loginShare.myUid, type?.Replace("'", "''")));
        }

        /// <summary>
        /// Removes every event row of the session uid, whatever its state.
        /// </summary>
        public void DeleteAllEvents()
        {
            HandleDB(string.Format("delete from TEvent where uid={0}", CState.loginShare.myUid));
        }

        /// <summary>
        /// Only model.list_id is read, and the match is limited to the session uid.
        /// </summary>
        public void DeleteEventsById(ModelEvents model)
        {
            HandleDB(string.Format("delete from TEvent where uid={0} and list_id='{1}'", CState.loginShare.myUid, model.list_id?.Replace("'", "''")));
        }

        /// <summary>
        /// Reads the logged-in user's events with state 1. The out list is always created and stays
        /// empty when the login is invalid or the select returns null.
        /// </summary>
        public void GetAllEvents(out List<ModelEvents> listModel)
        {
            listModel = new List<ModelEvents>();
            StringBuilder sb = new StringBuilder();
            sb.Append("Select uid,list_id,source,content,state,create_time,modify_time,target_date,remind_date,remind_time,list_begin_time,list_end_time,list_all_day,describe,position,freq,event_color from TEvent where state=1");
            if (CState.loginShare.IsValid())
            {
                sb.AppendFormat(" and uid = {0}", CState.loginShare.myUid);
            }
            else
            {
                return;
            }
            DataTable dt = HandleDBSelect(sb.ToString());
            if (dt == null)
            {
                return;
            }

            for (int i = 0; i < dt.Rows.Count; i++)
            {
                DataRow dataRow = dt.Rows[i];
                bool bCreate = DateTime.TryParse(string.Format("{0}", dataRow["create_time"]), out DateTime dtCreate);
                bool bModify = DateTime.TryParse(string.Format("{0}", dataRow["modify_time"]), out DateTime dtmodify);
                // Times that fail to parse become CState.dateNullDefault, and NULL text columns
                // become empty strings. A NULL uid or state turns into an empty string here and
                // makes Convert.ToInt32 throw.
                ModelEvents model = new ModelEvents()
                {
                    uid = Convert.ToInt32(string.Format("{0}", dataRow["uid"])),
                    list_id = string.Format("{0}", dataRow["list_id"]),
                    source = string.Format("{0}", dataRow["source"]),
                    content = string.Format("{0}", dataRow["content"]),
                    state = Convert.ToInt32(string.Format("{0}", dataRow["state"])),
                    create_timeEx = bCreate ? dtCreate : CState.dateNullDefault,
                    modify_timeEx = bModify ? dtmodify : CState.dateNullDefault,
                    target_date = string.Format("{0}", dataRow["target_date"]),
                    remind_date = string.Format("{0}", dataRow["remind_date"]),
                    remind_time = string.Format("{0}", dataRow["remind_time"]),
                    list_begin_time = string.Format("{0}", dataRow["list_begin_time"]),
                    list_end_time = string.Format("{0}", dataRow["list_end_time"]),
                    list_all_day = string.Format("{0}", dataRow["list_all_day"]),
                    describe = string.Format("{0}", dataRow["describe"]),
                    position = string.Format("{0}", dataRow["position"]),
                    freq = string.Format("{0}", dataRow["freq"]),
                    event_color = string.Format("{0}", dataRow["event_color"])
                };
                listModel.Add(model);
            }
        }

        /// <summary>
        /// event_color is written as given; a null colour reads back as an empty string.
        /// </summary>
        public bool CreateEvents(ModelEvents item)
        {
            StringBuilder sb = new StringBuilder();
            StringBuilder sb2 = new StringBuilder();
            StringBuilder sb3 = new StringBuilder();
            Dictionary<string, string> dicValue = new Dictionary<string, string>();
            sb.AppendFormat("insert into TEvent ");

            // The uid comes from the session; item.uid is not used.
            dicValue.Add(ModelEvents.TableColumns.uid, string.Format("'{0}'", CState.loginShare.myUid));
            dicValue.Add(ModelEvents.TableColumns.list_id, string.Format("'{0}'", item.list_id?.Replace("'", "''")));
            dicValue.Add(ModelEvents.TableColumns.source, string.Format("'{0}'", item.source?.Replace("'", "''")));
            dicValue.Add(ModelEvents.TableColumns.create_time, string.Format("'{0}'", item.create_timeEx == null ? "" : item.create_timeEx.ToDateTimeStr(true)));
            dicValue.Add(ModelEvents.TableColumns.modify_time, string.Format("'{0}'", item.modify_timeEx == null ? "" : item.modify_timeEx.ToDateTimeStr(true)));
            // Unlike the other text fields, content is used without a null check, so a null
            // content throws NullReferenceException and no row is inserted.
            dicValue.Add(ModelEvents.TableColumns.content, string.Format("'{0}'", string.Format("{0}", item.content.Replace("'", "''"))));
            dicValue.Add(ModelEvents.TableColumns.state, string.Format("'{0}'", item.state));

            dicValue.Add(ModelEvents.TableColumns.target_date, string.Format("'{0}'", item.target_date?.Replace("'", "''")));
            dicValue.Add(ModelEvents.TableColumns.remind_date, string.Format("'{0}'", item.remind_date?.Replace("'", "''")));
            dicValue.Add(ModelEvents.TableColumns.remind_time, string.Format("'{0}'", item.remind_time?.Replace("'", "''")));
            dicValue.Add(ModelEvents.TableColumns.list_begin_time, string.Format("'{0}'", item.list_begin_time?.Replace("'", "''")));
            dicValue.Add(ModelEvents.TableColumns.list_end_time, string.Format("'{0}'", item.list_end_time?.Replace("'", "''")));
            dicValue.Add(ModelEvents.TableColumns.list_all_day, string.Format("'{0}'", item.list_all_day?.Replace("'", "''")));
            dicValue.Add(ModelEvents.TableColumns.describe, string.Format("'{0}'", item.describe?.Replace("'", "''")));
            dicValue.Add(ModelEvents.TableColumns.position, string.Format("'{0}'", item.position?.Replace("'", "''")));
            dicValue.Add(ModelEvents.TableColumns.freq, string.Format("'{0}'", item.freq?.Replace("'", "''")));
            dicValue.Add(ModelEvents.TableColumns.event_color, string.Format("'{0}'", item.event_color?.Replace("'", "''")));

            // Column names and values are appended from the same pair so the two lists stay in
            // step, producing "insert into TEvent (uid,list_id,...) values ('7','x',...)".
            foreach (var kv in dicValue)
            {
                if (sb2.Length > 0)
                {
                    sb2.AppendFormat(",");
                    sb3.AppendFormat(",");
                }
                sb2.Append(kv.Key);
                sb3.Append(kv.Value);
            }
            sb.AppendFormat("({0}) values ({1})", sb2, sb3);
            return HandleDB(sb.ToString());
        }

        /// <summary>
        /// Changes only event_color, on rows that match both the session uid and list_id. Returns
        /// HandleDB's result.
        /// </summary>
        public bool ModifyEventColor(ModelEvents item)
        {
            return HandleDB("update TEvent set " + GetPair(ModelEvents.TableColumns.event_color, item.event_color)
                + string.Format(" where uid='{0}' and list_id='{1}'", CState.loginShare.myUid, item.list_id?.Replace("'", "''")));
        }

        /// <summary>
        /// Deletes every event of the given uid in any state, independent of the session.
        /// </summary>
        public bool ClearEvents(long uid)
        {
            string sql = string.Format("delete from TEvent where uid={0}", uid);
            return HandleDB(sql);
        }
    }
}
