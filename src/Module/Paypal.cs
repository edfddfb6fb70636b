using System.Collections.Generic;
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
            // The return URL and the notify URL are both set to the server notify endpoint, which
            // overwrites any values the caller passed.
            PayObj.return_url = notifyUrl;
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
            // Values are appended without URL encoding, so an item name or custom value containing
            // &, = or spaces changes the query. The order of the parameters has no effect on their
            // meaning.
            StringBuilder Sr_Param = new StringBuilder();
            Sr_Param.Append("amount=").Append(PayObj.amount);
            Sr_Param.Append("&").Append("business=").Append(bussiness);
            Sr_Param.Append("&").Append("charset=").Append(charset);
            Sr_Param.Append("&").Append("currency_code=").Append(PayObj.currency_code);
            Sr_Param.Append("&").Append("cancel_return=").Append(PayObj.cancel_return);
            Sr_Param.Append("&").Append("return=").Append(PayObj.return_url);
            Sr_Param.Append("&").Append("notify_url=").Append(PayObj.notify_url);
            Sr_Param.Append("&").Append("quantity=").Append(PayObj.quantity);
            Sr_Param.Append("&").Append("custom=").Append(PayObj.custom);
            Sr_Param.Append("&").Append("item_name=").Append(PayObj.item_name);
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
                Sr_Param.Append("&").Append(item.Key).Append("=").Append(item.Value);
            }
            // Drops the leading "&" from the first pair. An empty dictionary makes Substring(1)
            // throw on the empty string.
            return Sr_Param.ToString().Substring(1);
        }
    }
}
