/*
 * Carries a validity flag, a message and a trade number together.
 */
namespace LorroRix.Model
{
    public class ModelWxPay
    {
        public bool isValid { get; set; }
        public string message { get; set; }
        public string tradeNo { get; set; }

    }
}
