/*
 * Stores each user's desktop plugin windows in the local TPlugin table and converts rows to
 * ModelPlugin objects and back. CreateTbl and then UpdateTbl must run before any read or insert,
 * because GetAllPlugin selects the isLock column and CreatePlugin inserts it, and only UpdateTbl
 * adds that column. Reads and inserts are scoped to CState.loginShare.myUid. The Modify and Delete
 * methods match on plugin_id alone, and ClearPlugin matches on a uid passed in. Text values are
 * spliced into SQL strings and go through EscapeSql where they sit inside quoted literals, and
 * every write returns HandleDB's bool unchanged.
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
    public class TPluginTbl : LocalDbBase
    {
        #region 创建 更新 表
        /// <summary>
        /// Creates the table without isLock. IF NOT EXISTS makes a repeat call a no-op, so columns
        /// added later can only come through UpdateTbl.
        /// </summary>
        public void CreateTbl()
        {
            StringBuilder sqlTable = new StringBuilder();
            sqlTable.Append("CREATE table IF NOT EXISTS 'TPlugin' ");
            sqlTable.Append("('plugin_id' TEXT, ");
            sqlTable.Append("'uid' INTEGER, ");
            sqlTable.Append("'winMode' INTEGER, ");
            sqlTable.Append("'sorption' INTEGER, ");
            sqlTable.Append("'layout' INTEGER, ");
            sqlTable.Append("'winBackground' TEXT, ");
            sqlTable.Append("'fontColor' TEXT, ");
            sqlTable.Append("'winOpacity' TEXT, ");
            sqlTable.Append("'fontSize' INTEGER, ");
            sqlTable.Append("'position' TEXT, ");
            sqlTable.Append("'board_type' INTEGER, ");
            sqlTable.Append("'board_id' TEXT, ");
            sqlTable.Append("'create_time' TEXT, ");
            sqlTable.Append("'state' INTEGER);");
            LocalDbBase.HandleDB(sqlTable.ToString());
        }

        /// <summary>
        /// Adds isLock only when ExistColumn reports it missing, so this can run at every start.
        /// DEFAULT 0 gives rows that already exist an isLock value of 0.
        /// </summary>
        public void UpdateTbl()
        {
            if (!ExistColumn("TPlugin", "isLock"))
                LocalDbBase.HandleDB("ALTER TABLE TPlugin ADD COLUMN isLock INTEGER DEFAULT 0");
        }
        #endregion

        /// <summary>
        /// Doubles each single quote so the text stays inside one quoted SQL literal, e.g. O'Neil
        /// becomes O''Neil. A null value becomes an empty string.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return (value ?? string.Empty).Replace("'", "''");
        }

        /// <summary>
        /// Fills a map from plugin_id to ModelPlugin for the current user. The out dictionary is
        /// allocated before the query, so a failed query leaves it empty rather than null.
        /// </summary>
        public void GetAllPlugin(out Dictionary<string, ModelPlugin> dicModel)
        {
            dicModel = new Dictionary<string, ModelPlugin>();

            StringBuilder sqlTable = new StringBuilder();
            sqlTable.Append("Select plugin_id,uid,winMode,sorption,layout,winBackground,fontColor,fontSize,winOpacity,position,board_type,board_id,create_time,state,isLock from TPlugin where ");
            // "1=1" lets every later condition start with " and ".
            sqlTable.Append("1=1"/*This is Not State*/);
            sqlTable.AppendFormat(" and uid = {0}", CState.loginShare.myUid);

            DataTable dt = LocalDbBase.HandleDBSelect(sqlTable.ToString());
            if (dt == null)
            {
                return;
            }
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                DataRow dr = dt.Rows[i];
                string pluginId = string.Format("{0}", dr["plugin_id"]);
                dicModel.Add(pluginId, new ModelPlugin
                {
                    pluginId = pluginId,
                    uid = Convert.ToInt32(string.Format("{0}", dr["uid"])),
                    WinMode = Convert.ToInt32(string.Format("{0}", dr["winMode"])),
                    Sorption = string.Format("{0}", dr["sorption"]) == "1",
                    Layout = Convert.ToInt32(string.Format("{0}", dr["layout"])),
                    Opacity = Convert.ToDouble(string.Format("{0}", dr["winOpacity"])),
                    BkgColor = CMethod.CvtStr2Color(string.Format("{0}", dr["winBackground"])),
                    FontColor = CMethod.CvtStr2Color(string.Format("{0}", dr["fontColor"])),
                    FontSize = Convert.ToInt32(string.Format("{0}", dr["FontSize"])),
                    Position = string.Format("{0}", dr["position"]),
                    board_type = Convert.ToInt32(string.Format("{0}", dr["board_type"])),
                    board_id = string.Format("{0}", dr["board_id"]),
                    create_time = string.Format("{0}", dr["create_time"]),
                    state = Convert.ToInt32(string.Format("{0}", dr["state"])),
                    isLock = Convert.ToInt32(string.Format("{0}", dr["isLock"]))
                });
            }
        }

        //显示最后一条记录
        public string GetLastRecord()
        {
            // Returns the plugin_id with the greatest create_time for the current user, or an
            // empty string when the query fails or finds nothing. create_time is TEXT, so DESC
            // orders by text comparison, and rows saved with an empty time sort last.
            StringBuilder sqlTable = new StringBuilder();
            sqlTable.Append("Select plugin_id from TPlugin where ");
            sqlTable.Append("1=1"/*This is Not State*/);
            sqlTable.AppendFormat(" and uid = {0} ", CState.loginShare.myUid);
            sqlTable.Append("order by create_time DESC LIMIT 1");
            DataTable dt = LocalDbBase.HandleDBSelect(sqlTable.ToString());
            if (dt == null || dt.Rows.Count == 0)
            {
                return string.Empty;
            }
            DataRow dr = dt.Rows[0];
            return string.Format("{0}", dr["plugin_id"]);
        }

        /// <summary>
        /// Inserts one row holding every column. The uid comes from the current login rather than
        /// from item.uid, and HandleDB's result is returned as is.
        /// </summary>
        public bool CreatePlugin(ModelPlugin item)
        {
            StringBuilder sqlTableName = new StringBuilder();
            StringBuilder sqlTableField = new StringBuilder();
            StringBuilder sqlTableValue = new StringBuilder();
            // Column names and their already-quoted values are kept together as pairs, so the loop
            // below writes both lists in the same order whatever order the dictionary enumerates.
            Dictionary<string, string> dicValue = new Dictionary<string, string>();
            sqlTableName.AppendFormat("insert into TPlugin ");
            dicValue.Add("plugin_id", string.Format("'{0}'", EscapeSql(item.pluginId)));
            dicValue.Add("uid", string.Format("'{0}'", CState.loginShare.myUid));
            dicValue.Add("winMode", string.Format("'{0}'", item.WinMode));
            dicValue.Add("layout", string.Format("'{0}'", item.Layout));
            // Every value, numbers included, is wrapped in quotes, e.g. a FontSize of 12 is
            // written as '12'.
            dicValue.Add("winOpacity", string.Format("'{0}'", item.Opacity));
            dicValue.Add("winBackground", string.Format("'{0}'", item.BkgColor));
            dicValue.Add("fontColor", string.Format("'{0}'", item.FontColor));
            dicValue.Add("fontSize", string.Format("'{0}'", item.FontSize));
            dicValue.Add("sorption", item.Sorption ? "'1'" : "'0'");
            dicValue.Add("position", string.Format("'{0}'", EscapeSql(item.Position)));
            dicValue.Add("board_type", string.Format("'{0}'", item.board_type));
            dicValue.Add("board_id", string.Format("'{0}'", EscapeSql(item.board_id)));
            // A missing create_timeEx is stored as an empty string, which GetLastRecord's
            // descending sort places last.
            dicValue.Add("create_time", string.Format("'{0}'", item.create_timeEx.HasValue ? TimeCov.ToDateTimeStr(item.create_timeEx, true) : ""));
            dicValue.Add("state", string.Format("'{0}'", item.state));
            dicValue.Add("isLock", string.Format("'{0}'", item.isLock));
            // The first pass finds sqlTableField empty and writes no comma, so pairs (a,'1') and
            // (b,'2') produce "(a,b) values ('1','2')".
            foreach (KeyValuePair<string, string> itemValue in dicValue)
            {
                if (sqlTableField.Length > 0)
                {
                    sqlTableField.AppendFormat(",");
                    sqlTableValue.AppendFormat(",");
                }
                sqlTableField.Append(itemValue.Key);
                sqlTableValue.Append(itemValue.Value);
            }
            sqlTableName.AppendFormat("({0}) values ({1})", sqlTableField, sqlTableValue);
            return LocalDbBase.HandleDB(sqlTableName.ToString());
        }

        /// <summary>
        /// Rewrites only the display settings of the row whose plugin_id matches. The GetPair
        /// results are joined by commas, and the where clause follows the last pair directly.
        /// Sorption is written as 1 or 0, which matches the "1" test in GetAllPlugin.
        /// </summary>
        public bool ModifyPluginSet(ModelPlugin item)
        {
            return LocalDbBase.HandleDB("update TPlugin set " +
                  LocalDbBase.GetPair("winMode", item.WinMode) + "," +
                  LocalDbBase.GetPair("layout", item.Layout) + "," +
                  LocalDbBase.GetPair("winOpacity", item.Opacity) + "," +
                  LocalDbBase.GetPair("winBackground", item.BkgColor.ToString()) + "," +
                  LocalDbBase.GetPair("fontColor", item.FontColor.ToString()) + "," +
                  LocalDbBase.GetPair("fontSize", item.FontSize) + "," +
                  LocalDbBase.GetPair("sorption", item.Sorption ? 1 : 0) +
               string.Format(" where plugin_id='{0}'", EscapeSql(item.pluginId)));
        }
        /// <summary>
        /// Rewrites board_type and board_id of the row with the matching plugin_id and leaves all
        /// other columns as they are.
        /// </summary>
        public bool ModifyPluginBoard(ModelPlugin item)
        {
            return LocalDbBase.HandleDB("update TPlugin set " +
                  LocalDbBase.GetPair("board_type", item.board_type) + "," +
                  LocalDbBase.GetPair("board_id", item.board_id) +
               string.Format(" where plugin_id='{0}'", EscapeSql(item.pluginId)));
        }
        /// <summary>
        /// Writes only position, the text that GetAllPlugin later returns unchanged as
        /// ModelPlugin.Position.
        /// </summary>
        public bool MofifyPlubinPosition(ModelPlugin item)
        {
            return LocalDbBase.HandleDB("update TPlugin set " +
                  LocalDbBase.GetPair("position", item.Position) +
               string.Format(" where plugin_id='{0}'", EscapeSql(item.pluginId)));
        }
        /// <summary>
        /// Writes only isLock, so it needs the column that UpdateTbl adds.
        /// </summary>
        public bool ModifyPluginLock(ModelPlugin item)
        {
            return LocalDbBase.HandleDB("update TPlugin set " +
                  LocalDbBase.GetPair("isLock", item.isLock) +
               string.Format(" where plugin_id='{0}'", EscapeSql(item.pluginId)));
        }

        /// <summary>
        /// Deletes by item.pluginId with no uid condition, so it removes the matching row whatever
        /// its uid.
        /// </summary>
        public bool DeletePlugin(ModelPlugin item)
        {
            return LocalDbBase.HandleDB(string.Format("delete from TPlugin where plugin_id='{0}'", EscapeSql(item.pluginId)));
        }

        /// <summary>
        /// Runs the same delete as DeletePlugin but takes the id directly.
        /// </summary>
        public bool DeletePluginById(string pluginId)
        {
            return LocalDbBase.HandleDB(string.Format("delete from TPlugin where plugin_id='{0}'", EscapeSql(pluginId)));
        }

        /// <summary>
        /// Removes every plugin row for the given uid, which need not be the logged-in user.
        /// </summary>
        public bool ClearPlugin(long uid)
        {
            return LocalDbBase.HandleDB(string.Format("delete from TPlugin where uid={0}", uid));
        }
    }
}
