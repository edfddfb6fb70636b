/*
 * Caches holiday dates in the THoliday table. The table has no uid column, so it is shared by
 * every user of the local database. Rows are written with one insert per item and read back whole
 * as ModelHoliday objects.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using LorroRix.Model;

namespace LorroRix.Local
{
    /// <summary>
    /// 节假日
    /// </summary>
    public class THolidayTbl : LocalDbBase
    {
        public void CreateTbl()
        {
            // Without a key, inserting the same holiday list again adds duplicate rows, and
            // GetAllHoliday returns both copies.
            string sql = "CREATE table IF NOT EXISTS 'THoliday' ('id' INTEGER, 'date' TEXT, 'name' TEXT, 'is_holiday' INTEGER);";
            HandleDB(sql);
        }

        public void UpdateTbl()
        {
        }

        /// <summary>
        /// The out list is always assigned and stays empty if the select returns null. id and
        /// is_holiday must hold integers, because a NULL becomes an empty string that
        /// Convert.ToInt32 rejects with a FormatException.
        /// </summary>
        public void GetAllHoliday(out List<ModelHoliday> holidays)
        {
            holidays = new List<ModelHoliday>();
            StringBuilder sb = new StringBuilder();
            sb.Append("Select * from THoliday");
            DataTable dt = HandleDBSelect(sb.ToString());
            if (dt == null)
            {
                return;
            }

            for (int i = 0; i < dt.Rows.Count; i++)
            {
                DataRow dataRow = dt.Rows[i];
                ModelHoliday model = new ModelHoliday()
                {
                    id = Convert.ToInt32(string.Format("{0}", dataRow["id"])),
                    date = string.Format("{0}", dataRow["date"]),
                    name = string.Format("{0}", dataRow["name"]),
                    is_holiday = Convert.ToInt32(string.Format("{0}", dataRow["is_holiday"]))
                };
                holidays.Add(model);
            }
        }

        /// <summary>
        /// Inserts each item in order and ignores CreateHoliday's result, so a failed insert
        /// neither stops the loop nor is reported. A null list throws.
        /// </summary>
        public void BatchCreateHoliday(List<ModelHoliday> holidays)
        {
            foreach (var item in holidays)
            {
                CreateHoliday(item);
            }
        }

        /// <summary>
        /// 创建节假日
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public bool CreateHoliday(ModelHoliday item)
        {
            StringBuilder sb = new StringBuilder();
            StringBuilder sb2 = new StringBuilder();
            StringBuilder sb3 = new StringBuilder();
            Dictionary<string, string> dicValue = new Dictionary<string, string>();
            sb.AppendFormat("insert into THoliday ");

            // id is written from item.id rather than generated by the table, and a null date or
            // name is stored as an empty string.
            dicValue.Add(ModelHoliday.TableColumns.id, string.Format("'{0}'", item.id));
            dicValue.Add(ModelHoliday.TableColumns.date, string.Format("'{0}'", item.date?.Replace("'", "''")));
            dicValue.Add(ModelHoliday.TableColumns.name, string.Format("'{0}'", item.name?.Replace("'", "''")));
            dicValue.Add(ModelHoliday.TableColumns.is_holiday, string.Format("'{0}'", item.is_holiday));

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
    }
}
