/*
 * Holds one settings row per user in TSystem and converts it to ModelSystem. GetSystemData reads
 * the current user's row, and when there is none it inserts defaults through CreateInitData and
 * reads again, so callers never create the row themselves. The insert and the read both name
 * delete_confirm and display_change, so UpdateTbl must have run after CreateTbl; only
 * plugin_inited is read with a guard. Each Update method rewrites one column of the current user's
 * row and returns HandleDB's result, and ClearSystem removes a given user's row.
 */
using System;
using System.Data;
using System.Text;
using LorroRix.Common;
using LorroRix.Model;

namespace LorroRix.Local
{
    public class TSystemTbl : LocalDbBase
    {
        #region 创建 更新 表
        /// <summary>
        /// Creates the table with its first set of columns. IF NOT EXISTS leaves an existing table
        /// as it is, so later columns come from UpdateTbl.
        /// </summary>
        public void CreateTbl()
        {
            StringBuilder sqlTable = new StringBuilder();
            sqlTable.Append("CREATE table IF NOT EXISTS 'TSystem' ");
            sqlTable.Append("('uid' TEXT, ");
            sqlTable.Append("'language' INTEGER, ");
            sqlTable.Append("'auto_run' INTEGER, ");
            sqlTable.Append("'auto_dock' INTEGER, ");
            sqlTable.Append("'change_wallpaper' INTEGER, ");
            sqlTable.Append("'ignore_upgrade' INTEGER, ");
            sqlTable.Append("'tip_date_expired' TEXT, ");
            sqlTable.Append("'init_date' TEXT, ");
            sqlTable.Append("'weather_expand' INTEGER, ");
            sqlTable.Append("'calendar_expand' INTEGER, ");
            sqlTable.Append("'font' TEXT, ");
            sqlTable.Append("'last_sync_time' TEXT);");
            LocalDbBase.HandleDB(sqlTable.ToString());
        }

        /// <summary>
        /// Each check-then-alter pair runs on its own, so a database missing any of the three
        /// columns ends with all of them. Rows that already exist get 0 in each added column.
        /// </summary>
        public void UpdateTbl()
        {
            if (!ExistColumn("TSystem", "delete_confirm"))
                LocalDbBase.HandleDB("ALTER TABLE TSystem ADD COLUMN delete_confirm INTEGER DEFAULT 0");
            if (!ExistColumn("TSystem", "display_change"))
                LocalDbBase.HandleDB("ALTER TABLE TSystem ADD COLUMN display_change INTEGER DEFAULT 0");
            if (!ExistColumn("TSystem", "plugin_inited"))
                LocalDbBase.HandleDB("ALTER TABLE TSystem ADD COLUMN plugin_inited INTEGER DEFAULT 0");
        }
        #endregion

        /// <summary>
        /// Returns true only when the query succeeds and finds a row for the current uid. A failed
        /// query and an empty result both give false.
        /// </summary>
        public bool IsExistRecord()
        {
            DataTable dt = LocalDbBase.HandleDBSelect(string.Format("select * from TSystem where uid = {0}", CState.loginShare.myUid));
            if (dt == null)
            {
                return false;
            }
            if (dt.Rows.Count == 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Inserts the default row for the current user. The language is copied from
        /// NotLoginLanguage, and every other column gets a fixed starting value.
        /// </summary>
        public bool CreateInitData()
        {
            StringBuilder sqlTableName = new StringBuilder();
            StringBuilder sqlTableField = new StringBuilder();
            StringBuilder sqlTableValue = new StringBuilder();
            sqlTableName.AppendFormat("insert into TSystem ");
            System.Collections.Generic.Dictionary<string, string> dictValue = new System.Collections.Generic.Dictionary<string, string>();
            dictValue.Add("uid", string.Format("'{0}'", CState.loginShare.myUid));
            dictValue.Add("language", string.Format("'{0}'", CState.appData.appSystemData.NotLoginLanguage));
            // Written as the text '255', which GetSystemData reads back as the int 255.
            dictValue.Add("auto_run", string.Format("'{0}'", (int)0xFF));
            dictValue.Add("auto_dock", string.Format("'{0}'", (int)0xFF));
            dictValue.Add("change_wallpaper", string.Format("'{0}'", 0));
            dictValue.Add("ignore_upgrade", string.Format("'{0}'", 0));
            dictValue.Add("tip_date_expired", string.Format("'{0}'", string.Empty));
            dictValue.Add("init_date", string.Format("'{0}'", string.Empty));
            dictValue.Add("weather_expand", string.Format("'{0}'", (int)1));
            dictValue.Add("calendar_expand", string.Format("'{0}'", (int)0));
            // The font column starts as this fixed family name until UpdateSystemFont replaces it.
            dictValue.Add("font", string.Format("'{0}'", "Microsoft YaHei UI"));
            dictValue.Add("last_sync_time", string.Format("'{0}'", string.Empty));
            dictValue.Add("delete_confirm", string.Format("'{0}'", 0));
            dictValue.Add("display_change", string.Format("'{0}'", 0));
            dictValue.Add("plugin_inited", string.Format("'{0}'", 0));
            // The first entry adds no comma. Keys and values are appended in the same pass, so the
            // column list and the value list line up pair for pair.
            foreach (System.Collections.Generic.KeyValuePair<string, string> item in dictValue)
            {
                if (sqlTableField.Length > 0)
                {
                    sqlTableField.AppendFormat(",");
                    sqlTableValue.AppendFormat(",");
                }
                sqlTableField.Append(item.Key);
                sqlTableValue.Append(item.Value);
            }
            sqlTableName.AppendFormat("({0}) values ({1})", sqlTableField, sqlTableValue);
            return LocalDbBase.HandleDB(sqlTableName.ToString());
        }

        /// <summary>
        /// Returns null when the query fails or when the default insert fails.
        /// </summary>
        public ModelSystem GetSystemData()
        {
            ModelSystem systemData = new ModelSystem();
            DataTable dt = LocalDbBase.HandleDBSelect(string.Format("select * from TSystem where uid = {0}", CState.loginShare.myUid));
            if (dt == null)
            {
                return null;
            }
            if (dt.Rows.Count == 0)
            {
                // After a successful insert the method calls itself to read the row it just
                // created, so the defaults pass through the same conversion as stored values.
                if (!CreateInitData())
                {
                    return null;
                }
                return GetSystemData();
            }
            // Only the first row is read if several share a uid. A NULL or empty integer column
            // formats as "", which makes Convert.ToInt32 throw.
            DataRow dr = dt.Rows[0];
            systemData.language = Convert.ToInt32(string.Format("{0}", dr["language"]));
            systemData.autoRun = Convert.ToInt32(string.Format("{0}", dr["auto_run"]));
            systemData.autoDock = Convert.ToInt32(string.Format("{0}", dr["auto_dock"]));
            systemData.changeWallpaper = Convert.ToInt32(string.Format("{0}", dr["change_wallpaper"]));
            systemData.ignoreUpgrade = Convert.ToInt32(string.Format("{0}", dr["ignore_upgrade"]));
            systemData.tipDateExpired = string.Format("{0}", dr["tip_date_expired"]);
            systemData.initDate = string.Format("{0}", dr["init_date"]);
            systemData.weatherExpand = Convert.ToInt32(string.Format("{0}", dr["weather_expand"]));
            systemData.calendarExpand = Convert.ToInt32(string.Format("{0}", dr["calendar_expand"]));
            systemData.font = string.Format("{0}", dr["font"]);
            systemData.lastSyncTime = string.Format("{0}", dr["last_sync_time"]);
            systemData.deleteConfirm = Convert.ToInt32(string.Format("{0}", dr["delete_confirm"]));
            systemData.displayChange = Convert.ToInt32(string.Format("{0}", dr["display_change"]));
            // Checks the result's columns before reading plugin_inited and returns 0 when the
            // column is absent. delete_confirm and display_change above have no such check.
            systemData.pluginInited = dr.Table.Columns.Contains("plugin_inited") ? Convert.ToInt32(string.Format("{0}", dr["plugin_inited"])) : 0;

            return systemData;
        }

        // 更新语言
        public bool UpdateLanguage(ModelSystem item)
        {
            // Like every Update method below, this writes one column through GetPair. If the
            // current user has no row yet it changes nothing, so GetSystemData or CreateInitData
            // must have created the row first.
            return LocalDbBase.HandleDB("update TSystem set " +
                  LocalDbBase.GetPair("language", item.language) +
                  " where uid = " + CState.loginShare.myUid.ToString());
        }

        // 更新自动启动
        public bool UpdateAutoRun(ModelSystem item)
        {
            return LocalDbBase.HandleDB("update TSystem set " +
                  LocalDbBase.GetPair("auto_run", item.autoRun) +
                  " where uid = " + CState.loginShare.myUid.ToString());
        }

        // 更新自动吸附
        public bool UpdateAutoDock(ModelSystem item)
        {
            return LocalDbBase.HandleDB("update TSystem set " +
                  LocalDbBase.GetPair("auto_dock", item.autoDock) +
                  " where uid = " + CState.loginShare.myUid.ToString());
        }

        // 更新自动换壁纸
        public bool UpdateChangeWallpaper(ModelSystem item)
        {
            return LocalDbBase.HandleDB("update TSystem set " +
                  LocalDbBase.GetPair("change_wallpaper", item.changeWallpaper) +
                  " where uid = " + CState.loginShare.myUid.ToString());
        }

        // 更新插件初始化标志
        public bool UpdatePluginInited(ModelSystem item)
        {
            // GetSystemData reads this flag back as 0 when the column is missing, but this update
            // itself needs the column that UpdateTbl adds.
            return LocalDbBase.HandleDB("update TSystem set " +
                  LocalDbBase.GetPair("plugin_inited", item.pluginInited) +
                  " where uid = " + CState.loginShare.myUid.ToString());
        }

        // 更新忽略更新
        public bool UpdateIgnoreUpgrade(ModelSystem item)
        {
            return LocalDbBase.HandleDB("update TSystem set " +
                  LocalDbBase.GetPair("ignore_upgrade", item.ignoreUpgrade) +
                  " where uid = " + CState.loginShare.myUid.ToString());
        }

        // 更新提示过期日期
        public bool UpdateTipDateExpired(ModelSystem item)
        {
            // Passes tipDateExpiredEx, not the tipDateExpired string that GetSystemData fills. The
            // column holds whatever text GetPair makes of that property.
            return LocalDbBase.HandleDB("update TSystem set " +
                  LocalDbBase.GetPair("tip_date_expired", item.tipDateExpiredEx) +
                  " where uid = " + CState.loginShare.myUid.ToString());
        }

        // 更新初始日期
        public bool UpdateInitDate(ModelSystem item)
        {
            // Follows the same pattern as above, using initDateEx in place of the initDate string
            // that GetSystemData reads.
            return LocalDbBase.HandleDB("update TSystem set " +
                  LocalDbBase.GetPair("init_date", item.initDateEx) +
                  " where uid = " + CState.loginShare.myUid.ToString());
        }
        // 更新日历扩展
        public bool UpdateCalendarExpand(ModelSystem item)
        {
            return LocalDbBase.HandleDB("update TSystem set " +
                  LocalDbBase.GetPair("calendar_expand", item.calendarExpand) +
                  " where uid = " + CState.loginShare.myUid.ToString());
        }

        // 更新天气扩展
        public bool UpdateWeatherExpand(ModelSystem item)
        {
            return LocalDbBase.HandleDB("update TSystem set " +
                  LocalDbBase.GetPair("weather_expand", item.weatherExpand) +
                  " where uid = " + CState.loginShare.myUid.ToString());
        }

        // 更新字体
        public bool UpdateSystemFont(ModelSystem item)
        {
            return LocalDbBase.HandleDB("update TSystem set " +
                  LocalDbBase.GetPair("font", item.font) +
                  " where uid = " + CState.loginShare.myUid.ToString());
        }

        // 更新上次同步时间
        public bool UpdateLastSyncTime(ModelSystem item)
        {
            // Follows the same pattern, using lastSyncTimeEx in place of the lastSyncTime string
            // that GetSystemData reads.
            return LocalDbBase.HandleDB("update TSystem set " +
                  LocalDbBase.GetPair("last_sync_time", item.lastSyncTimeEx) +
                  " where uid = " + CState.loginShare.myUid.ToString());
        }

        // 更新删除确认
        public bool UpdateDeleteConfirm(ModelSystem item)
        {
            return LocalDbBase.HandleDB("update TSystem set " +
                  LocalDbBase.GetPair("delete_confirm", item.deleteConfirm) +
                  " where uid = " + CState.loginShare.myUid.ToString());
        }

        // 更新显示布局改变
        public bool UpdateDisplayChange(ModelSystem item)
        {
            return LocalDbBase.HandleDB("update TSystem set " +
                  LocalDbBase.GetPair("display_change", item.displayChange) +
                  " where uid = " + CState.loginShare.myUid.ToString());
        }

        /// <summary>
        /// Deletes the row for the uid passed in, which need not be the logged-in user. The next
        /// GetSystemData for that user inserts defaults again.
        /// </summary>
        public bool ClearSystem(long uid)
        {
            return LocalDbBase.HandleDB(string.Format("delete from TSystem where uid={0}", uid));
        }
    }
}
