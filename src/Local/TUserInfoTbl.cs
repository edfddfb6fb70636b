/*
 * Keeps the signed-in user's session in the TUserInfo table and mirrors it into CState.loginShare.
 * GetUserInfo loads the first row into loginShare and fetches the avatar image. SetUserInfoToken
 * replaces the table's contents with a single row. After login, ChangeUid moves rows created under
 * uid 0 in TBoard, TList, TPlan, TTag and TMemo to the current uid, and also adjusts board states
 * held in CState.appData. The table is used as holding one user at a time.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Text;
using LorroRix.Common;
using LorroRix.Login;
using LorroRix.Model;

namespace LorroRix.Local
{
    public class TUserInfoTbl : LocalDbBase
    {
        /// <summary>
        /// 创建表
        /// 使用CREATE table IF NOT EXISTS 'TUserInfo'语句，如果表存在则不创建，不存在则创建
        /// </summary>
        public void CreateTbl()
        {
            string strSql = "CREATE table IF NOT EXISTS 'TUserInfo' ('ID'  INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL, 'uid' INTEGER, " +
                "'nickname' TEXT, 'openId' TEXT, 'unionId' TEXT, 'createTime' TEXT, " +
                "'lastLoginTime' TEXT, 'enable' INTEGER, 'token' TEXT, 'headUrl' TEXT, 'expirationDate' TEXT);";

            LocalDbBase.HandleDB(strSql);
        }

        /// <summary>
        /// 改变表结构
        /// </summary>
        public void UpdateTbl()
        {
        }

        /// <summary>
        /// 获取当前用户信息
        /// </summary>
        /// <returns></returns>
        public bool GetUserInfo()
        {
            var dt = LocalDbBase.HandleDBSelect("select * from TUserInfo");

            if (dt != null && dt.Rows.Count > 0)
            {
                DataRow dr = dt.Rows[0];

                // A row without a token column, or with a blank token, returns false and leaves
                // loginShare untouched, so it is treated as no stored login.
                if (dt.Columns.Contains("token") && !string.IsNullOrWhiteSpace(string.Format("{0}", dt.Rows[0]["token"])))
                {
                    CState.loginShare.token = string.Format("{0}", dt.Rows[0]["token"]);
                    CState.loginShare.nickname = string.Format("{0}", dt.Rows[0]["nickname"]);
                    CState.loginShare.myUid = Convert.ToInt64(string.Format("{0}", dt.Rows[0]["uid"]));
                    CState.loginShare.url = string.Format("{0}", dt.Rows[0]["headUrl"]);
                    CState.loginShare.expiration_date = string.Format("{0}", dt.Rows[0]["expirationDate"]);
                    // Reset to false on every load from the table.
                    CState.loginShare.bTokenVerify = false;
                    if (!string.IsNullOrWhiteSpace(CState.loginShare.url))
                    {
                        var destPathDirectory = CMethod.GetDocumentPath() + "\\Image";
                        if (!System.IO.Directory.Exists(destPathDirectory))
                        {
                            System.IO.Directory.CreateDirectory(destPathDirectory);
                        }
                        try
                        {
                            // The name uses the current time to the second in 12-hour form. If a
                            // file by that name already exists, the download is skipped and
                            // headImg keeps its previous value.
                            string strFileName = System.IO.Path.Combine(destPathDirectory, DateTime.Now.ToString("yyyyMMddhhmmss") + ".jpg");
                            if (!System.IO.File.Exists(strFileName))
                            {
                                // Any failure while downloading or converting is swallowed,
                                // leaving headImg unchanged, and the method still returns true
                                // because a token was found.
                                WebClientEx wc = new WebClientEx(6000);
                                wc.DownloadFile(CState.loginShare.url, strFileName);
                                CState.loginShare.headImg = CMethod.CvtBmpToBsh(new Bitmap(strFileName));
                                System.IO.File.Delete(strFileName);
                            }
                        }
                        catch (Exception)
                        {

                        }
                    }

                    return true;
                }
            }
            return false;
        }

        public bool SetUserInfo(LoginShare userShare)
        {
            return SetUserInfoToken(userShare);
        }

        public bool SetUserInfoToken(LoginShare userShare)
        {
            Dictionary<string, string> dic = new Dictionary<string, string>();
            // The escaped nickname is written back into userShare, so the caller's object keeps
            // the doubled quotes afterwards.
            if (!string.IsNullOrEmpty(userShare.nickname))
                userShare.nickname = userShare.nickname.Replace("'", "''");
            dic.Add("nickname", string.Format("'{0}'", userShare.nickname));
            dic.Add("uid", string.Format("'{0}'", userShare.myUid));
            dic.Add("token", string.Format("'{0}'", userShare.token?.Replace("'", "''")));
            dic.Add("headUrl", string.Format("'{0}'", userShare.url?.Replace("'", "''")));
            dic.Add("expirationDate", string.Format("'{0}'", userShare.expiration_date?.Replace("'", "''")));

            StringBuilder strName = new StringBuilder();
            StringBuilder strValue = new StringBuilder();
            foreach (KeyValuePair<string, string> kvp in dic)
            {
                // Every name and value gets a trailing comma; the two Remove calls below strip the
                // last one.
                strName.AppendFormat("{0},", kvp.Key);
                strValue.AppendFormat("{0},", kvp.Value);
            }
            strName.Remove(strName.Length - 1, 1);
            strValue.Remove(strValue.Length - 1, 1);
            // All existing rows are deleted first so only this user remains. The delete's result
            // is ignored, so a failed insert leaves the table empty and returns false.
            LocalDbBase.HandleDB(string.Format("delete from TUserInfo"));
            return LocalDbBase.HandleDB(string.Format("insert into TUserInfo({0}) values({1})", strName.ToString(), strValue.ToString()));

        }

        /// <summary>
        /// 修改UID，目前在登陆时
        /// </summary>
        public void ChangeUid()
        {
            // Nothing happens without a valid login. Statements are collected first and then run
            // one at a time at the end, with their results ignored.
            if (CState.loginShare.IsValid())
            {
                List<string> listSql = new List<string>();
                if (CState.loginShare.mVipDays == 0)
                {
                    //VIP过期，登录时看看看板是否已经有一个ToDo，如果有，则将该ToDo的state改为2，重新修改一个新ToDo，将原来的无主数据移动到该看板
                    var dtSelBug = LocalDbBase.HandleDBSelect(string.Format("select board_id from TBoard  where uid={0} and state=1", CState.loginShare.myUid));

                    List<string> listOldNewBingBoardID = new List<string>();
                    if (dtSelBug.Rows.Count > 0)
                    {
                        foreach(var item in CState.appData.listBingObsBoard)
                        {
                            var rule=item.Value.board_filter_rule_TagList;
                            if(rule !=null &&
                                item.Value.board_name=="ToDo" &&
                                rule.contain_list.Count==1 &&
                                rule.contain_list[0]=="1"&&
                                rule.contain_tag.Count==1 &&
                                rule.contain_tag[0]== CState.allTag)
                            {
                                item.Value.state = 2;
                                listOldNewBingBoardID.Add(item.Key);
                            }
                        }
                        // If no in-memory board matched, the list is empty and the clause becomes
                        // board_id in (''), matching no real id.
                        listSql.Add(string.Format("delete from TBoard where uid=0 and state=1 and board_id in ('{0}')", string.Join("','", listOldNewBingBoardID.Select(id => id?.Replace("'", "''")))));
                    }
                    else
                    {
                        listSql.Add(string.Format("update TBoard set uid={0} where uid=0 and state=1", CState.loginShare.myUid));
                    }


                }
                else
                {
                    //如果VIP没过期则记录必须2。因为刚开始没有登录时，会创建看板，已存在的看板的状态修改为2，目的是表明被修改过，用于调整新创建的看板数据到原有的看板	
                    var dtSelBug = LocalDbBase.HandleDBSelect(string.Format("select board_id from TBoard  where uid=0 and state=1"));
                    if (dtSelBug.Rows.Count > 0)
                    {
                        for (int i = 0; i < dtSelBug.Rows.Count; i++)
                        {
                            string tempBoarId = string.Format("{0}", dtSelBug.Rows[i]["board_id"]);
                            if (CState.appData.listBingObsBoard != null && CState.appData.listBingObsBoard.ContainsKey(tempBoarId))
                            {
                                CState.appData.listBingObsBoard[tempBoarId].state = 2;
                            }
                        }
                        listSql.Add(string.Format("update TBoard set state=2 where uid=0 and state=1", CState.loginShare.myUid));
                    }
                }


                //修改UID为0,且状态为1的数据为当前登录的UID
                listSql.Add(string.Format("update TList set uid={0} where uid=0 and state in (0,1)", CState.loginShare.myUid));
                listSql.Add(string.Format("update TPlan set uid={0} where uid=0 and state=1", CState.loginShare.myUid));
                listSql.Add(string.Format("update TTag set uid={0} where uid=0 and state=1", CState.loginShare.myUid));
                listSql.Add(string.Format("update TMemo set uid={0} where uid=0 and state=1", CState.loginShare.myUid));

                // Board statements are queued before the table moves and run first.
                foreach (var item in listSql)
                {
                    LocalDbBase.HandleDB(item);
                }
            }
        }

        public void UpdateExpirationDate(string expirationDate)
        {
            // Only the row whose uid equals the current myUid is changed.
            var sql = "update TUserInfo set " +
                LocalDbBase.GetPair("expirationDate", expirationDate) +
                    string.Format(" where uid={0}", CState.loginShare.myUid);
            LocalDbBase.HandleDB(sql);
        }

        public void DeleteUserInfo()
        {
            // Clears the table only; CState.loginShare is not reset here.
            LocalDbBase.HandleDB("delete from TUserInfo");
        }

    }
}
