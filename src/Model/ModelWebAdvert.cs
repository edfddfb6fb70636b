/*
 * Holds the advert id and type returned by the attribution request.
 */
namespace LorroRix.Model
{
    public class ModelWebAdvert
    {
        public string advert_id { get; set; }
        public int advert_type { get; set; }
    }
}
