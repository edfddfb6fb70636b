/*
 * Keeps a local log of calendar operations in TCalendarOperationLog, one row per logged operation,
 * holding a copy of the calendar's fields, an operation code and a submit_state.
 * CreateTCalendarOperationLog adds rows. The two readers take the current user's rows whose
 * submit_state equals SubmitState.Failure, either as distinct calendar ids or as full records
 * sorted by create_time. DeletePendingLog and GetPendingOperationType address the same rows
 * through the literal 0, and ClearTCalendarOperationLog drops a user's whole log. CreateTbl must
 * run first so that the table exists.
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
    public class TCalendarOperationLogTbl : LocalDbBase
    {
        #region 初始化

        /// <summary>
        /// 创建表
        /// </summary>
        public void CreateTbl()
        {
            // ID is an autoincrement primary key, so each insert gets its own row and several
            // entries for one calendar_id can coexist. Lookups and deletes select them by
            // calendar_id and uid.
            string sqlCreate = "CREATE table IF NOT EXISTS 'TCalendarOperationLog' ('ID' INTEGER PRIMARY KEY AUTOINCREMENT, 'uid' INTEGER, 'calendar_id' TEXT, 'calendar_name' TEXT, 'calendar_type' INTEGER, 'calendar_account' TEXT, 'calendar_password' TEXT, 'server_url' TEXT, 'color' TEXT, 'sync_state' INTEGER, 'state' INTEGER, 'create_time' TEXT, 'operation' INTEGER, 'submit_state' INTEGER);";
            HandleDB(sqlCreate);
        }
        /// <summary>
        /// 更新表
        /// </summary>
        public void UpdateTbl()
        {

        }
        #endregion

        #region 选择
        /// <summary>
        /// DISTINCT lists each calendar with at least one unsubmitted entry once, in an order the
        /// database chooses. The uid filter uses myUid directly, with no login validity check, and
        /// a null select result leaves the list empty.
        /// </summary>
        public void GetNotSuccessIdList(out List<string> idList)
        {
            idList = new List<string>();
            StringBuilder st = new StringBuilder();
            st.Append("Select DISTINCT calendar_id from TCalendarOperationLog where ");
            st.Append("1=1");
            st.AppendFormat(" and uid = {0}", CState.loginShare.myUid);
            st.AppendFormat(" and submit_state = {0}", (int)EnumClass.SubmitState.Failure);
            DataTable dt = HandleDBSelect(st.ToString());
            if (dt == null) return;
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                DataRow dr = dt.Rows[i];
                idList.Add(string.Format("{0}", dr["calendar_id"]));
            }
        }
        /// <summary>
        /// 返回所有未提交的日志
        /// </summary>
        /// <param name="calendarLogs"></param>
        public void GetNotSuccessList(out List<ModelCalendarLog> calendarLogs)
        {
            // Returns whole records sorted by the create_time text, which is copied from the
            // calendar when the entry is logged. A NULL in any integer column formats as an empty
            // string and makes Convert.ToInt32 throw.
            calendarLogs = new List<ModelCalendarLog>();
            StringBuilder st = new StringBuilder();
            st.Append("Select ID,uid,calendar_id,calendar_name,calendar_type,calendar_account,calendar_password,server_url,color,sync_state,state,create_time,operation,submit_state from TCalendarOperationLog where ");
            st.Append("1=1");
            st.AppendFormat(" and uid = {0}", CState.loginShare.myUid);
            st.AppendFormat(" and submit_state = {0}", (int)EnumClass.SubmitState.Failure);
            st.Append(" order by create_time ASC");
            DataTable dt = HandleDBSelect(st.ToString());
            if (dt == null) return;
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                DataRow dr = dt.Rows[i];
                DateTime dtxTmp;
                // An unparsable create_time falls back to CState.dateNullDefault. The columns
                // calendar_type and calendar_account map to the model's type and account.
                var isOKA = DateTime.TryParse(String.Format("{0}", dr["create_time"]), out dtxTmp);
                calendarLogs.Add(new ModelCalendarLog()
                {
                    id = Convert.ToInt32(String.Format("{0}", dr["ID"])),
                    uid = Convert.ToInt32(String.Format("{0}", dr["uid"])),
                    calendar_id = String.Format("{0}", dr["calendar_id"]),
                    calendar_name = String.Format("{0}", dr["calendar_name"]),
                    type = Convert.ToInt32(String.Format("{0}", dr["calendar_type"])),
                    account = String.Format("{0}", dr["calendar_account"]),
                    password = String.Format("{0}", dr["calendar_password"]),
                    server_url = String.Format("{0}", dr["server_url"]),
                    color = String.Format("{0}", dr["color"]),
                    sync_state = Convert.ToInt32(String.Format("{0}", dr["sync_state"])),
                    state = Convert.ToInt32(String.Format("{0}", dr["state"])),
                    create_timeEx = isOKA ? dtxTmp : CState.dateNullDefault,
                    operation = Convert.ToInt32(String.Format("{0}", dr["operation"])),
                    submitState = Convert.ToInt32(String.Format("{0}", dr["submit_state"])),
                });
            }
        }
        #endregion

        #region 创建与修改
        /// <summary>
        /// 创建日程表操作记录
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public bool CreateTCalendarOperationLog(ModelCalendar item, int operation, int submitState = 0)
        {
            // Copies the calendar's fields into a new row with the current user's uid, the
            // caller's operation code and submitState. submitState defaults to 0, which is what
            // DeletePendingLog and GetPendingOperationType match. Keys and values are appended in
            // one pass so they stay paired, and EscapeSql turns null text fields into empty
            // strings.
            StringBuilder strKey = new StringBuilder();
            StringBuilder strValue = new StringBuilder();
            StringBuilder str = new StringBuilder();

            Dictionary<string, string> dicParam = new Dictionary<string, string>();
            str.AppendFormat(@"insert into TCalendarOperationLog ");
            dicParam.Add("uid", String.Format("'{0}'", CState.loginShare.myUid));
            dicParam.Add("calendar_id", String.Format("'{0}'", EscapeSql(item.calendar_id)));
            dicParam.Add("calendar_name", String.Format("'{0}'", EscapeSql(item.calendar_name)));
            dicParam.Add("calendar_type", String.Format("'{0}'", item.type));
            dicParam.Add("calendar_account", String.Format("'{0}'", EscapeSql(item.account)));
            dicParam.Add("calendar_password", String.Format("'{0}'", EscapeSql(item.password)));
            dicParam.Add("server_url", String.Format("'{0}'", EscapeSql(item.server_url)));
            dicParam.Add("color", String.Format("'{0}'", EscapeSql(item.color)));
            dicParam.Add("sync_state", String.Format("'{0}'", item.sync_state));
            dicParam.Add("state", String.Format("'{0}'", item.state));
            // create_time is the calendar's own timestamp, not the moment of logging, and
            // GetNotSuccessList sorts by it.
            dicParam.Add("create_time", String.Format("'{0}'", item.create_timeEx == null ? "" : TimeCov.ToDateTimeStr(item.create_timeEx, true)));
            dicParam.Add("operation", String.Format("'{0}'", operation));
            dicParam.Add("submit_state", String.Format("'{0}'", submitState));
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
        #endregion

        #region 删除
        /// <summary>
        /// 删除未提交的日志
        /// </summary>
        /// <param name="calendarId"></param>
        /// <returns></returns>
        public bool DeletePendingLog(string calendarId)
        {
            // The literal 0 must keep matching SubmitState.Failure, which the readers
            // filter on. Only the current user's pending rows for this calendar are removed, and
            // submitted rows stay.
            string sql = string.Format("delete from TCalendarOperationLog where calendar_id='{0}' and uid={1} and submit_state=0", EscapeSql(calendarId), CState.loginShare.myUid);
            return HandleDB(sql);
        }
        /// <summary>
        /// Returns the operation of the first pending row for this calendar and user, or null when
        /// there is none or the select fails. With no ORDER BY, the database decides which of
        /// several pending rows comes first.
        /// </summary>
        public Nullable<int> GetPendingOperationType(string calendarId)
        {
            string sql = string.Format("select operation from TCalendarOperationLog where calendar_id='{0}' and uid={1} and submit_state=0", EscapeSql(calendarId), CState.loginShare.myUid);

            var dt = HandleDBSelect(sql);
            if (dt != null && dt.Rows.Count > 0)
            {
                return Convert.ToInt32(dt.Rows[0]["operation"]);
            }
            return null;
        }
        /// <summary>
        /// 删除指定用户的所有日程表操作记录
        /// </summary>
        /// <param name="uid"></param>
        /// <returns></returns>
        public bool ClearTCalendarOperationLog(Int64 uid)
        {
            // Deletes all of that user's entries whatever their submit_state.
            string sql = String.Format("delete from TCalendarOperationLog where uid='{0}'", uid);
            return HandleDB(sql);
        }
        #endregion

        /// <summary>
        /// Doubles single quotes so a value can sit inside quoted SQL text; null comes back as
        /// null, which String.Format writes as an empty string.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
