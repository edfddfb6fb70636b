namespace LorroRix.Api.Models
{
    /// <summary>
    /// pay/order_list and order_reward_list body (nonce only), or pay/queryOrder with the trade
    /// number.
    /// </summary>
    public class GetOrderReq : JsonBase
    {
        public GetOrderReq()
        {
        }

        public GetOrderReq(string tradeNo)
        {
            this.tradeNo = tradeNo;
        }

        public string tradeNo { get; set; }
    }

    /// <summary>
    /// pay/refundOrder body.
    /// </summary>
    public class MGetOrderReq
    {
        public MGetOrderReq(string transaction_id, string nonce)
        {
            this.transaction_id = transaction_id;
            this.nonce = nonce;
        }

        public string transaction_id { get; set; }
        public string nonce { get; set; }
    }
}
