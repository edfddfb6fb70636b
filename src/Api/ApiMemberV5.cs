/*
 * Reads membership figures from the v5 member endpoints and pushes fresh VIP status into the
 * shared login state, the local user table and the open windows. GetVipDays can report failure as
 * null or as a zeroed default. RefreshMemberStatus asks for null, so a failed request leaves the
 * existing state untouched.
 */
using LorroRix.Common;
using LorroRix.EnumClass;
using LorroRix.Local;
using LorroRix.Model;
using LorroRix.Module;
using LorroRix.Utils;
using Newtonsoft.Json;
using System;
using System.Windows;

namespace LorroRix.Api
{
    /// <summary>
    /// 用户信息的相关操作_v5 - Json版本
    /// </summary>
    public class ApiMemberV5 : ApiBase
    {
        /// <summary>
        /// Per-instance local database handle, used here only to store the expiration date.
        /// </summary>
        private LocalDb localDb = new LocalDb();

        /// <summary>
        /// 取待办注册天数;
        /// </summary>
        /// <returns></returns>
        public int GetRegisterDays()
        {
            // Unlike the other calls this makes no login check and ignores the reply code; a null
            // data field yields 0.
            string jsonStr = PostUrlJson(EVersion.v5, EMethod.register_days, (string)null);
            RootRtn rtn = JsonConvert.DeserializeObject<RootRtn>(jsonStr);
            if (rtn != null && rtn.data != null)
            {
                return Convert.ToInt32(rtn.data);
            }
            return 0;
        }

        /// <summary>
        /// 取VIP剩余天数和过期日期;
        /// </summary>
        /// <returns></returns>
        public VipDaysRtn GetVipDays(bool isUpdate = false)
        {
            if (!CState.loginShare.IsValid())
            {
                return null;
            }
            //
            string jsonStr = PostUrlJson(EVersion.v5, EMethod.vip_days, (string)null);
            RootRtn<VipDaysRtn> rtn = JsonConvert.DeserializeObject<RootRtn<VipDaysRtn>>(jsonStr);
            if (rtn != null && rtn.data != null)
            {
                return rtn.data;
            }
            // With isUpdate true a failed reply gives null, so callers can skip updating.
            // Otherwise callers get zero days, no recharge record and an empty expiration date.
            if (isUpdate)
            {
                return null;
            }
            return new VipDaysRtn { vip_days = 0, has_recharge_record = 0, expiration_date = ""};
        }

        /// <summary>
        /// 刷新会员状态（从服务器获取最新会员信息）
        /// </summary>
        public void RefreshMemberStatus()
        {
            var vipDaysData = GetVipDays(true);
            if (vipDaysData != null)
            {
                CState.loginShare.mVipDays = vipDaysData.vip_days;
                CState.loginShare.mHasRechargeRecord = vipDaysData.has_recharge_record;
                CState.loginShare.expiration_date = vipDaysData.expiration_date;
                localDb.TUserInfo.UpdateExpirationDate(vipDaysData.expiration_date);
                // Invoke blocks until the UI thread has run both window updates, so this method
                // can be called from a background thread.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    CState.windowControl.UpdateVipStatus();
                    CState.windowControl.UpdateMemberMask();
                });
            }
        }
    }
}
