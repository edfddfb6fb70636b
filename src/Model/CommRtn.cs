/*
 * Plain data shapes for server replies and payment data. CommRtn is the status envelope, with an
 * error code, a message and two untyped payloads. ProductInfo and RecordInfo describe a product
 * and a payment record. UnifiedOrderInfo extends CommRtn with order fields, so one reply carries
 * both the status and the order.
 */
namespace LorroRix.Model
{
    public class CommRtn
    {
        public int err_code { get; set; }

        public string err_msg { get; set; }

        public object result { get; set; }

        public object lists_info { get; set; }
    }

    public class ProductInfo
    {
        public string product_id { get; set; }
        public int pay_amount { get; set; }
        public string valid_time { get; set; }
        public int day_count { get; set; }
        public string title { get; set; }
        public string detail { get; set; }
    }

    public class RecordInfo
    {
        public string pay_id { get; set; }
        public int uid { get; set; }
        /// <summary>
        /// pay_amount is a double here but an int in ProductInfo, so amounts do not map between the
        /// two without a conversion.
        /// </summary>
        public double pay_amount { get; set; }
        public string pay_time { get; set; }
        public string pay_channel { get; set; }
        public string pay_type { get; set; }
        public string product_id { get; set; }
        public string state { get; set; }
    }

    public class UnifiedOrderInfo : CommRtn
    {
        /// <summary>
        /// 支付的类型
        /// </summary>
        public string trade_type { get; set; }
        /// <summary>
        /// 微信返回prepay_id
        /// </summary>
        public string prepay_id { get; set; }
        /// <summary>
        /// 微信生成二维码地址
        /// </summary>
        public string code_url { get; set; }
        /// <summary>
        /// 商户订单号
        /// </summary>
        public string out_trade_no { get; set; }
    }

}
