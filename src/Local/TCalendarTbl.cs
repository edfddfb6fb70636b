/*
 * Stores calendar accounts in the local TCalendar table and reads them back as ModelCalendar
 * objects. Each SQL statement is built as text and passed to HandleDB for writes or HandleDBSelect
 * for reads. CreateTbl must run before any other member touches the table. GetAllCalendar and
 * GetCalendarById are scoped to the logged-in uid and return nothing without a valid login.
 * Inserts stamp the session uid, while updates and deletes keyed by calendar id match rows under
 * any uid. Text values sit inside single-quoted literals with each quote doubled, and removal is
 * either a state change or a real delete.
 */
using Ical.Net;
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
    /// 日历
    /// </summary>
    public class TCalendarTbl : LocalDbBase
    {
        public void CreateTbl()
        {
            // The table declares no primary key or unique constraint, so nothing here stops two
            // rows from sharing a calendar_id; IsExistData lets callers check first.
            string sql = "CREATE table IF NOT EXISTS 'TCalendar' ('uid' INTEGER, 'calendar_id' TEXT, 'calendar_name' TEXT, 'calendar_type' INTEGER, 'calendar_account' TEXT, 'calendar_password' TEXT, 'server_url' TEXT, "
                + "'color' TEXT, 'sync_state' INTEGER, 'state' INTEGER, 'create_time' TEXT, 'modify_time' TEXT);";
            HandleDB(sql);
        }

        /// <summary>
        /// Empty: no column additions are applied to TCalendar.
        /// </summary>
        public void UpdateTbl()
        {
        }

        /// <summary>
        /// Writes the server-supplied time text into modify_time, and also into create_time when
        /// isCreate is true, for every row with that calendar_id under any uid. Returns HandleDB's
        /// result.
        /// </summary>
        public bool UpdateTimeFromServer(string calendarId, string serverTime, bool isCreate = false)
        {
            string sql;
            if (isCreate)
            {
                sql = "update TCalendar set " + GetPair(ModelCalendar.TableColumns.create_time, serverTime) + "," + GetPair(ModelCalendar.TableColumns.modify_time, serverTime) +
                    string.Format(" where calendar_id='{0}'", calendarId?.Replace("'", "''"));
            }
            else
            {
                sql = "update TCalendar set " + GetPair(ModelCalendar.TableColumns.modify_time, serverTime) +
                    string.Format(" where calendar_id='{0}'", calendarId?.Replace("'", "''"));
            }
            return HandleDB(sql);
        }

        /// <summary>
        /// Loads every calendar of the logged-in user whose state is 1, so rows soft-deleted by
        /// DeleteCalendar with another state are left out. The out list is always assigned, and it
        /// stays empty when the login is invalid or the select returns null.
        /// </summary>
        public void GetAllCalendar(out List<ModelCalendar> listModel)
        {
            listModel = new List<ModelCalendar>();
            StringBuilder sb = new StringBuilder();
            sb.Append("Select * from TCalendar where state=1");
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
                // Empty or unparseable time text does not fail the row; the model gets
                // CState.dateNullDefault instead.
                bool bCreate = DateTime.TryParse(string.Format("{0}", dataRow["create_time"]), out DateTime dtCreate);
                bool bModify = DateTime.TryParse(string.Format("{0}", dataRow["modify_time"]), out DateTime dtmodify);
                // Integer columns pass through string.Format first, so a NULL becomes an empty
                // string and Convert.ToInt32 throws a FormatException rather than giving 0. The
                // uid column is not mapped into the model.
                ModelCalendar model = new ModelCalendar()
                {
                    calendar_id = string.Format("{0}", dataRow["calendar_id"]),
                    calendar_name = string.Format("{0}", dataRow["calendar_name"]),
                    type = Convert.ToInt32(string.Format("{0}", dataRow["calendar_type"])),
                    account = string.Format("{0}", dataRow["calendar_account"]),
                    password = string.Format("{0}", dataRow["calendar_password"]),
                    server_url = string.Format("{0}", dataRow["server_url"]),
                    color = string.Format("{0}", dataRow["color"]),
                    sync_state = Convert.ToInt32(string.Format("{0}", dataRow["sync_state"])),
                    state = Convert.ToInt32(string.Format("{0}", dataRow["state"])),
                    create_timeEx = bCreate ? dtCreate : CState.dateNullDefault,
                    modify_timeEx = bModify ? dtmodify : CState.dateNullDefault
                };
                listModel.Add(model);
            }
        }

        /// <summary>
        /// Fills the model from the first matching row of the logged-in user and returns true.
        /// Unlike GetAllCalendar it does not filter on state, so soft-deleted calendars are found
        /// too. It returns false with a null model when the login is invalid or nothing matches.
        /// </summary>
        public bool GetCalendarById(string calendarId, out ModelCalendar model)
        {
            model = null;
            StringBuilder sb = new StringBuilder();
            sb.Append("Select uid,calendar_id,calendar_name,calendar_type,calendar_account,calendar_password,server_url,color,sync_state,state,create_time,modify_time from TCalendar where ");
            sb.AppendFormat(" calendar_id = '{0}'", calendarId?.Replace("'", "''"));
            if (CState.loginShare.IsValid())
            {
                sb.AppendFormat(" and uid = {0}", CState.loginShare.myUid);
            }
            else
            {
                return false;
            }
            DataTable dt = HandleDBSelect(sb.ToString());
            if (dt == null || dt.Rows.Count == 0)
            {
                return false;
            }

            DataRow dataRow = dt.Rows[0];
            bool bCreate = DateTime.TryParse(string.Format("{0}", dataRow["create_time"]), out DateTime dtCreate);
            bool bModify = DateTime.TryParse(string.Format("{0}", dataRow["modify_time"]), out DateTime dtmodify);
            model = new ModelCalendar()
            {
                calendar_id = string.Format("{0}", dataRow["calendar_id"]),
                calendar_name = string.Format("{0}", dataRow["calendar_name"]),
                type = Convert.ToInt32(string.Format("{0}", dataRow["calendar_type"])),
                account = string.Format("{0}", dataRow["calendar_account"]),
                password = string.Format("{0}", dataRow["calendar_password"]),
                server_url = string.Format("{0}", dataRow["server_url"]),
                color = string.Format("{0}", dataRow["color"]),
                sync_state = Convert.ToInt32(string.Format("{0}", dataRow["sync_state"])),
                state = Convert.ToInt32(string.Format("{0}", dataRow["state"])),
                create_timeEx = bCreate ? dtCreate : CState.dateNullDefault,
                modify_timeEx = bModify ? dtmodify : CState.dateNullDefault
            };
            return true;
        }

        /// <summary>
        /// Counts rows with this calendar_id for the current uid. Without a valid login it checks
        /// uid 0 instead of returning early, so rows stored under uid 0 can still be reported as
        /// existing.
        /// </summary>
        public bool IsExistData(string calendarId)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("Select count(*) as count from TCalendar where ");
            // "1=1" lets each following condition begin with " and".
            sb.Append("1=1");
            sb.AppendFormat(" and calendar_id = '{0}'", calendarId?.Replace("'", "''"));
            if (CState.loginShare.IsValid())
            {
                sb.AppendFormat(" and uid = {0}", CState.loginShare.myUid);
            }
            else
            {
                sb.AppendFormat(" and uid in (0)");
            }
            DataTable dt = HandleDBSelect(sb.ToString());
            if (dt == null)
            {
                return false;
            }
            if (dt.Rows.Count == 0)
            {
                return false;
            }

            DataRow dataRow = dt.Rows[0];
            return Convert.ToInt32(string.Format("{0}", dataRow["count"])) > 0;
        }

        /// <summary>
        /// Builds an insert from a column-to-value map and writes the current uid even when the
        /// login is not valid. A null text property becomes an empty string literal, not NULL,
        /// because string.Format renders null as empty. Returns HandleDB's result.
        /// </summary>
        public bool CreateCalendar(ModelCalendar item)
        {
            StringBuilder sb = new StringBuilder();
            StringBuilder sb2 = new StringBuilder();
            StringBuilder sb3 = new StringBuilder();
            Dictionary<string, string> dicValue = new Dictionary<string, string>();
            sb.AppendFormat("insert into TCalendar ");

            dicValue.Add("uid", string.Format("'{0}'", CState.loginShare.myUid));
            dicValue.Add(ModelCalendar.TableColumns.calendar_id, string.Format("'{0}'", item.calendar_id?.Replace("'", "''")));
            dicValue.Add(ModelCalendar.TableColumns.calendar_name, string.Format("'{0}'", item.calendar_name?.Replace("'", "''")));
            dicValue.Add(ModelCalendar.TableColumns.calendar_type, string.Format("'{0}'", item.type));
            dicValue.Add(ModelCalendar.TableColumns.calendar_account, string.Format("'{0}'", item.account?.Replace("'", "''")));
            dicValue.Add(ModelCalendar.TableColumns.calendar_password, string.Format("'{0}'", item.password?.Replace("'", "''")));
            dicValue.Add(ModelCalendar.TableColumns.server_url, string.Format("'{0}'", item.server_url?.Replace("'", "''")));
            dicValue.Add(ModelCalendar.TableColumns.color, string.Format("'{0}'", item.color?.Replace("'", "''")));
            dicValue.Add(ModelCalendar.TableColumns.sync_state, string.Format("'{0}'", item.sync_state));
            dicValue.Add(ModelCalendar.TableColumns.state, string.Format("'{0}'", item.state));
            dicValue.Add(ModelCalendar.TableColumns.create_time, string.Format("'{0}'", item.create_timeEx == null ? "" : item.create_timeEx.ToDateTimeStr(true)));
            dicValue.Add(ModelCalendar.TableColumns.modify_time, string.Format("'{0}'", item.modify_timeEx == null ? "" : item.modify_timeEx.ToDateTimeStr(true)));

            // Each column name and its value come from the same pair, so the two lists stay
            // aligned in whatever order the dictionary yields them. A comma goes before every
            // entry except the first.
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
            // Example: the entries uid='7' and calendar_id='a' give "insert into TCalendar
            // (uid,calendar_id) values ('7','a')".
            sb.AppendFormat("({0}) values ({1})", sb2, sb3);
            return HandleDB(sb.ToString());
        }

        /// <summary>
        /// Overwrites every stored column except uid and calendar_id, using values from item. The
        /// where clause matches calendar_id only, so rows with that id under any uid are changed.
        /// </summary>
        public bool ModifyCalendar(ModelCalendar item)
        {
            return HandleDB("update TCalendar set " + GetPair(ModelCalendar.TableColumns.calendar_name, item.calendar_name) + "," + GetPair(ModelCalendar.TableColumns.calendar_type, item.type)
                + "," + GetPair(ModelCalendar.TableColumns.calendar_account, item.account) + "," + GetPair(ModelCalendar.TableColumns.calendar_password, item.password)
                + "," + GetPair(ModelCalendar.TableColumns.server_url, item.server_url) + "," + GetPair(ModelCalendar.TableColumns.color, item.color)
                + "," + GetPair(ModelCalendar.TableColumns.sync_state, item.sync_state) + "," + GetPair(ModelCalendar.TableColumns.state, item.state)
                + "," + GetPair(ModelCalendar.TableColumns.create_time, item.create_timeEx) + "," + GetPair(ModelCalendar.TableColumns.modify_time, item.modify_timeEx)
                + string.Format(" where calendar_id='{0}'", item.calendar_id?.Replace("'", "''")));
        }

        /// <summary>
        /// With isDelLoc true the row is removed. Otherwise only modify_time and state are written,
        /// and the row stays in the table but drops out of GetAllCalendar once item.state is not 1.
        /// The caller must therefore set item.state before a soft delete.
        /// </summary>
        public bool DeleteCalendar(ModelCalendar item, bool isDelLoc = false)
        {
            string sql;
            if (isDelLoc)
            {
                sql = string.Format("delete from TCalendar where calendar_id='{0}'", item.calendar_id?.Replace("'", "''"));
            }
            else
            {
                sql = "update TCalendar set " + GetPair(ModelCalendar.TableColumns.modify_time, item.modify_timeEx)
                + "," + GetPair(ModelCalendar.TableColumns.state, item.state) + string.Format(" where calendar_id='{0}'", item.calendar_id?.Replace("'", "''"));
            }
            return HandleDB(sql);
        }

        /// <summary>
        /// Removes rows whose calendar_id is NULL. CreateCalendar writes a null id as an empty
        /// string, so rows it inserted are not matched here.
        /// </summary>
        public bool DeleteEventCalendar()
        {
            return HandleDB(string.Format("delete from TCalendar where calendar_id IS NULL"));
        }

        /// <summary>
        /// Deletes by calendar_id alone, across every uid.
        /// </summary>
        public bool DeleteEventCalendarByCalendarId(string calendar_id)
        {
            return HandleDB(string.Format("delete from TCalendar where calendar_id='{0}'", calendar_id?.Replace("'", "''")));
        }

        /// <summary>
        /// Removes all calendars of the given uid rather than the session uid; the uid is compared
        /// as a quoted literal.
        /// </summary>
        public bool ClearCalendar(long uid)
        {
            string sql = string.Format("delete from TCalendar where uid='{0}'", uid);
            return HandleDB(sql);
        }
    }
}
