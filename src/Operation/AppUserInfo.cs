/*
 * Decides at startup whether the stored login is still valid. It reads the local user record,
 * checks the token with the server, and fills CState.loginShare with membership days and
 * registration days. The result also ends up in loginShare.enabled.
 */
using System;
using LorroRix.Api;
using LorroRix.Common;
using LorroRix.Model;

namespace LorroRix.Operation
{
    /// <summary>
    /// 用户数据
    /// </summary>
    public class AppUserInfo
    {
        #region 变量
        /// <summary>
        /// 本地数据库操作
        /// </summary>
        Local.LocalDb localDb = new Local.LocalDb();
        /// <summary>
        /// 网络接口操作
        /// </summary>
        ApiV5 apiV5 = new ApiV5();
        #endregion

        #region 数据操作
        /// <summary>
        /// 依据本地数据获取登陆信息
        /// </summary>
        public bool GetUserInfoLocal()
        {
            // The helper first sets enabled to false, and this assignment then overwrites it with
            // the helper's result.
            CState.loginShare.enabled = GetUserInfoLocalToken();

            return CState.loginShare.enabled;
        }
        /// <summary>
        /// 依据本地数据获取登陆信息 - 无令牌登陆
        /// </summary>
        /// <returns></returns>
        private bool GetUserInfoLocalToken()
        {
            CState.loginShare.enabled = false;

            var rlt = localDb.TUserInfo.GetUserInfo();
            if (rlt)
            {
                var type = 0;
                // CheckToken yields a nullable result plus a code in type. When the code is 10701
                // the check is repeated once, and the second result is the one used.
                var ret = apiV5.ApiUser.CheckToken(out type);
                if (type == 10701)
                {
                    ret = apiV5.ApiUser.CheckToken(out type);
                }

                // A null result and a false result both clear the nickname and uid, mark the login
                // expired and return false. Only true continues on to the day calculations.
                if (ret != null)
                {
                    if (ret == false)
                    {
                        CState.loginShare.nickname = "";
                        CState.loginShare.myUid = 0;
                        CState.loginShare.isExpire = true;
                        return false;
                    }

                    #region 记录开启天数、剩余天数
                    //令牌验证用户的时间直接使用返回结果
                    if (CState.loginShare.bTokenVerify == true)
                    {
                        // With token verification, days come from the server. If that call returns
                        // null, the saved expiration_date is used instead.
                        var vipItem = apiV5.ApiUser.GetVipDays(false);
                        if (vipItem != null)
                        {
                            CState.loginShare.mVipDays = vipItem.vip_days;
                            CState.loginShare.mHasRechargeRecord = vipItem.has_recharge_record;
                            CState.loginShare.expiration_date = vipItem.expiration_date;
                            var ret1 = apiV5.ApiMember.GetRegisterDays();
                            CState.loginShare.registerDays = ret1;
                        }
                        else
                        {
                            #region 备用
                            //本次请求方式不需要令牌接口。依据昔日保存的开启天数（开启时间）计算
                            DateTime tryDate;
                            if (DateTime.TryParse(CState.loginShare.expiration_date, out tryDate))
                            {
                                // ts.Days truncates toward zero. For example, an expiry 10 days
                                // and 5 hours ahead gives 10, so mVipDays becomes 10. An expiry
                                // less than a day ahead, or already past, gives 0 or less and
                                // leaves the values unchanged.
                                TimeSpan ts = tryDate - CMethod.GetDateTimeNow();
                                if (ts.Days > 0)
                                {
                                    CState.loginShare.mVipDays = ts.Days;
                                    CState.loginShare.mHasRechargeRecord = 1;

                                    var year = apiV5.ApiMember.GetRegisterDays();
                                    CState.loginShare.registerDays = year;
                                }
                            }
                            #endregion
                        }
                    }
                    else
                    {
                        //本次请求方式不需要令牌接口。依据昔日保存的开启天数（开启时间）计算
                        DateTime tryDate;
                        // Same fallback as above, but it does not fetch the registration days.
                        if (DateTime.TryParse(CState.loginShare.expiration_date, out tryDate))
                        {
                            TimeSpan ts = tryDate - CMethod.GetDateTimeNow();
                            if (ts.Days > 0)
                            {
                                CState.loginShare.mVipDays = ts.Days;
                                CState.loginShare.mHasRechargeRecord = 1;
                            }
                        }
                    }
                    #endregion
                }
                else
                {   //token失效
                    CState.loginShare.nickname = "";
                    CState.loginShare.myUid = 0;
                    CState.loginShare.isExpire = true;
                    return false;
                }

                // Returns true once the token is valid, even if the day values could not be
                // refreshed.
                return true;
            }
            else
            {
                // No local user record means no login attempt, and enabled stays false.
                return false;
            }
        }
        #endregion
    }
}
