/*
 * Product record with a sku, a name and a double price, filled by its single constructor and still
 * writable afterwards.
 */
namespace LorroRix.Model
{
    public class ModelEcommerce
    {
        public string sku { get; set; }
        public string name { get; set; }
        public double price { get; set; }

        public ModelEcommerce(string sku, string name, double price)
        {
            this.sku = sku;
            this.name = name;
            this.price = price;
        }
    }
}
