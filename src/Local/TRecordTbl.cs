/*
 * Keeps a single show_activity flag in TRecord, which is 0 until it is marked and 1 after.
 * GetShowActivity creates the row on first read, and CompleteShowActivity then sets the flag.
 */
using System;
using System.Data;
using System.Text;
using LorroRix.Common;

namespace LorroRix.Local
{
    public class TRecordTbl : LocalDbBase
    {
        #region 创建 更新 表
        public void CreateTbl()
        {
            StringBuilder sqlTable = new StringBuilder();
            sqlTable.Append("CREATE table IF NOT EXISTS 'TRecord' ");
            sqlTable.Append("( 'show_activity' INTEGER DEFAULT 0);");
            LocalDbBase.HandleDB(sqlTable.ToString());
        }

        public void UpdateTbl()
        {
        }
        #endregion

        //0为未查看 1为已查看
        public int GetShowActivity()
        {
            // Returns 1 when the query fails, so a failed read counts as already viewed. When the
            // table is empty it inserts the 0 row and reports 0, and otherwise it reads the first
            // row.
            StringBuilder sqlTable = new StringBuilder();
            sqlTable.Append("Select show_activity from TRecord where 1=1");
            DataTable dt = LocalDbBase.HandleDBSelect(sqlTable.ToString());
            if (dt == null)
            {
                return 1;
            }
            if (dt.Rows.Count == 0)
            {
                CreateShowActivity();
                return 0;
            }
            DataRow dr = dt.Rows[0];
            return Convert.ToInt32(string.Format("{0}", dr["show_activity"]));
        }

        /// <summary>
        /// Inserts the single row with show_activity 0, using the same field/value builder as the
        /// other tables with one pair. AppendFormat treats the key and value as format strings,
        /// which works here because neither contains braces.
        /// </summary>
        private bool CreateShowActivity()
        {
            StringBuilder sqlTableName = new StringBuilder();
            StringBuilder sqlTableField = new StringBuilder();
            StringBuilder sqlTableValue = new StringBuilder();
            sqlTableName.AppendFormat("insert into TRecord ");
            System.Collections.Generic.Dictionary<string, string> dictValue = new System.Collections.Generic.Dictionary<string, string>();
            dictValue.Add("show_activity", string.Format("'{0}'", 0));
            foreach (System.Collections.Generic.KeyValuePair<string, string> item in dictValue)
            {
                if (sqlTableField.Length > 0)
                {
                    sqlTableField.AppendFormat(",");
                    sqlTableValue.AppendFormat(",");
                }
                sqlTableField.AppendFormat(item.Key);
                sqlTableValue.AppendFormat(item.Value);
            }
            sqlTableName.AppendFormat("({0}) values ({1})", sqlTableField, sqlTableValue);
            return LocalDbBase.HandleDB(sqlTableName.ToString());
        }

        /// <summary>
        /// Sets show_activity to 1 on every row, since "where 1 = 1" matches all of them. If
        /// GetShowActivity never created the row, nothing changes.
        /// </summary>
        public bool CompleteShowActivity()
        {
            return LocalDbBase.HandleDB("update TRecord set " +
                LocalDbBase.GetPair("show_activity", 1) + " where 1 = 1");
        }
    }
}
