using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using LorroRix.Api;
using LorroRix.EnumClass;
using LorroRix.Login;
using LorroRix.Model;
using LorroRix.Module;

namespace LorroRix
{
    /// <summary>
    /// The older windows' account and payment calls (frmLoginNew2, frmSetting, frmRecharge),
    /// joined to the V5 API classes.
    /// </summary>
    public class CDBNetV2 : ApiBase
    {
        /// <summary>
        /// The server opens a mail account on its first mail sign-in, so signing up is a mail
        /// sign-in with the new mail and password.
        /// </summary>
        public bool RegisterMail(string nick, string mail, string pwd, out string err)
        {
            LoginShare share = new LoginShare();
            share.nickname = nick;
            share.mail = mail;
            share.pwd = pwd;
            share.open_type = "mail";
            return Login_V2(share, out err);
        }

        /// <summary>
        /// Mail sign-in carries its mail and password in share.mail/pwd; the other ways
        /// (frmLogin2) fill eTypeLogin and mlogin themselves.
        /// </summary>
        public bool Login_V2(LoginShare share, out string err)
        {
            if (share.open_type == "mail")
            {
                share.eTypeLogin = ETypeLoginNew.mail;
                share.mlogin = new DataLogin { mail = share.mail, passwd = share.pwd };
            }
            return new ApiV5().ApiUser.Login(share, out err);
        }

        public static int vip_days()
        {
            VipDaysRtn rtn = new ApiV5().ApiMember.GetVipDays();
            return rtn == null ? 0 : rtn.vip_days;
        }

        /// <summary>
        /// The current recharge activity, or null when there is none (or the server gives none).
        /// </summary>
        public static ModelRtnActivityStatus activity_status()
        {
            try
            {
                string jsonStr = PostUrlJson(EVersion.v5, EMethod.activity_status, (string)null);
                RootRtn<ModelRtnActivityStatus> rtn = JsonConvert.DeserializeObject<RootRtn<ModelRtnActivityStatus>>(jsonStr);
                if (rtn != null && rtn.code == 0)
                {
                    return rtn.data;
                }
            }
            catch (Exception ex)
            {
                WriteLog.Write("CDBNetV2.activity_status", ex);
            }
            return null;
        }

        public static List<ProductItem> product_list()
        {
            return new ApiV5().ApiProduct.GetProductList("CNY");
        }

        /// <summary>
        /// Key is the product id, Value the trade type. Item2 is the Base64 QR image on success,
        /// the server's message otherwise.
        /// </summary>
        public static Tuple<bool, string> unified_order(ParamPair<string, string> productIdAndTradeType)
        {
            var param = new { product_id = productIdAndTradeType.Key, trade_type = productIdAndTradeType.Value, client_type = CState.versionAndType, nonce_str = Guid.NewGuid() };
            ModelWxPay modelWxPay = new ApiV5().ApiPay.unifiedOrder(param);
            return new Tuple<bool, string>(modelWxPay.isValid, modelWxPay.message);
        }
    }
}
