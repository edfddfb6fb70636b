/*
 * Holds the locally saved attribution: a bd_vid text and its numeric bd_type.
 */
namespace LorroRix.Model
{
    public class ModelAdvert
    {
        public string bd_vid { get; set; }
        public int bd_type { get; set; }
    }
}
