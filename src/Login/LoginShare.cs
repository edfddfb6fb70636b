/*
 * Holds the signed-in user's session data in one object: identity, token, account standing and
 * profile fields. IsValid counts a session only when it is enabled and has a positive uid.
 * ExitLogin undoes that by clearing enabled and uid together with the main session fields.
 */
using System.Windows.Media;
using LorroRix.Common;
using LorroRix.Model;
using LorroRix.Utils;

namespace LorroRix.Login
{
    public class LoginShare
    {
        /// <summary>
        /// Sessions start disabled unless true is passed, so a new object is not valid until
        /// enabled is set and myUid is positive.
        /// </summary>
        public LoginShare(bool isEnabled = false)
        {
            this.enabled = isEnabled;
        }

        /// <summary>
        /// 当前应用的唯一身份标
        /// </summary>
        public string unionid { get; set; }
        public string openid { get; set; }
        public long myUid { get; set; }
        public string nickname { get; set; }
        public string token { get; set; }
        public int loginType { get; set; }
        public string url { get; set; }
        public string gender { get; set; }
        public int mVipDays { get; set; }
        public int mHasRechargeRecord { get; set; }
        public string expiration_date { get; set; }
        public bool enabled { get; set; }
        /// <summary>
        /// 登录类型
        /// </summary>
        public ETypeLoginNew eTypeLogin { get; set; }
        public DataLogin mlogin { get; set; }

        public Brush headImg { get; set; }
        /// <summary>
        /// 是否臨近過期時間
        /// </summary>
        public bool isExpire { get; set; }
        public int login_type { get; set; }
        public string open_type { get; set; }
        public string country { get; set; }
        public string province { get; set; }
        public string city { get; set; }
        public string privilege { get; set; }
        public bool bTokenVerify { get; set; }
        public int registerDays { get; set; }
        // Mail sign-in of the older login window.
        public string mail { get; set; }
        public string pwd { get; set; }
        /// <summary>
        /// Only city and province are copied from the QQ profile; the other fields keep their
        /// current values.
        /// </summary>
        internal void GetFromQQ(UserOpenQQ userQQ)
        {
            this.city = userQQ.city;
            this.province = userQQ.province;
        }
        /// <summary>
        /// Only city and province are copied from the WeChat profile.
        /// </summary>
        internal void GetFromWeiXin(UserOpenWX userWX)
        {
            this.city = userWX.city;
            this.province = userWX.province;
        }

        public bool IsValid()
        {
            if (this.enabled && this.myUid > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Resets the main session fields; mVipDays and mHasRechargeRecord go to -1. unionid,
        /// openid, mail, pwd, headImg and the location fields keep their values.
        /// </summary>
        public void ExitLogin()
        {
            this.enabled = false;
            this.myUid = 0;
            this.nickname = "";
            this.token = "";
            this.loginType = 0;
            this.url = "";
            this.mVipDays = -1;
            this.mHasRechargeRecord = -1;
            this.enabled = false;
        }
    }
}
