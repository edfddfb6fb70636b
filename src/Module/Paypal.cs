using System.Collections.Generic;
using System.Net;
using System.Text;
using LorroRix.Api;
using LorroRix.Model;

namespace LorroRix.Module
{
    public class Paypal
    {
        /// <summary>
        /// The constructor that takes an action lets callers use a different endpoint, such as a
        /// test one; the other fields stay fixed.
        /// </summary>
        private string action = "https://www.paypal.com/cgi-bin/webscr";
        private string bussiness = "billing@merchant.example";
        /// <summary>
        /// Built when the object is created from the host ApiBase returns at that point.
        /// </summary>
        private string notifyUrl = ApiBase.GetHkUrl() + "/v5/paypal_notify";

        private string charset = "utf-8";

        public Paypal()
        { }
        public Paypal(string action)
        {
            this.action = action;
        }

        /// <summary>
        /// 获取第三方支付的Url
        /// </summary>
        /// <param name="PayObj">支付参数</param>
        /// <returns></returns>
        public string GetPostPayUrl(ModelPaypal PayObj)
        {
            // The notify URL is set to the server notify endpoint; the return URL keeps the caller's
            // value and only falls back to that endpoint when none was passed.
            PayObj.return_url = string.IsNullOrEmpty(PayObj.return_url) ? notifyUrl : PayObj.return_url;
            PayObj.notify_url = notifyUrl;
            string param = GroupPayParam(PayObj);
            return action + "?" + param;
        }

        /// <summary>
        /// 按Prot格式组合参数
        /// </summary>
        /// <returns></returns>
        public string GroupPayParam(ModelPaypal PayObj)
        {
            // Free-text values are URL encoded before they are appended. The order of the parameters
            // has no effect on their meaning.
            StringBuilder Sr_Param = new StringBuilder();
            Sr_Param.Append("amount=").Append(PayObj.amount);
            Sr_Param.Append("&").Append("business=").Append(bussiness);
            Sr_Param.Append("&").Append("charset=").Append(charset);
            Sr_Param.Append("&").Append("currency_code=").Append(PayObj.currency_code);
            Sr_Param.Append("&").Append("cancel_return=").Append(PayObj.cancel_return);
            Sr_Param.Append("&").Append("return=").Append(WebUtility.UrlEncode(PayObj.return_url));
            Sr_Param.Append("&").Append("notify_url=").Append(WebUtility.UrlEncode(PayObj.notify_url));
            Sr_Param.Append("&").Append("quantity=").Append(PayObj.quantity);
            Sr_Param.Append("&").Append("custom=").Append(WebUtility.UrlEncode(PayObj.custom));
            Sr_Param.Append("&").Append("item_name=").Append(WebUtility.UrlEncode(PayObj.item_name));
            Sr_Param.Append("&").Append("cmd=").Append(PayObj.cmd);

            return Sr_Param.ToString();
        }

        /// <summary>
        /// 按Prot格式组合参数
        /// </summary>
        /// <returns></returns>
        public string GroupPayParam(Dictionary<string, string> Dt_PayParam)
        {
            var Sr_Param = new StringBuilder();
            foreach (var item in Dt_PayParam)
            {
                Sr_Param.Append("&").Append(WebUtility.UrlEncode(item.Key)).Append("=").Append(WebUtility.UrlEncode(item.Value));
            }
            // Drops the leading "&" from the first pair. An empty dictionary makes Substring(1)
            // throw on the empty string.
            return Sr_Param.ToString().Substring(1);
        }
    }
}
