/*
 * Saves per-user keyboard shortcut settings in THotkey, one row per shortcut type, and loads them
 * into a dictionary keyed by type. All queries use the session uid from CState.loginShare without
 * checking that the login is valid. The type column serves as the row identity for updates and
 * deletes.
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
    /// <summary>
    /// 快捷键
    /// </summary>
    public class THotKeyTbl : LocalDbBase
    {
        public void CreateTbl()
        {
            // There is no key constraint, so keeping (uid, type) unique depends on callers using
            // UpdateHotKey when a type already has a row.
            string sql = "CREATE table IF NOT EXISTS 'THotkey' ('uid' INTEGER, 'type' INTEGER, 'control_key' INTEGER, 'func_key' INTEGER);";
            HandleDB(sql);
        }

        public void UpdateTbl()
        {
        }

        /// <summary>
        /// The dictionary is keyed by type, and Dictionary.Add throws ArgumentException if two rows
        /// of the current user share a type. A single duplicate therefore stops the whole load.
        /// </summary>
        public void GetHotKeyList(out Dictionary<int, ModelHotKey> dicModel)
        {
            dicModel = new Dictionary<int, ModelHotKey>();
            DataTable dt = HandleDBSelect(string.Format("select * from THotkey where uid = {0}", CState.loginShare.myUid));
            if (dt == null)
            {
                return;
            }

            for (int i = 0; i < dt.Rows.Count; i++)
            {
                DataRow dataRow = dt.Rows[i];
                int type = Convert.ToInt32(string.Format("{0}", dataRow["type"]));
                ModelHotKey model = new ModelHotKey()
                {
                    Type = type,
                    ControlKey = Convert.ToInt32(string.Format("{0}", dataRow["control_key"])),
                    FuncKey = Convert.ToInt32(string.Format("{0}", dataRow["func_key"])),
                };
                dicModel.Add(type, model);
            }
        }

        /// <summary>
        /// Inserts unconditionally, so calling it for a type that is already stored creates the
        /// duplicate that makes GetHotKeyList throw.
        /// </summary>
        public bool CreateHotKey(ModelHotKey item)
        {
            StringBuilder sb = new StringBuilder();
            StringBuilder sb2 = new StringBuilder();
            StringBuilder sb3 = new StringBuilder();
            Dictionary<string, string> dicValue = new Dictionary<string, string>();
            sb.AppendFormat("insert into THotkey ");
            dicValue.Add("uid", string.Format("'{0}'", CState.loginShare.myUid));
            dicValue.Add(ModelHotKey.TableColumns.type, string.Format("'{0}'", item.Type));
            dicValue.Add(ModelHotKey.TableColumns.control_key, string.Format("'{0}'", item.ControlKey));
            dicValue.Add(ModelHotKey.TableColumns.func_key, string.Format("'{0}'", item.FuncKey));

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

        /// <summary>
        /// Rewrites control_key and func_key on the row that matches the session uid and item.Type.
        /// When no row matches, HandleDB still runs and nothing is inserted.
        /// </summary>
        public bool UpdateHotKey(ModelHotKey item)
        {
            return HandleDB("update THotkey set " + GetPair(ModelHotKey.TableColumns.control_key, item.ControlKey) + "," + GetPair(ModelHotKey.TableColumns.func_key, item.FuncKey)
                + string.Format(" where uid='{0}' and type='{1}'", CState.loginShare.myUid, item.Type));
        }

        /// <summary>
        /// Uses the same filter as DeleteHotKeyByType; only item.Type is read.
        /// </summary>
        public bool DeleteHotKey(ModelHotKey item)
        {
            return HandleDB(string.Format("delete from THotkey where uid='{0}' and type='{1}'", CState.loginShare.myUid, item.Type));
        }

        public bool DeleteHotKeyByType(int type)
        {
            return HandleDB(string.Format("delete from THotkey where uid='{0}' and type='{1}'", CState.loginShare.myUid, type));
        }

        /// <summary>
        /// Removes all shortcuts of the given uid rather than the session uid.
        /// </summary>
        public bool ClearHotKey(long uid)
        {
            string sql = string.Format("delete from THotkey where uid='{0}'", uid);
            return HandleDB(sql);
        }
    }
}
