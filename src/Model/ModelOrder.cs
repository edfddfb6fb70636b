using System.Collections.Generic;

namespace LorroRix.Model
{
    /// <summary>
    /// 创建订单信息
    /// </summary>
    public class ModelOrder:ModelClientNonce
    {
        /// <summary>
        /// 充值产品
        /// </summary>
        public string product_id { set; get; }
        /// <summary>
        /// 支付金额
        /// </summary>
        public string price { set; get; }
        /// <summary>
        /// 货币标识
        /// </summary>
        public string price_unit { set; get; }
        /// <summary>
        /// 支付渠道
        /// </summary>
        public string pay_channel { set; get; }
        /// <summary>
        /// 交易类型
        /// </summary>
        public string trade_type { set; get; }
        /// <summary>
        /// 支付终端
        /// </summary>
        public string client_type { set; get; }
    }

    /// <summary>
    /// 订单列表数据模型
    /// </summary>
    public class ModelOrderList
    {
        /// <summary>
        /// 是否有退款 0不显示故障提示，1显示故障提示
        /// </summary>
        public int is_have_refund { set; get; }
        /// <summary>
        /// 订单列表
        /// </summary>
        public List<ModelOrderItem> order_list { set; get; }
    }

    /// <summary>
    /// 订单数据
    /// </summary>
    public class ModelOrderItem
    {
        /// <summary>
        /// 产品ID
        /// </summary>
        public string product_id { set; get; }
        /// <summary>
        /// 产品名称
        /// </summary>
        public string product_name { set; get; }
        /// <summary>
        /// RMB
        /// </summary>
        public string amount { set; get; }
        /// <summary>
        /// 货币类型，如RMB，USD
        /// </summary>
        public string unit { set; get; }
        /// <summary>
        /// 支付渠道 wxpay（微信）  huaweipay（华为）
        /// </summary>
        public string pay_channel { set; get; }
        /// <summary>
        /// 订单号
        /// </summary>
        public string transaction_id { set; get; }
        /// <summary>
        /// 创建时间
        /// </summary>
        public string create_time { set; get; }
        /// <summary>
        /// 是否退款  0没有退款，1部分退款，2全部退款
        /// </summary>
        public int is_refund { set; get; }
        /// <summary>
        /// 订单状态 0订单处理中，1处理成功
        /// </summary>
        public int is_over { set; get; }
        /// <summary>
        /// 是否充值奖励订单 0非充值奖励 1充值奖励
        /// </summary>
        public int is_reward { set; get; }
        /// <summary>
        /// 奖励类型 1PRO天数奖励
        /// </summary>
        public int reward_type { set; get; }
        /// <summary>
        /// 增加天数
        /// </summary>
        public int reward_days { set; get; }

        /// <summary>
        /// 是否突出显示
        /// </summary>
        /// <returns></returns>
        public bool IsRewardOrder()
        {
            // Only the exact value 1 counts; any other is_reward value shows the order as normal.
            return is_reward == 1;
        }

        /// <summary>
        /// 是否展示退款按钮，true 展示
        /// </summary>
        /// <returns></returns>
        public bool IsDisplayRefund()
        {
            // Exact, case-sensitive match; a null or any other channel hides the refund button.
            if (pay_channel == "wxpay") //微信
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// 是否展示状态文本，true展示
        /// </summary>
        /// <returns></returns>
        public bool IsDisplayStatus()
        {
            // Only this channel shows the status text, so the refund button and status text never
            // both show for one order.
            if (pay_channel == "huaweipay") //华为
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// 是否订阅订单
        /// </summary>
        /// <returns></returns>
        public bool IsSubscribeOrder()
        {
            // Only these two exact channel strings count as subscriptions; plain "google" and
            // "iap" are one-off payments.
            if (pay_channel == "google_sub" || pay_channel == "apple_sub")
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// 货币单位
        /// </summary>
        /// <returns></returns>
        public string GetUnit()
        {
            // Subscription orders show the raw unit code plus a space, e.g. "USD 9.99"; a null
            // unit gives just " ".
            if (pay_channel == "google_sub" || pay_channel == "apple_sub")
            {
                return unit + " ";
            }
            // Any unit other than exactly "USD", including null or empty, falls through to the
            // yuan sign.
            if (!string.IsNullOrEmpty(unit) && unit == "USD")
            {
                return "$";
            }
            return "￥";
        }

        /// <summary>
        /// 支付方式
        /// </summary>
        /// <returns></returns>
        public string GetPayType()
        {
            // Maps the channel code to a display name; the switch matches exact strings only.
            switch (pay_channel)
            {
                case "wxpay":
                    return "微信支付";
                case "huaweipay":
                    return "华为支付";
                case "iap":
                    return "苹果支付";
                case "paypal":
                    return "PayPal";
                case "google":
                    return "GooglePay";
                case "google_sub":
                    return "Google订阅";
                case "apple_sub":
                    return "苹果订阅";
                default:
                    // Unknown channels show their raw code, and null becomes an empty string so
                    // the label never gets null.
                    return pay_channel ?? "";
            }
        }
    }
}
