/*
 * Product offer row with a name, original and current amounts, days, state, detail, platform and
 * discount flags, a currency type and an average text.
 */
namespace LorroRix.Model
{
    public class ProductItem
    {
        public string product_id { get; set; }

        public string product_name { get; set; }

        public int amount_ori { get; set; }

        public int amount { get; set; }

        public int days { get; set; }

        public int state { get; set; }

        public string detail { get; set; }

        public int is_ios { get; set; }

        public int is_discount { get; set; }

        public string cur_type { get; set; }

        public string average { get; set; }
    }
}
