/*
 * Keeps one advert attribution record, a bd_vid text and a bd_type number, in a local TAdvert
 * table through the SQL helpers inherited from LocalDbBase. CreateTbl must run before the other
 * methods, which read or write only the row whose id is 1. UpdateBdVid checks for that row and
 * hands off to InsertBdVid or UpdateAdvert, while GetAdvert and GetBdVid read it back and return
 * null when it is absent.
 */
using System;
using System.Data;
using System.Linq;
using LorroRix.Model;

namespace LorroRix.Local
{
    public class TAdvertTbl : LocalDbBase
    {
        /// <summary>
        /// 创建表
        /// </summary>
        public void CreateTbl()
        {
            // 创建广告信息表
            string sql_advert = "CREATE table IF NOT EXISTS 'TAdvert' ('id' INTEGER, 'bd_type' INTEGER, 'bd_vid' TEXT);";
            // IF NOT EXISTS lets this run on every start without touching an existing table or its
            // rows.
            HandleDB(sql_advert);
        }

        /// <summary>
        /// 更新表
        /// </summary>
        public void UpdateTbl()
        {}

        /// <summary>
        /// 获取
        /// </summary>
        /// <returns></returns>
        public ModelAdvert GetAdvert()
        {
            string sql = string.Format(@"select bd_type, bd_vid from TAdvert where id = 1");
            DataTable dtList = HandleDBSelect(sql);

            // A null table and an empty one both mean nothing has been saved yet, so callers get
            // null in either case.
            if (null == dtList)
            {
                return null;
            }
            if (0 == dtList.Rows.Count)
            {
                return null;
            }

            DataRow dr = dtList.Rows[0];

            ModelAdvert modelAdvert = new ModelAdvert();
            modelAdvert.bd_vid = string.Format("{0}", dr["bd_vid"]);
            // bd_type passes through its text form, so a NULL column becomes an empty string and
            // Convert.ToInt32 throws a FormatException rather than returning 0.
            modelAdvert.bd_type = Convert.ToInt32(string.Format("{0}", dr["bd_type"]));

            return modelAdvert;
        }

        /// <summary>
        /// 获取百度vid
        /// </summary>
        public string GetBdVid()
        {
            string sql = string.Format(@"select bd_vid from TAdvert where id = 1");
            DataTable dtList = HandleDBSelect(sql);

            if (null == dtList)
            {
                return null;
            }
            if (0 == dtList.Rows.Count)
            {
                return null;
            }

            DataRow dr = dtList.Rows[0];

            return string.Format("{0}", dr["bd_vid"]);
        }

        /// <summary>
        /// 更新百度vid
        /// </summary>
        public bool UpdateBdVid(string bdVid, int bdType)
        {
            string sql = string.Format(@"select bd_vid from TAdvert where id = 1");
            DataTable dtList = HandleDBSelect(sql);

            if (null == dtList)
            {
                // Inserting only when the id 1 row is absent makes later calls update that row in
                // place instead of adding rows.
                return InsertBdVid(bdVid, bdType);
            }
            if (0 == dtList.Rows.Count)
            {
                return InsertBdVid(bdVid, bdType);
            }

            return UpdateAdvert(bdVid, bdType);
        }

        /// <summary>
        /// 新增百度vid
        /// </summary>
        private bool InsertBdVid(string bdVid, int bdType)
        {
            // Doubling each single quote keeps the value inside the SQL literal, so a vid ab'c is
            // written as ab''c.
            string safeBdVid = (bdVid ?? string.Empty).Replace("'", "''");
            string sql = string.Format(@"insert into TAdvert ( id, bd_type, bd_vid ) values ( 1, '{0}', '{1}' )", bdType, safeBdVid);
            return HandleDB(sql);
        }

        /// <summary>
        /// 更新百度vid
        /// </summary>
        private bool UpdateAdvert(string bdVid, int bdType)
        {
            string sql = @"update TAdvert set " + GetPair("bd_type", bdType) + @"," + GetPair("bd_vid", bdVid) + string.Format(@" where id='{0}'", 1);
            return HandleDB(sql);
        }
    }
}
