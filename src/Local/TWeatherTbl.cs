/*
 * Caches weather records per user in the TWeather table. Alerts are serialized to JSON with
 * Newtonsoft.Json and passed through AesUtils.Encrypt before storage, and GetWeatherList reverses
 * this with AesUtils.Decrypt and deserialization. The other fields are stored as plain text. Rows
 * are identified by uid and date: reads and deletes use the current myUid, inserts stamp it, and
 * ModifyNowWeather updates the row matching uid and date.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using LorroRix.Common;
using LorroRix.Model;
using LorroRix.Utils;

namespace LorroRix.Local
{
    public class TWeatherTbl : LocalDbBase
    {
        /// <summary>
        /// 创建表
        /// 使用CREATE table IF NOT EXISTS 'TWeather'语句，如果表存在则不创建，不存在则创建
        /// </summary>
        public void CreateTbl()
        {
            // There is no key, so one uid can hold several rows for the same date, and
            // ModifyNowWeather would update them all.
            string strSql = "CREATE table IF NOT EXISTS 'TWeather' ('uid' INTEGER, 'date' TEXT, 'skycon' TEXT, " +
                "'temperature' TEXT, 'dayTemperature' TEXT, 'keypoint' TEXT, 'alerts' TEXT);";

            LocalDbBase.HandleDB(strSql);
        }

        /// <summary>
        /// 改变表结构
        /// </summary>
        public void UpdateTbl()
        {


        }

        /// <summary>
        /// 获取TWeather表中当前用户的天气列表
        /// </summary>
        /// <returns></returns>
        public void GetWeatherList(out List<ModelWeather> weathers)
        {
            // An empty list is returned when the query result is null.
            weathers = new List<ModelWeather>();
            StringBuilder strb = new StringBuilder();
            strb.Append("Select * from TWeather where 1=1 ");

            // No login check is made; whatever value myUid holds selects the rows.
            strb.AppendFormat(" and uid = {0}", CState.loginShare.myUid);

            var dt = LocalDbBase.HandleDBSelect(strb.ToString());

            if (dt == null)
            {
                return;
            }

            // JSON nulls and properties unknown to ModelWeatherAlert are ignored instead of
            // failing deserialization.
            JsonSerializerSettings settings = new JsonSerializerSettings();
            settings.NullValueHandling = NullValueHandling.Ignore;
            settings.MissingMemberHandling = MissingMemberHandling.Ignore;

            for (int i = 0; i < dt.Rows.Count; i++)
            {
                DataRow dr = dt.Rows[i];
                // Null alerts were stored as the encrypted text "null", which deserializes back to
                // a null list.
                var strAlert= AesUtils.Decrypt(string.Format("{0}", dr["alerts"]));

                weathers.Add(new ModelWeather
                {
                    date = string.Format("{0}", dr["date"]),
                    skycon = string.Format("{0}", dr["skycon"]),
                    temperature = string.Format("{0}", dr["temperature"]),
                    dayTemperature= string.Format("{0}", dr["dayTemperature"]),
                    keypoint = string.Format("{0}", dr["keypoint"]),
                    alerts = JsonConvert.DeserializeObject<List<ModelWeatherAlert>>(strAlert, settings)
                });
            }
        }

        /// <summary>
        /// A null or empty list returns at once and null entries are skipped. Each row is inserted
        /// by its own HandleDB call, and the results are discarded.
        /// </summary>
        public void CreateWeatherList(List<ModelWeather> weathers)
        {
            if(weathers==null || weathers.Count==0) {
                return;
            }
            foreach( var item in weathers)
            {
                if (item != null)
                {
                    CreateWeather(item);
                }
            }
        }

        private bool CreateWeather(ModelWeather item)
        {
            JsonSerializerSettings settings = new JsonSerializerSettings();
            settings.NullValueHandling = NullValueHandling.Ignore;
            StringBuilder strb = new StringBuilder();
            StringBuilder strName = new StringBuilder();
            StringBuilder strValue = new StringBuilder();
            Dictionary<string, string> dic = new Dictionary<string, string>();

            strb.AppendFormat("insert into TWeather ");

            #region 获取字段

            // The uid is written quoted here, and each text field has its single quotes doubled.
            dic.Add("uid", string.Format("'{0}'", CState.loginShare.myUid));
            dic.Add("date",  string.Format("'{0}'", item.date?.Replace("'", "''")));
            dic.Add("skycon",  string.Format("'{0}'", item.skycon?.Replace("'", "''")));
            dic.Add("temperature",  string.Format("'{0}'", item.temperature?.Replace("'", "''")));
            dic.Add("dayTemperature",  string.Format("'{0}'", item.dayTemperature?.Replace("'", "''")));
            dic.Add("keypoint",  string.Format("'{0}'", item.keypoint?.Replace("'", "''")));
            // The alerts list, even when null, is serialized and encrypted as one string.
            var strAlert= AesUtils.Encrypt(JsonConvert.SerializeObject(item.alerts));
            dic.Add("alerts", string.Format("'{0}'", strAlert));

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

            return LocalDbBase.HandleDB(strb.ToString());
        }


        /// <summary>
        /// A null item returns false without querying. Otherwise only existing rows for this user
        /// and date are updated; nothing is inserted when the date is absent.
        /// </summary>
        public bool ModifyNowWeather(ModelWeather item)
        {
            if(item==null)
            {
                return false;
            }

            string strSql = "update TWeather set " +
                LocalDbBase.GetPair("date", item.date) + "," +
                LocalDbBase.GetPair("skycon", item.skycon) + "," +
                LocalDbBase.GetPair("temperature", item.temperature) + "," +
                LocalDbBase.GetPair("dayTemperature", item.dayTemperature) + "," +
                LocalDbBase.GetPair("keypoint", item.keypoint) + "," +
                LocalDbBase.GetPair("alerts", AesUtils.Encrypt(JsonConvert.SerializeObject(item.alerts))) +
                    string.Format(" where uid='{0}' and date='{1}'", CState.loginShare.myUid, item.date?.Replace("'", "''"));

            return LocalDbBase.HandleDB(strSql);
        }

        /// <summary>
        /// 删除当前用户的天气记录
        /// </summary>
        /// <returns></returns>
        public bool DeleteWeatherList()
        {
            // Uses the current myUid, whereas ClearWeatherList below takes the uid explicitly.
            string strSql = string.Format("delete from TWeather where uid={0}", CState.loginShare.myUid);

            return LocalDbBase.HandleDB(strSql);
        }

        /// <summary>
        /// 清空该uid下的天气列表
        /// </summary>
        /// <param name="uid"></param>
        /// <returns></returns>
        public bool ClearWeatherList(long uid)
        {
            // uid is a long, so it is written without quotes.
            string sqlClear = string.Format("delete from TWeather where uid={0}", uid);
            return LocalDbBase.HandleDB(sqlClear);
        }

    }
}
