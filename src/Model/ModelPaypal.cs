namespace LorroRix.Model
{
    /// <summary>
    /// Paypal的产品模型
    /// </summary>
    public class ModelPaypal
    {
        /// <summary>
        /// 名称
        /// </summary>
        public string item_name { get; set; }
        /// <summary>
        /// 数量
        /// </summary>
        public string quantity { get; set; }
        /// <summary>
        /// 金额
        /// </summary>
        public string amount { get; set; }
        /// <summary>
        /// 币种
        /// </summary>
        public string currency_code { get; set; }
        /// <summary>
        /// 返回地址
        /// </summary>
        public string return_url { get; set; }
        /// <summary>
        /// 通知地址
        /// </summary>
        public string notify_url { get; set; }
        /// <summary>
        /// 取消返回
        /// </summary>
        public string cancel_return { get; set; }
        /// <summary>
        /// 收款账号
        /// </summary>
        public string business { get; set; }
        /// <summary>
        /// 自定义字段
        /// </summary>
        public string custom { get; set; }
        
        /// <summary>
        /// Fixed form values sent with every PayPal request; these are public fields rather than
        /// properties, so JSON output still includes them.
        /// </summary>
        public string charset = "utf-8";
        /// <summary>
        /// "_xclick" selects PayPal's single-item Buy Now checkout, which matches the one item_name
        /// and amount here.
        /// </summary>
        public string cmd = "_xclick";
    }

    /// <summary>
    /// 自定义参数模型
    /// </summary>
    public class CustomPaypal
    {
        /// <summary>
        /// 用户id
        /// </summary>
        public string uid { get; set; }
        /// <summary>
        /// 产品id
        /// </summary>
        public string product_id { get; set; }
        /// <summary>
        /// 客户端类型
        /// </summary>
        public string client_type { get; set; }
    }
}
