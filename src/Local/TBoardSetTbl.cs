/*
 * Stores per-board display settings in TBoardLocSet, one row per board as callers create them.
 * UpdateTbl adds columns that the CREATE statement lacks, and it must run before reads, because
 * the read copies those columns by name. Reading fills a dictionary keyed by board_id and supplies
 * a default for every empty column. Flags are written as 1/0 and read back by text comparison.
 * Inserts and updates write the same column set, so a row written by either one round-trips.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using LorroRix.Model;

namespace LorroRix.Local
{
    public class TBoardSetTbl : LocalDbBase
    {
        public void CreateTbl()
        {
            // board_id has no key or unique constraint, so duplicate rows for one board are
            // possible.
            HandleDB("CREATE table IF NOT EXISTS 'TBoardLocSet' ('board_id' TEXT, 'ClientModifyTime' TEXT, 'TodoSorption' INTEGER, 'DoneSorption' INTEGER, 'RealSorption' INTEGER, 'WeekStart' INTEGER, 'DisplayHoliday' INTEGER, 'DisplayLunar' INTEGER, 'DisplayWeather' INTEGER, 'WeatherAddress' TEXT, 'WeatherLocation' TEXT, 'HiddenMemoTime' INTEGER, 'HiddenMemoTag' INTEGER);");
        }

        public void UpdateTbl()
        {
            // Each check tests only the first column of a pair and adds both together. If the
            // first column already exists, its partner is not added here.
            if (!ExistColumn("TBoardLocSet", "HiddenEvents"))
            {
                // DEFAULT 0 fills the new columns on rows that already exist.
                HandleDB("ALTER TABLE TBoardLocSet ADD COLUMN HiddenEvents INTEGER DEFAULT 0");
                HandleDB("ALTER TABLE TBoardLocSet ADD COLUMN HiddenCountdowns INTEGER DEFAULT 0");
            }
            // 时间轴起止时间（默认 8:00-20:00）
            if (!ExistColumn("TBoardLocSet", "TimeLineStart"))
            {
                // Existing rows get 8 and 20, matching the fallbacks GetAllBoardSet uses for empty
                // values.
                HandleDB("ALTER TABLE TBoardLocSet ADD COLUMN TimeLineStart INTEGER DEFAULT 8");
                HandleDB("ALTER TABLE TBoardLocSet ADD COLUMN TimeLineEnd INTEGER DEFAULT 20");
            }
        }

        /// <summary>
        /// Reads the whole table with no uid filter, unlike the log tables.
        /// </summary>
        public void GetAllBoardSet(out Dictionary<string, ModelBoardSetting> dicModel)
        {
            dicModel = new Dictionary<string, ModelBoardSetting>();
            // Select * returns only existing columns. Indexing a DataRow by a missing name such as
            // "HiddenEvents" throws ArgumentException, so UpdateTbl has to run first.
            var dt = HandleDBSelect("Select * from TBoardLocSet where 1=1");
            if (dt == null) return;
            for (var i = 0; i < dt.Rows.Count; ++i)
            {
                System.Data.DataRow r = dt.Rows[i];
                var boardId = string.Format("{0}", r["board_id"]);
                // When board ids repeat, the first row returned wins and later ones are skipped.
                if (!dicModel.ContainsKey(boardId))
                {
                    dicModel.Add(boardId, new ModelBoardSetting
                    {
                        board_id = boardId,
                        DisplayWeather = string.IsNullOrEmpty(string.Format("{0}", r["DisplayWeather"])) ? 1 : Convert.ToInt32(string.Format("{0}", r["DisplayWeather"])),
                        WeatherAddress = string.Format("{0}", r["WeatherAddress"]),
                        WeatherLocation = string.Format("{0}", r["WeatherLocation"]),
                        WeekStart = string.IsNullOrEmpty(string.Format("{0}", r["WeekStart"])) ? 0 : Convert.ToInt32(string.Format("{0}", r["WeekStart"])),
                        DisplayHoliday = string.IsNullOrEmpty(string.Format("{0}", r["DisplayHoliday"])) || (!string.IsNullOrEmpty(string.Format("{0}", r["DisplayHoliday"])) && string.Format("{0}", r["DisplayHoliday"]) == "1"),
                        DisplayLunar = string.IsNullOrEmpty(string.Format("{0}", r["DisplayLunar"])) || (!string.IsNullOrEmpty(string.Format("{0}", r["DisplayLunar"])) && string.Format("{0}", r["DisplayLunar"]) == "1"),
                        Sorption = !(string.Format("{0}", r["RealSorption"]) != "1"),
                        TodoSorption = string.IsNullOrEmpty(string.Format("{0}", r["TodoSorption"])) || (string.Format("{0}", r["TodoSorption"]) == "1"),
                        DoneSorption = string.IsNullOrEmpty(string.Format("{0}", r["DoneSorption"])) || (string.Format("{0}", r["DoneSorption"]) == "1"),
                        HiddenMemoTime = string.IsNullOrEmpty(string.Format("{0}", r["HiddenMemoTime"])) ? 1 : Convert.ToInt32(string.Format("{0}", r["HiddenMemoTime"])),
                        HiddenMemoTag = string.IsNullOrEmpty(string.Format("{0}", r["HiddenMemoTag"])) ? 0 : Convert.ToInt32(string.Format("{0}", r["HiddenMemoTag"])),
                        HiddenEvents = string.IsNullOrEmpty(string.Format("{0}", r["HiddenEvents"])) ? 0 : Convert.ToInt32(string.Format("{0}", r["HiddenEvents"])),
                        HiddenCountdowns = string.IsNullOrEmpty(string.Format("{0}", r["HiddenCountdowns"])) ? 0 : Convert.ToInt32(string.Format("{0}", r["HiddenCountdowns"])),
                        TimeLineStart = string.IsNullOrEmpty(string.Format("{0}", r["TimeLineStart"])) ? 8 : Convert.ToInt32(string.Format("{0}", r["TimeLineStart"])),
                        TimeLineEnd = string.IsNullOrEmpty(string.Format("{0}", r["TimeLineEnd"])) ? 20 : Convert.ToInt32(string.Format("{0}", r["TimeLineEnd"])),
                    });
                }
            }
        }

        /// <summary>
        /// Boolean flags are written as bare 1/0, while numeric settings are written as quoted
        /// literals.
        /// </summary>
        public bool CreateBoardSet(ModelBoardSetting item)
        {
            var strSql = new StringBuilder();
            var strColumn = new StringBuilder();
            var strValue = new StringBuilder();
            var variableDic = new Dictionary<string, string>();
            strSql.AppendFormat("insert into TBoardLocSet ");
            variableDic.Add("board_id", string.Format("'{0}'", string.Format("{0}", item.board_id).Replace("'", "''")));
            variableDic.Add("DisplayWeather", string.Format("'{0}'", item.DisplayWeather));
            // The "{0}" wrapper turns a null address into '' before the quotes are doubled.
            variableDic.Add("WeatherAddress", string.Format("'{0}'", string.Format("{0}", item.WeatherAddress).Replace("'", "''")));
            variableDic.Add("WeatherLocation", string.Format("'{0}'", string.Format("{0}", item.WeatherLocation).Replace("'", "''")));
            variableDic.Add("WeekStart", string.Format("'{0}'", item.WeekStart));
            variableDic.Add("DisplayHoliday", item.DisplayHoliday ? "1" : "0");
            variableDic.Add("DisplayLunar", item.DisplayLunar ? "1" : "0");
            variableDic.Add("RealSorption", item.Sorption ? "1" : "0");
            variableDic.Add("TodoSorption", item.TodoSorption ? "1" : "0");
            variableDic.Add("DoneSorption", item.DoneSorption ? "1" : "0");
            variableDic.Add("HiddenMemoTime", string.Format("'{0}'", item.HiddenMemoTime));
            variableDic.Add("HiddenMemoTag", string.Format("'{0}'", item.HiddenMemoTag));
            variableDic.Add("HiddenEvents", string.Format("'{0}'", item.HiddenEvents));
            variableDic.Add("HiddenCountdowns", string.Format("'{0}'", item.HiddenCountdowns));
            variableDic.Add("TimeLineStart", string.Format("'{0}'", item.TimeLineStart));
            variableDic.Add("TimeLineEnd", string.Format("'{0}'", item.TimeLineEnd));

            foreach (var kv in variableDic)
            {
                if (strColumn.Length > 0)
                {
                    strColumn.AppendFormat(",");
                    strValue.AppendFormat(",");
                }
                strColumn.AppendFormat(kv.Key);
                strValue.Append(kv.Value);
            }

            strSql.AppendFormat("({0}) values ({1})", strColumn, strValue);
            return HandleDB(strSql.ToString());
        }

        /// <summary>
        /// Overwrites every setting column of rows matching board_id. A comma follows each pair
        /// except the last. It changes nothing when no row matches, so CreateBoardSet must have
        /// inserted the row first.
        /// </summary>
        public bool ModifyBoardSet(ModelBoardSetting item)
        {
            string strSql = "update TBoardLocSet set ";
            strSql += GetPair("DisplayWeather", item.DisplayWeather) + ",";
            strSql += GetPair("WeatherAddress", item.WeatherAddress) + ",";
            strSql += GetPair("WeatherLocation", item.WeatherLocation) + ",";
            strSql += GetPair("WeekStart", item.WeekStart.ToString()) + ",";
            strSql += GetPair("DisplayHoliday", item.DisplayHoliday ? "1" : "0") + ",";
            strSql += GetPair("DisplayLunar", item.DisplayLunar ? "1" : "0") + ",";
            strSql += GetPair("RealSorption", item.Sorption ? "1" : "0") + ",";
            strSql += GetPair("TodoSorption", item.TodoSorption ? "1" : "0") + ",";
            strSql += GetPair("DoneSorption", item.DoneSorption ? "1" : "0") + ",";
            strSql += GetPair("HiddenMemoTime", item.HiddenMemoTime) + ",";
            strSql += GetPair("HiddenMemoTag", item.HiddenMemoTag) + ",";
            strSql += GetPair("HiddenEvents", item.HiddenEvents) + ",";
            strSql += GetPair("HiddenCountdowns", item.HiddenCountdowns) + ",";
            strSql += GetPair("TimeLineStart", item.TimeLineStart) + ",";
            strSql += GetPair("TimeLineEnd", item.TimeLineEnd);
            // The board id has its single quotes doubled, the same way as in the insert.
            strSql += string.Format(" where board_id='{0}'", string.Format("{0}", item.board_id).Replace("'", "''"));
            return HandleDB(strSql);
        }

        public bool ClearBoardSet(string boardId)
        {
            // Deletes all rows with this board_id, duplicates included.
            return HandleDB(string.Format("delete from TBoardLocSet where board_id='{0}'", string.Format("{0}", boardId).Replace("'", "''")));
        }
    }
}
