/*
 * Keeps the app's local SQLite store. LocalDbBase owns one static connection and runs raw SQL text
 * through it. LocalDb exposes one wrapper per table and passes table creation, upgrades and
 * per-user deletion on to those wrappers. CreateLocalDB or ConnectLocalDB must run first: until
 * then conn is null, so writes return false and selects return null instead of throwing. Queries
 * are built as strings, with the GetPair helpers quoting values, and results come back as
 * DataTable objects. TNoticeTbl is a full wrapper that creates its table, reads and inserts ids
 * for the signed-in user, and deletes a user's rows.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;
using LorroRix.Common;
using LorroRix.Module;
using LorroRix.Properties;
using Microsoft.Data.Sqlite;
using LorroRix.Model;
using System.Data.Common;

namespace LorroRix.Local
{
    public class LocalDb : LocalDbBase
    {
        /// <summary>
        /// 画板表
        /// </summary>
        public TBoardTbl TBoard
        {
            // Every read of these table properties builds a new wrapper object, so a caller cannot
            // keep per-instance state across two reads; the data itself goes through the shared
            // static connection.
            get { return new TBoardTbl(); }
        }

        /// <summary>
        /// 画板操作日志表
        /// </summary>
        public TBoardOperationLogTbl TBoardOperationLog
        {
            get { return new TBoardOperationLogTbl(); }
        }

        /// <summary>
        /// 画板设置表
        /// </summary>
        public TBoardSetTbl TBoardSet
        {
            get { return new TBoardSetTbl(); }
        }

        /// <summary>
        /// 画板分组表
        /// </summary>
        public TBoardSortTbl TBoardSort
        {
            get { return new TBoardSortTbl(); }
        }

        /// <summary>
        /// 画板分组操作日志表
        /// </summary>
        public TBoardSortOperationLogTbl TBoardSortOperationLog
        {
            get { return new TBoardSortOperationLogTbl(); }
        }

        /// <summary>
        /// 日历表
        /// </summary>
        public TCalendarTbl TCalendar
        {
            get { return new TCalendarTbl(); }
        }
        /// <summary>
        /// 日历操作日志表
        /// </summary>
        public TCalendarOperationLogTbl TCalendarOperationLog
        {
            get { return new TCalendarOperationLogTbl(); }
        }

        /// <summary>
        /// 计划变化表
        /// </summary>
        public TEventsTbl TEvents
        {
            get { return new TEventsTbl(); }
        }
        public THolidayTbl THoliday
        {
            get { return new THolidayTbl(); }
        }

        /// <summary>
        /// 列表表
        /// </summary>
        public TListTbl TList
        {
            get { return new TListTbl(); }
        }

        /// <summary>
        /// 列表操作日志表
        /// </summary>
        public TListOperationLogTbl TListOperationLog
        {
            get { return new TListOperationLogTbl(); }
        }

        /// <summary>
        /// 备忘录表
        /// </summary>
        public TMemoTbl TMemo
        {
            get { return new TMemoTbl(); }
        }

        /// <summary>
        /// 备忘录操作日志表
        /// </summary>
        public TMemoOperationLogTbl TMemoOperationLog
        {
            get { return new TMemoOperationLogTbl(); }
        }

        /// <summary>
        /// 便签表
        /// </summary>
        public TNoteTbl TNote
        {
            get { return new TNoteTbl(); }
        }
        /// <summary>
        /// 便签操作日志表
        /// </summary>
        public TNoteOperationLogTbl TNoteOperationLog
        {
            get { return new TNoteOperationLogTbl(); }
        }

        /// <summary>
        /// 计划表
        /// </summary>
        public TPlanTbl TPlan
        {
            get { return new TPlanTbl(); }
        }

        /// <summary>
        /// 计划操作日志表
        /// </summary>
        public TPlanOperationLogTbl TPlanOperationLog
        {
            get { return new TPlanOperationLogTbl(); }
        }

        /// <summary>
        /// 插件表
        /// </summary>
        public TPluginTbl TPlugin
        {
            get { return new TPluginTbl(); }
        }

        public TProductTbl TProduct
        {
            get { return new TProductTbl(); }
        }

        /// <summary>
        /// 方案表
        /// </summary>
        public TProgrammeTbl TProgramme
        {
            get { return new TProgrammeTbl(); }
        }

        /// <summary>
        /// 系统表
        /// </summary>
        public TSystemTbl TSystem
        {
            get { return new TSystemTbl(); }
        }

        /// <summary>
        /// 标签表
        /// </summary>
        public TTagTbl TTag
        {
            get { return new TTagTbl(); }
        }

        /// <summary>
        /// 标签操作日志表
        /// </summary>
        public TTagOperationLogTbl TTagOperationLog
        {
            get { return new TTagOperationLogTbl(); }
        }
        public TUserInfoTbl TUserInfo { get { return new TUserInfoTbl(); } }

        /// <summary>
        /// 天气表
        /// </summary>
        public TWeatherTbl TWeather
        {
            get { return new TWeatherTbl(); }
        }

        public THotKeyTbl THotKey
        {
            get { return new THotKeyTbl(); }
        }

        public TRecordTbl TRecord
        {
            get { return new TRecordTbl(); }
        }
        public TNoticeTbl TNotice { get { return new TNoticeTbl(); } }

        /// <summary>
        /// CreateAllTable runs to completion before UpdateAllTable starts, so each upgrade step
        /// runs only after every table's create step has already run.
        /// </summary>
        public void ChangeDataAndCreateTable()
        {
            CreateAllTable();
            //历史数据适配最新数据,参考数据库升级
            UpdateAllTable();
        }

        /// <summary>
        /// 判断是否有本地数据
        /// </summary>
        /// <returns></returns>
        public bool HasLocalData()
        {

            // Adds up three per-user counts for the current uid. UNION drops duplicate rows, so
            // counts 0, 0 and 4 come back as two rows, 0 and 4. That does not change the answer,
            // because only whether any count is above zero matters.
            StringBuilder sb = new StringBuilder();
            sb.Append(string.Format(@"select count(*) as cnt from TBoard where uid ='{0}'", CState.loginShare.myUid));
            sb.Append(@" UNION ");
            sb.Append(string.Format(@"select count(*) as cnt from TNote where uid ='{0}'", CState.loginShare.myUid));
            sb.Append(@" UNION ");
            sb.Append(string.Format(@"select count(*) as cnt from TPlugin where uid ='{0}'", CState.loginShare.myUid));

            DataTable t = LocalDbBase.HandleDBSelect(sb.ToString());
            // A null table means there was no connection or the query failed; both are reported as
            // having no local data.
            if (t == null)
            {
                return false;
            }
            if (t.Rows.Count == 0)
            {
                return false;
            }
            foreach (DataRow dr in t.Rows)
            {
                // Appending "" turns the cell into a string first, so the conversion parses text
                // whatever type the reader returned.
                int count = Convert.ToInt32(dr["cnt"] + "");
                if (count > 0)
                {
                    return true;
                }
            }
            return false;
        }

        public void ClearUserData(long uid)
        {
            //删除画板的持久化数据
            foreach (var item in CState.appData.listBingObsBoard)
            {
                this.TBoardSet.ClearBoardSet(item.Key);
            }

            foreach (var item in CState.appData.listBingObsNote)
            {
                this.TBoardSet.ClearBoardSet(item.Key);
            }

            // Each remaining table is cleared by uid. TBoardSet was handled by key above, and
            // THoliday, TProduct, TUserInfo and TRecord are left as they are.
            TBoard.ClearTBoardAll(uid);
            TBoardSort.ClearBoardSort(uid);
            TBoardOperationLog.ClearTBoardOperationLog(uid);
            TBoardSortOperationLog.ClearTBoardSortOperationLog(uid);
            TCalendar.ClearCalendar(uid);
            TCalendarOperationLog.ClearTCalendarOperationLog(uid);
            TEvents.ClearEvents(uid);
            TList.ClearList(uid);
            TListOperationLog.ClearTListOperationLog(uid);
            TMemo.ClearMemo(uid);
            TMemoOperationLog.ClearTMemoOperationLog(uid);
            TNote.ClearNote(uid);
            TNoteOperationLog.ClearTNoteOperationLog(uid);
            TPlan.ClearPlan(uid);
            TPlanOperationLog.ClearTPlanOperationLog(uid);
            TPlugin.ClearPlugin(uid);
            TProgramme.ClearProgramme(uid);
            TSystem.ClearSystem(uid);
            TTag.ClearTag(uid);
            TTagOperationLog.ClearTTagOperationLog(uid);
            TWeather.ClearWeatherList(uid);
            THotKey.ClearHotKey(uid);
            TNotice.ClearNotice(uid);
        }

        /// <summary>
        /// Lists the same tables in the same order as UpdateAllTable; a new table needs an entry in
        /// both lists, and in ClearUserData if its rows belong to a user.
        /// </summary>
        private void CreateAllTable()
        {
            TBoard.CreateTbl();
            TBoardOperationLog.CreateTbl();
            TBoardSet.CreateTbl();
            TBoardSort.CreateTbl();
            TBoardSortOperationLog.CreateTbl();
            TCalendar.CreateTbl();
            TCalendarOperationLog.CreateTbl();
            TPlugin.CreateTbl();
            TEvents.CreateTbl();
            THoliday.CreateTbl();
            THotKey.CreateTbl();
            TList.CreateTbl();
            TListOperationLog.CreateTbl();
            TMemo.CreateTbl();
            TMemoOperationLog.CreateTbl();
            TNote.CreateTbl();
            TNoteOperationLog.CreateTbl();
            TPlan.CreateTbl();
            TPlanOperationLog.CreateTbl();
            TProduct.CreateTbl();
            TProgramme.CreateTbl();
            TSystem.CreateTbl();
            TTag.CreateTbl();
            TTagOperationLog.CreateTbl();
            TUserInfo.CreateTbl();
            TWeather.CreateTbl();
            TRecord.CreateTbl();
            TNotice.CreateTbl();
        }
        /// <summary>
        /// Each wrapper's UpdateTbl brings older stored data up to date; TNoticeTbl's version is
        /// empty, so that table has no upgrade step.
        /// </summary>
        private void UpdateAllTable()
        {
            this.TBoard.UpdateTbl();
            this.TBoardOperationLog.UpdateTbl();
            this.TBoardSet.UpdateTbl();
            this.TBoardSort.UpdateTbl();
            this.TBoardSortOperationLog.UpdateTbl();
            this.TCalendar.UpdateTbl();
            this.TCalendarOperationLog.UpdateTbl();
            this.TPlugin.UpdateTbl();
            this.TEvents.UpdateTbl();
            this.THoliday.UpdateTbl();
            this.THotKey.UpdateTbl();
            this.TList.UpdateTbl();
            this.TListOperationLog.UpdateTbl();
            this.TMemo.UpdateTbl();
            this.TMemoOperationLog.UpdateTbl();
            this.TNote.UpdateTbl();
            this.TNoteOperationLog.UpdateTbl();
            this.TPlan.UpdateTbl();
            this.TPlanOperationLog.UpdateTbl();
            this.TProduct.UpdateTbl();
            this.TProgramme.UpdateTbl();
            this.TSystem.UpdateTbl();
            this.TTag.UpdateTbl();
            this.TTagOperationLog.UpdateTbl();
            this.TUserInfo.UpdateTbl();
            this.TWeather.UpdateTbl();
            this.TRecord.UpdateTbl();
            this.TNotice.UpdateTbl();

        }
    }

    public class LocalDbBase
    {
        /// <summary>
        /// Used only as the Password keyword of the connection string built in ConnectLocalDB.
        /// </summary>
        const string AES_PWD = "YOUR_DB_PASSWORD";

        protected const string DBTypeString = "TEXT";
        protected const string DBTypeInteger = "INTEGER";

        /// <summary>
        /// 数据库连接
        /// </summary>
        private static SqliteConnection conn;

        /// <summary>
        /// conn is static, so every table wrapper shares one connection. HandleDB and
        /// HandleDBSelect hold this lock while they open and run a command, so concurrent callers
        /// don't interleave commands on it.
        /// </summary>
        private static readonly object _lock = new object();

        /// <summary>
        /// 删除老的.mdb数据库文件
        /// </summary>
        public static void ClearOldLocalDB()
        {
            // Removes the older DB.mdb file from the document folder if it is there; nothing
            // happens when it is absent.
            string db_file = Path.Combine(CMethod.GetDocumentPath(), "DB.mdb");
            if (File.Exists(db_file))
            {
                File.Delete(db_file);
            }
        }
        /// <summary>
        /// 创建本地数据库文件
        /// </summary>
        public static bool CreateLocalDB()
        {
            ClearOldLocalDB();

            string db_file = Path.Combine(CMethod.GetDocumentPath(), "lorrorix.db");
            bool result = false;
            // The bundled database is copied only when lorrorix.db is missing, so an existing file
            // is never overwritten. The result is true only on the run that wrote the file.
            if (!File.Exists(db_file))
            {
                File.WriteAllBytes(db_file, Resources.lorrorix);
                result = true;
            }

            //连接数据库
            ConnectLocalDB();
            return result;
        }

        /// <summary>
        /// 连接到本地数据库
        /// </summary>
        public static void ConnectLocalDB()
        {
            // Only builds the connection object; it is opened later, by EnsureConnectionOpen, on
            // the first command. Calling this again replaces conn without closing the previous
            // connection.
            string db_file = Path.Combine(CMethod.GetDocumentPath(), "lorrorix.db");
            var builder = new SqliteConnectionStringBuilder
            {
                DataSource = db_file,
                Mode = SqliteOpenMode.ReadWriteCreate,
                Password=AES_PWD
            };
            conn = new SqliteConnection(builder.ToString());
        }
        //检查连接是否已打开，如果没有打开则打开
        private static void EnsureConnectionOpen()
        {
            // Does nothing when conn is null or already open. A Broken connection has to be closed
            // before it can be opened again, hence the Close then Open.
            if (conn != null)
            {
                if (conn.State == ConnectionState.Closed)
                {
                    conn.Open();
                }
                else if (conn.State == ConnectionState.Broken)
                {
                    conn.Close();
                    conn.Open();
                }
            }
        }

        /// <summary>
        /// 操作数据库
        /// </summary>
        /// <param name="sqlStr"></param>
        /// <returns></returns>
        public static bool HandleDB(string sqlStr)
        {
            // Returns true only when at least one row changed. An update or delete that matches
            // nothing gives false, just as an exception or a missing connection does. Errors are
            // logged together with the full SQL text.
            try
            {
                lock (_lock)
                {
                    if (conn != null)
                    {
                        EnsureConnectionOpen();

                        DbCommand command = conn.CreateCommand();
                        command.CommandText = sqlStr;
                        return command.ExecuteNonQuery() > 0;
                    }
                }
            }
            catch (Exception e)
            {
                WriteLog.Write("LocalDbBase.HandleDB: " + sqlStr, e);
                return false;
            }
            return false;
        }

        /// <summary>
        /// Runs the statements one at a time, each taking the lock on its own, with no enclosing
        /// transaction. Results are thrown away, and a failing statement does not stop the ones
        /// after it.
        /// </summary>
        public static void BatchHandleDB(List<string> sqlStrs)
        {
            foreach (var item in sqlStrs)
            {
                HandleDB(item);
            }
        }

        /// <summary>
        /// 查询数据库
        /// </summary>
        /// <param name="sqlStr"></param>
        /// <returns></returns>
        public static DataTable HandleDBSelect(string sqlStr)
        {
            // Stays null when there is no connection or the command fails before the reader opens.
            // If the failure happens during Load, the table filled up to that point is returned.
            DataTable dataTable = null;
            try
            {
                lock (_lock)
                {
                    if (conn != null)
                    {
                        EnsureConnectionOpen();

                        SqliteCommand cmd = conn.CreateCommand();
                        cmd.CommandText = sqlStr;
                        using (var reader = cmd.ExecuteReader())
                        {
                            dataTable = new DataTable();
                            dataTable.Load(reader);
                        }
                    }
                }
            }
            catch (Exception ee)
            {
                WriteLog.Write("LocalDbBase.HandleDBSelect: " + sqlStr, ee);
                return dataTable;
            }
            return dataTable;
        }

        /// <summary>
        /// Builds a space-padded col='value' fragment for SET or WHERE clauses. A null DateTime?
        /// gives col=NULL without quotes; a date that has a value is formatted by
        /// TimeCov.ToDateTimeStr.
        /// </summary>
        public static string GetPair(string col, DateTime? value)
        {
            if (value.HasValue)
            {
                return string.Format(" {0}='{1}' ", col, TimeCov.ToDateTimeStr(value, true));
            }
            else
            {
                return string.Format(" {0}=NULL ", col);
            }
        }

        public static string GetPair(string col, DateTime value)
        {
            return string.Format(" {0}='{1}' ", col, TimeCov.ToDateTimeStr(value, true));
        }

        /// <summary>
        /// Numbers are quoted as well, for example GetPair("uid", 5) gives  uid='5' ; SQLite's type
        /// affinity turns the text back into a number for INTEGER columns.
        /// </summary>
        public static string GetPair(string col, int value)
        {
            return string.Format(" {0}='{1}' ", col, value);
        }

        public static string GetPair(string col, long value)
        {
            return string.Format(" {0}='{1}' ", col, value);
        }

        public static string GetPair(string col, double value)
        {
            return string.Format(" {0}='{1}' ", col, value);
        }

        public static string GetPair(string col, string value)
        {
            // Single quotes are doubled, so GetPair("name", "O'Neil") gives  name='O''Neil' . A
            // null string is formatted as empty text, giving name=''.
            return string.Format(" {0}='{1}' ", col, string.Format("{0}", value).Replace("'", "''"));
        }

        public static string GetPair(string col, bool value)
        {
            // Booleans are stored as 1 or 0, so true gives col='1'.
            return string.Format(" {0}='{1}' ", col, value ? 1 : 0);
        }

        /// <summary>
        /// 检查数据表是否存在
        /// </summary>
        /// <param name="table_name">表名</param>
        /// <returns></returns>
        public static bool ExistTable(string table_name)
        {
            try
            {
                if (conn != null)
                {
                    EnsureConnectionOpen();

                    SqliteCommand cmd = conn.CreateCommand();
                    // The table name is bound as the $name parameter instead of being pasted in. A
                    // null name binds DBNull, which matches no row, so the method returns false.
                    // Any error is logged and also gives false.
                    string sqlStr = @"SELECT name FROM sqlite_master WHERE type='table' and name = $name;";
                    cmd.CommandText = sqlStr;
                    cmd.Parameters.AddWithValue("$name", (object)table_name ?? DBNull.Value);
                    using (var reader = cmd.ExecuteReader())
                    {
                        DataTable t = new DataTable();
                        t.Load(reader);
                        if (t.Rows.Count == 0)
                        {
                            return false;
                        }
                    }
                }

            }
            catch (Exception e)
            {
                WriteLog.Write("LocalDbBase.ExistTable: " + table_name, e);
                return false;
            }
            return true;
        }

        /// <summary>
        /// 检查列是否存在
        /// </summary>
        /// <param name="table_name">表名</param>
        /// <param name="column_name">列名</param>
        /// <returns></returns>
        public static bool ExistColumn(string table_name, string column_name)
        {
            try
            {
                if (conn != null)
                {
                    EnsureConnectionOpen();

                    SqliteCommand cmd = conn.CreateCommand();
                    string sqlStr = "PRAGMA table_info(\"" + (table_name ?? "").Replace("\"", "\"\"") + "\");";
                    cmd.CommandText = sqlStr;
                    using (var reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // Column names are compared exactly, so "Name" does not match "name";
                            // a missing table, no connection or an error all give false.
                            if (reader["name"].ToString() == column_name)
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                WriteLog.Write("LocalDbBase.ExistColumn: " + table_name + "." + column_name, e);
                return false;
            }
            return false;
        }
    }
    /// <summary>
    /// 通知表
    /// </summary>
    public class TNoticeTbl : LocalDbBase
    {
        /// <summary>
        /// 创建表
        /// </summary>
        public void CreateTbl()
        {
            // Creates the table with uid and notice_id columns if it is not already there.
            LocalDbBase.HandleDB(@"CREATE table IF NOT EXISTS 'TNotice' ('uid' INTEGER, 'notice_id' TEXT);");
        }

        /// <summary>
        /// 更新表
        /// </summary>
        public void UpdateTbl()
        {
        }

        public List<long> GetAllNoticeId()
        {
            List<long> noticeIDs = new List<long>();
            StringBuilder sb = new StringBuilder();
            sb.Append(@"Select notice_id from TNotice where");

            // "1=1" lets every later filter begin with "and", whether or not it is the first one.
            sb.Append(" " + "1=1" + " ");

            //--用户uid
            sb.AppendFormat(" " + "and uid = {0}" + " ", CState.loginShare.myUid);

            DataTable t = HandleDBSelect(sb.ToString());
            if (t == null) return noticeIDs;

            for (int i = 0; i < t.Rows.Count; i++)
            {
                DataRow dr = t.Rows[i];
                // notice_id is stored as TEXT and parsed back to long; the "" append turns the
                // cell into a string first.
                noticeIDs.Add(Convert.ToInt64(dr["notice_id"] + ""));
            }
            return noticeIDs;
        }

        /// <summary>
        /// Builds "insert into TNotice (uid,notice_id) values ('5','42')" from the dictionary in
        /// the order the pairs were added. Nothing checks for an id that is already there, so
        /// adding the same one twice stores two rows.
        /// </summary>
        public bool AddNoticeId(long noticeId)
        {
            StringBuilder sb = new StringBuilder();
            StringBuilder sb1 = new StringBuilder();
            StringBuilder sb2 = new StringBuilder();

            Dictionary<string, string> insDic = new Dictionary<string, string>();

            sb.AppendFormat(@"insert into TNotice ");
            insDic.Add("uid", string.Format("'{0}'", CState.loginShare.myUid));
            insDic.Add("notice_id", string.Format("'{0}'", noticeId));
            foreach (var item in insDic)
            {
                if (sb1.Length > 0) { sb1.AppendFormat(","); sb2.AppendFormat(","); }
                sb1.Append(item.Key);
                sb2.Append(item.Value);
            }
            sb.AppendFormat("({0}) values ({1})", sb1, sb2);
            return LocalDbBase.HandleDB(sb.ToString());
        }

        public bool ClearNotice(long uid)
        {
            // Removes every notice id of the given user; when none match, HandleDB reports false.
            return LocalDbBase.HandleDB(string.Format("delete from TNotice where uid='{0}'", uid));
        }
    }
}
